using System;
using System.Collections.Generic;
using UnityEngine;
using Bow.UI;

namespace LuaFramework
{
    /// <summary>
    /// Holds the framework's managers, all components of one "GameManager" object, and passes
    /// framework messages on to their listeners.
    /// </summary>
    public class AppFacade
    {
        #region Field
        private static AppFacade m_instance;
        private GameObject m_managerObject;
        private Dictionary<string, Type> m_managerTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Setting: when true, GameManager runs the framework example (Lua "Logic/Game",
        /// "Logic/Network" and Game.OnInitOK) after Lua starts.
        /// </summary>
        public bool ExampleMode = false;
        #endregion

        /// <summary>
        /// The one facade.
        /// </summary>
        public static AppFacade Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new AppFacade();
                }
                return m_instance;
            }
        }

        #region 主体功能
        /// <summary>
        /// Creates the "GameManager" object with the managers. GameManager comes last: its Awake
        /// starts extraction/update, which uses the others. Does nothing while they exist.
        /// </summary>
        public void StartUp()
        {
            if (m_managerObject != null)
            {
                return;
            }
            m_managerTypes.Clear();
            m_managerObject = new GameObject("GameManager");
            AddManager<LuaManager>("LuaScriptMgr");
            AddManager<PanelManager>("PanelManager");
            AddManager<ResourceManager>("ResourceManager");
            AddManager<NetworkManager>("NetworkManager");
            AddManager<ThreadManager>("ThreadManager");
            AddManager<GameManager>("GameManager");
        }

        /// <summary>
        /// Adds a manager component under the given name. The name is known before the
        /// component's Awake runs, so the manager can be looked up from there.
        /// </summary>
        public T AddManager<T>(string name) where T : Component
        {
            m_managerTypes[name] = typeof(T);
            return m_managerObject.AddComponent<T>();
        }

        /// <summary>
        /// The manager added under name, or null when there is none (or not of type T).
        /// </summary>
        public T GetManager<T>(string name) where T : Component
        {
            if (m_managerObject == null || !m_managerTypes.ContainsKey(name))
            {
                return null;
            }
            return m_managerObject.GetComponent<T>();
        }

        /// <summary>
        /// Sends a framework message. "UpdateMessage" (a failed update step), the only one, is
        /// written to the log and shown on the loading view's status line while that view is up.
        /// </summary>
        public void SendMessageCommand(string name, object body)
        {
            if (name == "UpdateMessage")
            {
                Debug.LogWarning("UpdateMessage: " + body);
                if (GUIManager.Instance.LoadingView.IsShow)
                {
                    GUIManager.Instance.LoadingView.SetUpdateInfo(Convert.ToString(body), LoadState.Check_Res);
                }
            }
        }
        #endregion
    }
}
