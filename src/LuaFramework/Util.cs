using System;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Framework helpers: the data and app content paths and calls into Lua.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Writable folder (ending with "/") that start-up extracts the app content into. It is a
        /// folder of its own below persistentDataPath because extraction and a new app version
        /// delete it as a whole, and persistentDataPath also holds the player prefs.
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/bow/"; }
        }

        /// <summary>
        /// The app content shipped with the game (streamingAssetsPath), ending with "/".
        /// </summary>
        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        /// <summary>
        /// Calls the Lua function module.func with args; null when Lua has not started.
        /// </summary>
        public static object[] CallMethod(string module, string func, params object[] args)
        {
            LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            if (luaMgr == null)
            {
                return null;
            }
            return luaMgr.CallFunction(module + "." + func, args);
        }

        /// <summary>
        /// Frees unused assets and collects garbage (after a scene switch).
        /// </summary>
        public static void ClearMemory()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }
}
