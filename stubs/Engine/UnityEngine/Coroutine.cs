// Stand-in for Unity's coroutine yield types (engine stand-in; not the real engine), written for this project's callers.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Resumes the coroutine after the given scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame { }

    /// <summary>A running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_WaitFrame;
        internal bool m_Done;
    }
}
