using System.Collections.Generic;

namespace LuaFramework
{
    /// <summary>
    /// A job for ThreadManager: Key names the work ("UpdateDownload": evParams url, local file).
    /// </summary>
    public class ThreadEvent
    {
        public string Key;
        public List<object> evParams = new List<object>();
    }

    /// <summary>
    /// The result of a ThreadEvent, handed back on the main thread: evName is the event's Key.
    /// </summary>
    public class NotiData
    {
        public string evName;
        public object evParam;

        public NotiData(string name, object param)
        {
            evName = name;
            evParam = param;
        }
    }
}
