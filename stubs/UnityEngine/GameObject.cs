// Stand-in for Unity's UnityEngine API (GameObject): a plain engine stand-in, not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfInternal = true;
        internal bool keepOnLoad;
        internal bool isPrefab;
        internal bool pending;
        string tagName = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here. Unity accepts only 0..31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name) : this(name, true, false) { }

        public GameObject(string name, params Type[] components) : this(name, true, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool active, bool copy)
        {
            this.name = name;
            activeSelfInternal = active;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            World.Register(this);
        }

        public string tag
        {
            get { return tagName; }
            // This stub accepts any tag name. Unity throws when the tag is not defined in the
            // project's tag list.
            set { tagName = value ?? "Untagged"; }
        }

        public bool CompareTag(string t) { return tagName == t; }

        public bool activeSelf { get { return activeSelfInternal; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfInternal)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfInternal == value || destroyed)
                return;
            activeSelfInternal = value;
            World.Refresh(this);
        }

        // ---- components ----
        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            return c;
        }

        /// <summary>A RectTransform takes the place of the plain Transform, keeping its pose and hierarchy.</summary>
        internal Transform ReplaceTransform(Type type)
        {
            if (transform.GetType() == type)
                return transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.Attach(this);
            Transform old = transform;
            t.TakePlaceOf(old);
            components[components.IndexOf(old)] = t;
            transform = t;
            return t;
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            Component c = AttachNew(type);
            c.OnAddedInternal();
            World.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        internal IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            foreach (Component c in components)
                if (!c.destroyed)
                    yield return c;
            foreach (Transform child in transform.children.ToArray())
                foreach (Component c in child.gameObject.InChildren(includeInactive))
                    yield return c;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return InChildren(includeInactive).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return InChildren(includeInactive).OfType<T>().ToArray();
        }

        /// <summary>
        /// This stub walks every object up the parent chain, whether or not it is active. Unity's
        /// GetComponentInParent searches only active objects by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && !(found is Object o && o == null))
                    return found;
            }
            return default(T);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed)
                    received |= World.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = World.SceneObjects.FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                Transform found = root == null ? null : root.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return World.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just gives null in this stub. Unity throws for it instead.
            return World.SceneObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // The final else gives Cylinder, Plane and Quad a BoxCollider. Unity gives a cylinder
            // a CapsuleCollider and gives a plane or quad a MeshCollider.
            if (type == PrimitiveType.Sphere)
                go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule)
                go.AddComponent<CapsuleCollider>();
            else
                go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
