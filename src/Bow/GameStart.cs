using System.Collections;
using Bow.Data;
using Bow.Event;
using Bow.Network;
using Bow.Scene;
using Bow.UI;
using LuaFramework;
using ServerLibrary;
using UnityEngine;

namespace Bow
{
    /// <summary>
    /// The start of the game, on the start scene's object (kept across levels). It adds
    /// ConfigManager and lets it start, then starts the LuaFramework managers with GameManager
    /// (extraction, update, resources, Lua). When that is over (DOWNLOAD_FILE_OVER) a new player
    /// goes to the local battle; anyone else connects to the main server.
    /// </summary>
    public class GameStart : MonoBehaviour
    {
        /// <summary>
        /// Skips the update check against the web server (set by the host).
        /// </summary>
        public bool IsDebug;

        /// <summary>
        /// Plays the local new-player battle instead of connecting (set by the host).
        /// </summary>
        public bool NewPlayer;

        private static GameStart m_instance;

        /// <summary>
        /// The start object's GameStart.
        /// </summary>
        public static GameStart Instance
        {
            get { return m_instance; }
        }

        void Awake()
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            Loom.Initialize();
            vp_GlobalEvent.Register(EventName.DOWNLOAD_FILE_OVER, OnDownloadFileOver);
            gameObject.AddComponent<ConfigManager>();
            StartCoroutine(StartFramework());
        }

        void OnDestroy()
        {
            vp_GlobalEvent.Unregister(EventName.DOWNLOAD_FILE_OVER, OnDownloadFileOver);
        }

        /// <summary>
        /// GameManager reads ConfigManager.Instance while it is made, so the managers start once
        /// ConfigManager's Start has run.
        /// </summary>
        private IEnumerator StartFramework()
        {
            while (ConfigManager.Instance == null)
            {
                yield return null;
            }
            AppFacade.Instance.StartUp();
        }

        /// <summary>
        /// Start-up is over: the loading view completes and goes away, the scenes are set up, and
        /// the game goes on to the local battle or the main server.
        /// </summary>
        private void OnDownloadFileOver()
        {
            if (GUIManager.Instance.LoadingView.IsShow)
            {
                GUIManager.Instance.LoadingView.UpdateProgress(1, 1);
            }
            ScenesManager.Instance.Init();
            if (NewPlayer)
            {
                // Config keys of the new-player battle: soldiers as "id,count|id,count" and the
                // castle blood of each side. It is fought on the first battle map.
                ScenesManager.Instance.ScenesData.InitLocalScenesData(
                    DataManager.Instance.GetConfigDataByName<string>("NewPlayer_SelfSoldier"),
                    DataManager.Instance.GetConfigDataByName<string>("NewPlayer_EnemySoldier"),
                    DataManager.Instance.GetConfigDataByName<int>("NewPlayer_SelfBlood"),
                    DataManager.Instance.GetConfigDataByName<int>("NewPlayer_EnemyBlood"));
                ScenesManager.Instance.ScenesData.FightData.FightMapId = (int)ScenesType.Battle1;
                ScenesManager.Instance.SwitchScene(ScenesType.Battle1);
            }
            else
            {
                SocketManager.Instance.StartConnect(ClientType.Main, OnConnectMain);
            }
        }

        /// <summary>
        /// Connected to the main server: Lua's Main starts. Otherwise the retry alert shows.
        /// </summary>
        private void OnConnectMain(int type, bool connected)
        {
            if (connected)
            {
                AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr").StartMain();
            }
            else
            {
                GUIManager.Instance.AlertView.SetData("CONNECT FAILED", "Unable to connect to the server",
                    DataManager.Instance.GetLanguageByKey("Bow03"), AlertType.ConnectServerFail);
                GUIManager.Instance.AlertView.Show();
            }
        }
    }
}
