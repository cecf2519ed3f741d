// Stand-in for Unity's UnityEngine.Component and Behaviour (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag => m_GameObject.tag;

        /// <summary>The Camera on this object (old shortcut), or null.</summary>
        public Camera camera => GetComponent<Camera>();

        /// <summary>The Renderer on this object (old shortcut), or null.</summary>
        public Renderer renderer => GetComponent<Renderer>();

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>True when this component receives messages (Behaviours also need enabled).</summary>
        internal virtual bool IsLive => !m_Destroyed && m_GameObject != null && !m_GameObject.m_IsAsset && m_GameObject.activeInHierarchy;
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Enabled state; changes run OnEnable/OnDisable when the object is active.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_GameObject == null || m_GameObject.m_IsAsset || !m_GameObject.activeInHierarchy) return;
                if (value) EngineHost.AwakeAndEnable(this);
                else EngineHost.Call(this, "OnDisable");
            }
        }

        internal override bool IsLive => m_Enabled && base.IsLive;
    }
}
