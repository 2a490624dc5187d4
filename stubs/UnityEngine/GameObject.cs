// Stand-in for the Unity engine: GameObject (name, tag, layer, active state, components, Find,
// messages). The life cycle it triggers lives in Engine.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Fake GameObject that registers itself with Engine when it is created. Assets made by
    /// NewAsset are removed from the scene again. Component lookups walk the components list and
    /// skip destroyed components, and the child lookups follow the transform tree. Activation
    /// changes, added components and messages are passed on to Engine.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool isAsset;       // prefab / bundle asset: not part of the scene
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] Transform m_Transform;
        /// <summary>
        /// Tag and layer are plain fields, so any value is accepted. Unity throws an error for a
        /// tag that is not defined and rejects layers outside 0–31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }
        internal static GameObject NewAsset(string name)
        {
            var go = new GameObject(name);
            Engine.Unregister(go);
            go.isAsset = true;
            return go;
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !isAsset && !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            Engine.ActiveChanged(this, before);
        }

        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }
        internal void ReplaceTransform(Transform t)
        {
            var old = m_Transform;
            t.TakeOver(old);
            components[components.IndexOf(old)] = t;
            t.gameObject = this;
            m_Transform = t;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform rt) return rt;
                ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => Collect(type, false, false, true).ToArray();
        public T[] GetComponents<T>() => ToArray<T>(Collect(typeof(T), false, false, true));
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect(typeof(T), true, includeInactive, false); return l.Count > 0 ? (T)(object)l[0] : default; }
        public Component GetComponentInChildren(Type type) { var l = Collect(type, true, false, false); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ToArray<T>(Collect(typeof(T), true, includeInactive, true));
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || isAsset)
                {
                    var c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.Collect(typeof(T), false, true, true));
            return ToArray<T>(l);
        }

        List<Component> Collect(Type type, bool children, bool includeInactive, bool all)
        {
            var result = new List<Component>();
            void Walk(GameObject go)
            {
                if (!includeInactive && children && !(go.isAsset ? go.activeSelf : go.activeInHierarchy)) return;
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) { result.Add(c); if (!all) return; }
                if (!children) return;
                foreach (var child in go.transform.Children())
                {
                    Walk(child.gameObject);
                    if (!all && result.Count > 0) return;
                }
            }
            Walk(this);
            return result;
        }
        static T[] ToArray<T>(List<Component> list)
        {
            var arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
            return arr;
        }

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, SendMessageOptions.RequireReceiver, 0);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver, 0);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, options, 0);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, 0);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.SendMessage(this, methodName, value, options, -1);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, -1);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.SendMessage(this, methodName, parameter, options, 1);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, 1);

        // Find("Name") finds an active object by name; Find("A/B/C") follows the path from a root
        // (or, failing that, from any active object named A); a leading '/' means from a root only.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[0]) continue;
                if (rootOnly && go.transform.parent != null) continue;
                if (parts.Length == 1) return go;
                var t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined just finds nothing here and returns null. Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.SceneObjects()) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
            return l.ToArray();
        }
    }
}
