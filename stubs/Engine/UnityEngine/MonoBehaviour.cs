// Stand-in for Unity's UnityEngine.MonoBehaviour (engine stand-in; not the real engine), written for this project's callers.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of script components: lifecycle messages by reflection, coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Starts a coroutine; it runs at once up to its first yield. Like Unity, not on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }
    }
}
