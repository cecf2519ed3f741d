// Stand-in for Unity's UnityEngine.GameObject (engine stand-in; not the real engine), written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Options of SendMessage.</summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>A scene object: a Transform plus components, with an active state.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroy;
        Transform m_Transform;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) EngineHost.Register(this);
        }

        #region Properties
        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any number is kept here; Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;

        /// <summary>True when this object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }
        #endregion

        #region Active state
        /// <summary>Sets the active state; runs Awake/OnEnable or OnDisable on the objects whose active-in-hierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (m_IsAsset) return;
            bool after = activeInHierarchy;
            if (before != after) EngineHost.OnActiveChanged(this, after);
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component; Awake/OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset)
            {
                EngineHost.Register(c);
                if (activeInHierarchy) EngineHost.AwakeAndEnable(c);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Components of this object and its descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.m_GameObject.m_Components)
                if (!c.m_Destroyed && c is T x) list.Add(x);
            foreach (Transform child in t.m_Children) Collect(child, includeInactive, list);
        }

        #endregion

        #region Messages
        /// <summary>Calls the named method on every enabled component of this object.</summary>
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = EngineHost.Send(this, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        #endregion

        #region Find
        /// <summary>Finds an active scene object by name, or by path "A/B" ("/A/B" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }
        #endregion
    }
}
