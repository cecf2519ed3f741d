// Stand-in for Unity's UnityEngine.AndroidJavaClass / AndroidJavaObject (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>A Java object; off Android there is none, so calls do nothing.</summary>
    public class AndroidJavaObject
    {
        /// <summary>No Java runtime: does nothing.</summary>
        public void Call(string methodName, params object[] args) { }
    }

    /// <summary>A Java class; its static fields are not found off Android.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        /// <summary>No Java runtime: always the default (null for objects, e.g. no "currentActivity").</summary>
        public T GetStatic<T>(string fieldName) => default;
    }
}
