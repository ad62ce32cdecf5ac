// Stand-in for Unity's player loop: a plain engine stand-in, not Unity. Holds the scene's objects,
// calls the messages in Unity's order and runs invokes, coroutines, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal enum Phase { Immediate, Update, Fixed, EndOfFrame }

        sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float rate;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static int buildDepth;
        static float fixedAccumulator;

        public static float FixedTime;
        public static int Frame;
        public static event Action FrameStart;
        public static event Action<float> PhysicsStep;
        public static event Action GuiFrame;
        public static event Action Reset;
        internal static event Action EndOfFrame;

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return objects.Where(g => !g.destroyed && !g.isPrefab && !g.pending).ToArray(); }
        }

        internal static List<Object> FindComponents(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in SceneObjects)
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed && (includeInactive || !(c is Behaviour b) || b.enabled))
                        found.Add(c);
            }
            return found;
        }

        internal static void ResetAll()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            pending.Clear();
            startQueue.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            buildDepth = 0;
            fixedAccumulator = 0f;
            FixedTime = 0f;
            Frame = 0;
            Reset?.Invoke();
        }

        // ---- building and activation ----
        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (buildDepth > 0)
            {
                go.pending = true;
                pending.Add(go);
            }
        }

        internal static T Building<T>(Func<T> build, Action after)
        {
            buildDepth++;
            T result;
            try
            {
                result = build();
                after?.Invoke();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
                ActivatePending();
            return result;
        }

        static void ActivatePending()
        {
            GameObject[] list = pending.ToArray();
            pending.Clear();
            foreach (GameObject go in list)
                go.pending = false;
            foreach (GameObject go in list)
                Refresh(go);
        }

        internal static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            go.pending = false;
            pending.Remove(go);
            foreach (Transform child in go.transform.children)
                MakePrefab(child.gameObject);
        }

        /// <summary>AddComponent runs only the new behaviour's Awake and OnEnable, as Unity.</summary>
        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (c is MonoBehaviour mb && !go.pending && !go.isPrefab && !go.destroyed)
                Refresh(mb, go.activeInHierarchy);
        }

        internal static void Refresh(GameObject go)
        {
            if (go.pending || go.isPrefab || go.destroyed)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    Refresh(mb, active);
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        static void Refresh(MonoBehaviour mb, bool active)
        {
            GameObject go = mb.gameObject;
            if (active)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake", null, false);
                }
                if (mb.destroyed || !go.activeInHierarchy)
                    return;
                if (mb.enabledSelf && !mb.enableCalled)
                {
                    mb.enableCalled = true;
                    if (!mb.started && !startQueue.Contains(mb))
                        startQueue.Add(mb);
                    Call(mb, "OnEnable", null, false);
                }
                else if (!mb.enabledSelf && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable", null, false);
                }
            }
            else
            {
                if (mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable", null, false);
                }
                mb.StopAllCoroutines();
            }
        }

        // ---- messages ----
        static MethodInfo[] Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo[] found))
                    return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters));
                return methods[(type, name)] = list.ToArray();
            }
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name).Length > 0; }

        /// <summary>Calls a message by name on any access level; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo[] found = Find(mb.GetType(), name);
            if (found.Length == 0)
                return false;
            MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
                return false;
            object result = Run(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            if (result is IEnumerator routine && mb.isActiveInScene)
                mb.StartCoroutine(routine);
            return true;
        }

        internal static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo[] found = Find(mb.GetType(), name);
            MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? found.FirstOrDefault();
            if (m == null)
            {
                Debug.LogError("Method " + name + " not found on " + mb.GetType().Name);
                return null;
            }
            return Run(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        static object Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new InvokeEntry { target = mb, method = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(e => e.target == (object)mb && (name == null || e.method == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.target.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.due > Time.time || !e.target.isActiveInScene || !invokes.Contains(e))
                    continue;
                if (e.rate >= 0f)
                    e.due += Mathf.Max(e.rate, Time.deltaTime);
                else
                    invokes.Remove(e);
                Call(e.target, e.method, null, false);
            }
        }

        // ---- destroying ----
        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyComponent(c);
                go.destroyed = true;
                go.transform.destroyed = true;
                go.transform.SetParentRaw(null);
                objects.Remove(go);
                pending.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed || c is Transform)
                return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable", null, false);
                }
                if (mb.awoken)
                    Call(mb, "OnDestroy", null, false);
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
                startQueue.Remove(mb);
            }
            c.OnDestroyedInternal();
            c.destroyed = true;
        }

        internal static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> e in destroyQueue.ToArray())
                if (e.Value <= Time.time)
                {
                    destroyQueue.Remove(e);
                    DestroyNow(e.Key);
                }
        }

        // ---- the frame ----
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            // Behaviours are gathered in the order their objects were registered, then in
            // component order on each object. Unity orders message calls by script execution
            // order, which this stub does not apply.
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isPrefab && !go.pending && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb)
                            list.Add(mb);
            return list;
        }

        static void Broadcast(IEnumerable<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour mb in list)
                if (mb.started && mb.enabledSelf && !mb.destroyed && mb.isActiveInScene && Has(mb, message))
                    Call(mb, message, null, false);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] list = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in list)
                    if (!mb.started && !mb.destroyed && mb.enabledSelf && mb.isActiveInScene)
                    {
                        mb.started = true;
                        Call(mb, "Start", null, false);
                    }
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.coroutines.Count > 0)
                    foreach (Coroutine co in mb.coroutines.ToArray())
                        if (mb.isActiveInScene)
                            co.Resume(phase);
        }

        internal static void Step(float realDelta)
        {
            Time.BeginFrame(realDelta);
            Frame++;
            FrameStart?.Invoke();
            RunStarts();

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                FixedTime += Time.fixedDeltaTime;
                Time.SetFixed(true);
                Broadcast(Behaviours(), "FixedUpdate");
                PhysicsStep?.Invoke(Time.fixedDeltaTime);
                RunCoroutines(Phase.Fixed);
                Time.SetFixed(false);
                RunStarts();
            }

            Broadcast(Behaviours(), "Update");
            RunInvokes();
            RunCoroutines(Phase.Update);
            Broadcast(Behaviours(), "LateUpdate");
            GuiFrame?.Invoke();
            // OnGUI is called once per frame with no event. Unity calls OnGUI once per GUI event,
            // so at least twice a frame (layout and repaint).
            Broadcast(Behaviours(), "OnGUI");
            RunCoroutines(Phase.EndOfFrame);
            // Delayed destroys are done here, after the end-of-frame coroutines have resumed.
            // Unity finishes delayed destruction before rendering, so before WaitForEndOfFrame
            // coroutines continue.
            RunDestroys();
            SceneLoader.EndOfFrame();
            EndOfFrame?.Invoke();
            Input.EndFrame();
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (Has(mb, message))
                    Call(mb, message, null, false);
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isPrefab && go.transform.parent == null && !go.keepOnLoad)
                    DestroyNow(go);
            destroyQueue.RemoveAll(e => e.Key.destroyed);
        }
    }
}
