// Stand-in for Unity's UnityEngine API (components, behaviours, coroutines): a plain engine stand-in, not Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The live components of one kind that the player loop steps or looks up: each joins
    /// when added or copied and leaves when destroyed.</summary>
    internal static class Live<T> where T : Component
    {
        internal static readonly List<T> All = new List<T>();

        static Live() { World.Reset += () => All.Clear(); }
    }

    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; } }

        public bool CompareTag(string t) { return owner.CompareTag(t); }

        internal virtual void OnCopied(Component source) { }
        internal virtual void OnAddedInternal() { }
        internal virtual void OnDestroyedInternal() { }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                OnEnabledChanged();
                if (gameObject != null)
                    World.Refresh(gameObject);
            }
        }

        internal virtual void OnEnabledChanged() { }

        public bool isActiveAndEnabled { get { return enabledSelf && gameObject != null && gameObject.activeInHierarchy && !destroyed; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public void Invoke(string methodName, float time) { World.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { World.AddInvoke(this, methodName, time, repeatRate); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException(nameof(routine));
            if (!isActiveInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Resume(World.Phase.Immediate);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = World.Invoke(this, methodName, value);
            if (!(result is IEnumerator routine))
                return null;
            return StartCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                co.Stop();
        }

        internal bool isActiveInScene { get { return gameObject != null && !destroyed && gameObject.activeInHierarchy && !gameObject.isPrefab; } }
    }

    public class YieldInstruction { }

    public class CustomYieldInstruction : IEnumerator
    {
        /// <summary>
        /// In this stub keepWaiting is virtual and defaults to false, so a subclass that does not
        /// override it makes the coroutine go on at the next update. In Unity this property is
        /// abstract and every subclass must supply it.
        /// </summary>
        public virtual bool keepWaiting { get { return false; } }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        int ranFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>True when the coroutine may run on in this phase of the frame.</summary>
        bool Ready(World.Phase phase)
        {
            if (phase == World.Phase.Immediate)
                return true;
            // What waits for a later frame does not go on in the frame it yielded in.
            if (phase == World.Phase.Update && ranFrame == World.Frame)
                return false;
            switch (waitingFor)
            {
                case null:
                    return phase == World.Phase.Update;
                case WaitForSeconds _:
                    return phase == World.Phase.Update && Time.time >= resumeAt;
                case WaitForFixedUpdate _:
                    return phase == World.Phase.Fixed;
                case WaitForEndOfFrame _:
                    return phase == World.Phase.EndOfFrame;
                case Coroutine other:
                    return phase == World.Phase.Update && other.done;
                case AsyncOperation op:
                    return phase == World.Phase.Update && op.isDone;
                case CustomYieldInstruction custom:
                    return phase == World.Phase.Update && !custom.keepWaiting;
                default:
                    return phase == World.Phase.Update;
            }
        }

        internal void Resume(World.Phase phase)
        {
            if (done || !Ready(phase))
                return;
            ranFrame = World.Frame;
            waitingFor = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Stop();
                    Debug.LogException(e);
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds wait)
                    resumeAt = Time.time + wait.seconds;
                return;
            }
            Stop();
        }
    }
}
