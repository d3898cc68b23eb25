// Stand-in for Unity's GameObject: active state, tag, layer, components, scene membership, find and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Template, m_Dying;
        internal SceneData m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            rawName = name;
            m_Template = template;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!template)
            {
                m_Scene = SceneManager.activeSceneData;
                EngineLoop.Register(this);
                EngineLoop.Register(m_Transform);
            }
        }

        public Transform transform { get { CheckAlive(); return m_Transform; } }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here. Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is accepted here, and null or empty becomes Untagged. Unity throws
        /// for a tag that is not defined in its tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false. Unity logs an
        /// error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => activeChain;
        internal bool activeChain
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        internal bool live => !m_Destroyed && !m_Template && activeChain;

        public void SetActive(bool value)
        {
            CheckAlive();
            if (m_ActiveSelf == value) return;
            bool before = live;
            m_ActiveSelf = value;
            bool after = live;
            if (!before && after) Lifecycle.ActivateTree(this);
            else if (before && !after) Lifecycle.DeactivateTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) { CheckAlive(); return Lifecycle.AddComponent(this, componentType); }

        /// <summary>
        /// There is no CheckAlive here. On a destroyed object this still returns the components
        /// left in its list, where Unity throws a MissingReferenceException.
        /// </summary>
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T t) results.Add(t);
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (!includeInactive && !g.activeChain) continue;
                yield return g;
                var ch = g.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_GameObject);
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Subtree(includeInactive)) foreach (var c in g.m_Components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var g in Subtree(includeInactive)) foreach (var c in g.m_Components) if (c is T t) results.Add(t);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeChain)
                    foreach (var c in t.m_GameObject.m_Components) if (c is T r) return r;
            return default;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var o in EngineLoop.EnumerateLive(typeof(GameObject), false))
            {
                var g = (GameObject)o;
                if (rooted && g.m_Transform.m_Parent != null) continue;
                if (slash < 0) { if (g.rawName == path) return g; continue; }
                if (g.rawName != first) continue;
                var t = g.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GameObject.activeChain) return t.m_GameObject;
            }
            return null;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
