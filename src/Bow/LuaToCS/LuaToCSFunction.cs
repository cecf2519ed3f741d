using Bow.Audio;
using Bow.Data;
using LuaFramework;
using UnityEngine;

namespace Bow.LuaToCS
{
    /// <summary>
    /// The calls between the C# game and its Lua scripts: C# calling named Lua functions, and the
    /// small services the Lua side asks of C#.
    /// </summary>
    public static class LuaToCSFunction
    {
        #region 调用Lua
        /// <summary>
        /// Calls the Lua global function funcName with args and returns its results; null when Lua
        /// has not started or holds no such function.
        /// </summary>
        public static object[] CallToLuaFunction(string funcName, params object[] args)
        {
            LuaManager luaManager = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            if (luaManager == null)
            {
                Debug.LogWarning("Lua is not running, not called: " + funcName);
                return null;
            }
            return luaManager.CallFunction(funcName, args);
        }

        /// <summary>
        /// Calls the Lua global function funcName without arguments.
        /// </summary>
        public static object[] CallToCommonLuaFunctionWithNoParam(string funcName)
        {
            return CallToLuaFunction(funcName);
        }

        /// <summary>
        /// Tells Lua (SoldierDieHandler) how many of a soldier died in the battle.
        /// </summary>
        public static void SoldierDieHandlerToLua(int soldierId, int count)
        {
            CallToLuaFunction("SoldierDieHandler", soldierId, count);
        }

        /// <summary>
        /// Tells Lua (SetMainScaleFinish) that the main camera's entry zoom is over.
        /// </summary>
        public static void SetMainScaleFinish()
        {
            CallToLuaFunction("SetMainScaleFinish");
        }
        #endregion

        #region 提供给Lua
        /// <summary>
        /// Ends the game.
        /// </summary>
        public static void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Switches the background music (see AudioManager.PlayBgMusic).
        /// </summary>
        public static void PlayBgMusic(string name, bool restart, bool loop)
        {
            AudioManager.Instance.PlayBgMusic(name, restart, loop);
        }

        /// <summary>
        /// Releases a view loaded from a bundle: destroys its object and unloads the assets no
        /// longer used (views and atlases come from Resources here, so nothing else is held).
        /// </summary>
        public static void UnloadAssetBundle(GameObject view, string bundleName, bool unloadAll, string atlasName)
        {
            if (view != null)
            {
                view.transform.parent = null;
                Object.DestroyImmediate(view);
            }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Records an analytics event; there is no analytics service here, so it is logged.
        /// </summary>
        public static void TrackAppsFlyerEvent(string eventName, string value)
        {
            Debug.Log("Track event: " + eventName + " = " + value);
        }

        /// <summary>
        /// True while the main camera's entry zoom runs (ConfigManager.IsEnterMain).
        /// </summary>
        public static bool IsEnterMainValue()
        {
            return ConfigManager.Instance.IsEnterMain;
        }

        /// <summary>
        /// Starts (true) or ends (false) the main camera's entry zoom.
        /// </summary>
        public static void SetCameraScaleMove(bool isEnterMain)
        {
            ConfigManager.Instance.IsEnterMain = isEnterMain;
        }
        #endregion
    }
}
