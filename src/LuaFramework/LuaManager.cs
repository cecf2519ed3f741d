using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Owns the Lua state: the scripts come from the data path's "lua/" folder, and the C# types
    /// that the Lua scripts reach are bound as globals when the state starts.
    /// </summary>
    public class LuaManager : Manager
    {
        private LuaState m_lua;

        #region 主体功能
        /// <summary>
        /// Starts a new Lua state (a running one is closed first) with Util.DataPath + "lua/" as
        /// its search path and binds the C# globals.
        /// </summary>
        public void InitStart()
        {
            Close();
            m_lua = new LuaState();
            m_lua.AddSearchPath(Util.DataPath + "lua/");
            m_lua.Start();
            Bind();
            Bow.Data.ConfigManager.Instance.InitLuaFramework = true;
        }

        /// <summary>
        /// Runs a script from the search path ("Main", "Logic/Game", "CSToLuaFunction.lua").
        /// </summary>
        public void DoFile(string filename)
        {
            m_lua.DoFile(filename);
        }

        /// <summary>
        /// Calls the Lua function at funcName (dotted path allowed) with args and returns its
        /// results. A missing function (or no running state) is logged and gives null.
        /// </summary>
        public object[] CallFunction(string funcName, params object[] args)
        {
            LuaFunction func = m_lua == null ? null : m_lua.GetFunction(funcName);
            if (func == null)
            {
                Debug.LogWarning("Lua function not found: " + funcName);
                return null;
            }
            return func.Call(args);
        }

        /// <summary>
        /// Runs Main.lua and calls its Main().
        /// </summary>
        public void StartMain()
        {
            DoFile("Main");
            CallFunction("Main");
        }

        /// <summary>
        /// Opens the newbie guide through Lua ShowNewbieView().
        /// </summary>
        public void ShowNewbieView()
        {
            CallFunction("ShowNewbieView");
        }

        /// <summary>
        /// Disposes the Lua state.
        /// </summary>
        public void Close()
        {
            if (m_lua != null)
            {
                m_lua.Dispose();
                m_lua = null;
            }
        }
        #endregion

        /// <summary>
        /// Binds the C# types the Lua scripts use, as tolua's binder does: a type's static members
        /// (e.g. SocketManager.Instance), the panel manager (PanelManager:CreatePanel) and the
        /// ClientType values as numbers.
        /// </summary>
        private void Bind()
        {
            m_lua["SocketManager"] = typeof(Bow.Network.SocketManager);
            m_lua["GUIManager"] = typeof(Bow.UI.GUIManager);
            m_lua["PanelManager"] = facade.GetManager<PanelManager>("PanelManager");

            Dictionary<string, object> clientType = new Dictionary<string, object>();
            foreach (object value in Enum.GetValues(typeof(ServerLibrary.ClientType)))
            {
                clientType[value.ToString()] = Convert.ToInt32(value);
            }
            m_lua["ClientType"] = clientType;
        }
    }
}
