// Stand-in for Unity's UnityEngine.Object (engine stand-in; not the real engine), written for this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>Base of every engine object; compares equal to null once destroyed.</summary>
    public class Object
    {
        static int s_NextId;
        internal bool m_Destroyed;
        readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
        string m_Name = "";

        /// <summary>Object name (a component's name is its GameObject's).</summary>
        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().Name + ")";

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineHost.QueueDestroy(obj); }

        /// <summary>Destroys the object at once.</summary>
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

        /// <summary>Keeps the object (its root GameObject) when a level is loaded.</summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        /// <summary>Copies a prefab asset or a live object (with its children and components) into the scene.</summary>
        public static Object Instantiate(Object original) => Prefab.Clone(original);
    }
}
