// Stand-in for Unity's UnityEngine API (object model): a plain engine stand-in, not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        /// <summary>
        /// This Equals uses reference identity only, so a destroyed object never Equals null here.
        /// Unity's Equals follows the same rule as its ==, where a destroyed object compares equal
        /// to null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
                return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, null, null, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation, true); }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays)
        {
            if (!Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is Component c ? c.gameObject : original as GameObject;
            if (sourceGo == null)
                return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = World.Building(() => CopyHierarchy(sourceGo, map), () =>
            {
                GameObject root = (GameObject)map[sourceGo];
                if (parent != null)
                    root.transform.SetParent(parent, worldStays);
                if (position.HasValue)
                    root.transform.position = position.Value;
                if (rotation.HasValue)
                    root.transform.rotation = rotation.Value;
                root.name = sourceGo.name + "(Clone)";
            });
            return original is Component ? (Object)map[original] : copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            CopyFields(original, copy, map, true);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var all = new List<GameObject>();
            Collect(source, all);
            foreach (GameObject go in all)
            {
                var copy = new GameObject(go.name, go.activeSelfInternal, true);
                map[go] = copy;
                foreach (Component comp in go.components)
                {
                    Component cc = comp is Transform ? copy.ReplaceTransform(comp.GetType()) : copy.AttachNew(comp.GetType());
                    map[comp] = cc;
                }
            }
            foreach (GameObject go in all)
            {
                var copy = (GameObject)map[go];
                copy.layer = go.layer;
                copy.tag = go.tag;
                copy.isStatic = go.isStatic;
                Transform p = go.transform.parent;
                if (go != source && p != null)
                    copy.transform.SetParentRaw((Transform)map[p]);
                copy.transform.CopyLocal(go.transform);
                if (go == source && p != null)
                    copy.transform.SetWorld(go.transform.position, go.transform.rotation, go.transform.lossyScale);
                foreach (Component comp in go.components)
                    if (!(comp is Transform))
                        CopyFields(comp, (Component)map[comp], map, comp.GetType().Assembly == typeof(Object).Assembly);
            }
            foreach (GameObject go in all)
                foreach (Component comp in go.components)
                    ((Component)map[comp]).OnCopied(comp);
            return (GameObject)map[source];
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, all);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] FieldsOf(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    if (t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                        continue;
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (engine || Serialized(f))
                            list.Add(f);
                }
                if (typeof(Behaviour).IsAssignableFrom(type))
                    list.Add(typeof(Behaviour).GetField("enabledSelf", BindingFlags.Instance | BindingFlags.NonPublic));
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface)
                return false;
            if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, bool engine)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, engine));
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool engine)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
                return value;
            if (type.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    arr.SetValue(CopyValue(src.GetValue(i), map, engine), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map, engine));
                return list;
            }
            if (type.IsValueType)
                return value;
            // For plain classes, the loop below copies every field not marked NonSerialized,
            // private ones included. Through map it also keeps shared instances shared and cycles
            // closed. Unity copies such classes inline, so one shared instance becomes separate
            // copies, and it skips private fields that lack SerializeField.
            if (engine || type.IsDefined(typeof(SerializableAttribute), false))
            {
                if (map.TryGetValue(value, out object done))
                    return done;
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    return value;
                object copy = Activator.CreateInstance(type, true);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized)
                            f.SetValue(copy, CopyValue(f.GetValue(value), map, engine));
                return copy;
            }
            return value;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj))
                return;
            World.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored, and any live object is destroyed at once. Unity
        /// refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (Alive(obj))
                World.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            return World.FindComponents(type, false).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = World.FindComponents(type, false);
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
