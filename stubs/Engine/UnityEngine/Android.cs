// Stand-in for Unity's UnityEngine.AndroidJavaClass / AndroidJavaObject (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>A Java object; with no device here, it stands for one and only logs what it is asked.</summary>
    public class AndroidJavaObject
    {
        /// <summary>No Java runtime: logs the method asked for and does nothing else.</summary>
        public void Call(string methodName, params object[] args) => Debug.Log("AndroidJavaObject.Call " + methodName);
    }

    /// <summary>A Java class; a static object field (e.g. "currentActivity") is an object standing for it.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        /// <summary>A new AndroidJavaObject for an object field; the default for anything else.</summary>
        public T GetStatic<T>(string fieldName) => new AndroidJavaObject() is T value ? value : default;
    }
}
