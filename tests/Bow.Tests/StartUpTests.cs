/*
 * Drives the host's start-up in a test world and checks each outcome: the managers and tables,
 * first-run extraction into the data path, hot-update answers read from a temporary folder passed
 * as the web URL, and a refused main-server connect. Each test calls TestWorld.Reset first and
 * then Start, which sets AppConst before the start scene is built and returns a check for
 * DOWNLOAD_FILE_OVER. The tests then step the world with RunUntil or RunUntilReal until a
 * condition holds. The helpers read the alert and pickup views through GUIManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Bow.Data;
using Bow.Event;
using Bow.UI;
using Host;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// Start-up, each step from the host's start scene: GameStart and the
    /// managers, first-run extraction, the hot update against a local WebUrl, and the main-server
    /// connect.
    /// </summary>
    public class StartUpTests : IDisposable
    {
        /// <summary>
        /// Lets connects still under way report in this test's world.
        /// </summary>
        public void Dispose()
        {
            // The condition is never true, so the loop just runs to its 0.3 limit.
            TestWorld.RunUntilReal(() => false, 0.3f);
        }

        #region Helpers
        /// <summary>
        /// Sets the settings as the host's arguments would and builds the start scene; gives a
        /// check that DOWNLOAD_FILE_OVER was sent.
        /// </summary>
        internal static Func<bool> Start(bool newPlayer = false, bool isDebug = false, string webUrl = null, int mainPort = 0)
        {
            // Without a webUrl, UpdateMode and WebUrl stay as the reset world left them, so the
            // hot-update path is only turned on when a web folder is given.
            if (webUrl != null)
            {
                AppConst.UpdateMode = true;
                AppConst.WebUrl = webUrl;
            }
            AppConst.SocketAddress = "127.0.0.1";
            // A mainPort of zero takes TestWorld.FreePort(). The refused-server test passes its
            // own port so it can open a listener on that same port later.
            AppConst.SocketPort = mainPort == 0 ? TestWorld.FreePort() : mainPort;
            EngineHost.SceneLoader = SceneBuilder.BuildLevel;
            bool over = false;
            // This is registered before the scene is built so a signal raised during start-up is
            // not missed. The lambda sets a captured local that the returned check reads.
            vp_GlobalEvent.Register(EventName.DOWNLOAD_FILE_OVER, () => over = true);
            SceneBuilder.BuildStartScene(newPlayer, isDebug);
            return () => over;
        }

        private static string[] ShippedFiles()
        {
            // Empty lines are dropped and each line is cut at '|' to keep only its first field, so
            // "a.lua|x" gives "a.lua".
            return File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "files.txt"))
                .Where(l => l.Length > 0).Select(l => l.Split('|')[0]).ToArray();
        }

        /// <summary>
        /// A web folder holding the shipped versions.txt with one key changed, and the extra files.
        /// </summary>
        private static string WebFolder(string key, string value, params (string Name, string Text)[] files)
        {
            // A new GUID-named folder under the temp path keeps each test's web content apart.
            string dir = Path.Combine(Path.GetTempPath(), "bow-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only a line starting with the key and '|' is replaced. For example, key
            // "serverstate" and value "0" turn "serverstate|…" into "serverstate|0". If no line
            // has the key, the file is copied unchanged.
            IEnumerable<string> versions = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "versions.txt"))
                .Select(l => l.StartsWith(key + "|") ? key + "|" + value : l);
            File.WriteAllLines(Path.Combine(dir, "versions.txt"), versions);
            foreach ((string name, string text) in files)
            {
                // A name may contain subfolders, so they are created before the file is written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, name)));
                File.WriteAllText(Path.Combine(dir, name), text);
            }
            // The trailing slash lets file names be appended to the file URI as to a web base URL.
            return new Uri(dir).AbsoluteUri + "/";
        }

        internal static void ClickAlertButton()
        {
            // This finds the alert's ConfirmBtn child and sends it OnClick, as a UI click would.
            GameObject button = ObjectPoolManager.Instance.GetChildByName(GUIManager.Instance.AlertView.uiView.UI, "ConfirmBtn");
            button.SendMessage("OnClick");
        }

        private static bool PickupShows()
        {
            return GUIManager.Instance.PickupUI != null && GUIManager.Instance.PickupUI.IsShow;
        }

        private static bool AlertShows(AlertType type)
        {
            // This is true only while the alert is shown and its model carries the given type.
            return GUIManager.Instance.AlertView != null && GUIManager.Instance.AlertView.IsShow
                && GUIManager.Instance.AlertView.uiModel.AlertType == type;
        }
        #endregion

        [Fact]
        public void StartMakesConfigManagerThenTheManagersAndLoadsTheTables()
        {
            TestWorld.Reset();
            Func<bool> over = Start(isDebug: true);

            Assert.True(TestWorld.RunUntil(over));
            // The ConfigManager singleton must be the same component that sits on GameStart.
            Assert.Same(ConfigManager.Instance, GameStart.Instance.GetComponent<ConfigManager>());
            Assert.NotNull(AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr"));
            Assert.NotNull(AppFacade.Instance.GetManager<ResourceManager>("ResourceManager"));
            Assert.NotNull(AppFacade.Instance.GetManager<ThreadManager>("ThreadManager"));
            Assert.NotNull(AppFacade.Instance.GetManager<GameManager>("GameManager"));
            Assert.Equal(45, Application.targetFrameRate);
            Assert.True(DataManager.Instance.GetConfigDataByName<int>("Game_FightTime") > 0);
            Assert.NotEqual("", DataManager.Instance.GetLanguageByKey("Bow03"));
            Assert.NotNull(DataManager.Instance.GetSoldierInfoById(1));
        }

        [Fact]
        public void FirstRunExtractsTheAppContentWithProgressAndALaterRunSkipsIt()
        {
            string data = TestWorld.Reset();
            Func<bool> over = Start();
            List<float> progress = new List<float>();
            // The loading view's slider is sampled on every step until the download signal, so
            // each progress value shown during extraction is recorded.
            Assert.True(TestWorld.RunUntil(() =>
            {
                GameObject view = GUIManager.Instance.LoadingView?.uiView?.UI;
                UISlider slider = view == null ? null : view.GetComponentInChildren<UISlider>(true);
                if (slider != null) progress.Add(slider.value);
                return over();
            }));

            string[] files = ShippedFiles();
            foreach (string file in files.Concat(new[] { "files.txt", "versions.txt" }))
            {
                Assert.True(File.Exists(LuaFramework.Util.DataPath + file), file);
            }
            // Every fraction i/n for i from 1 to n-1 must have been seen. With 4 files that is
            // 0.25, 0.5 and 0.75. Exact float equality holds only if the view uses the same
            // division.
            for (int i = 1; i < files.Length; i++)
            {
                Assert.Contains((float)i / files.Length, progress);
            }
            Assert.False(GUIManager.Instance.LoadingView.IsShow);

            // A later run finds the lists and leaves the extracted files as they are.
            File.AppendAllText(LuaFramework.Util.DataPath + files[0], "-- kept");
            TestWorld.Reset();
            // Reset gives a new data path, so the first run's path is put back for the second run
            // to find.
            Application.persistentDataPath = data;
            over = Start();
            Assert.True(TestWorld.RunUntil(over));
            Assert.EndsWith("-- kept", File.ReadAllText(LuaFramework.Util.DataPath + files[0]));
        }

        [Fact]
        public void ServerInMaintenanceShowsTheAlertWhoseButtonExits()
        {
            TestWorld.Reset();
            Func<bool> over = Start(webUrl: WebFolder("serverstate", "0"));

            Assert.True(TestWorld.RunUntilReal(() => AlertShows(AlertType.ServerMaintenance)));
            Assert.Equal(DataManager.Instance.GetLanguageByKey("Set24"), GUIManager.Instance.AlertView.uiModel.Title);
            // One more second is run to show that start-up stays stopped behind the alert.
            TestWorld.RunUntil(() => false, 1f);
            Assert.False(over());
            ClickAlertButton();
            Assert.True(Application.IsQuitRequested);
        }

        [Fact]
        public void NewAppVersionShowsTheNewClientAlertAndDropsTheData()
        {
            TestWorld.Reset();
            Func<bool> over = Start(webUrl: WebFolder("appVersion", "99.0.0"));

            Assert.True(TestWorld.RunUntilReal(() => AlertShows(AlertType.GoToShopUpdateAPP)));
            // A newer app version deletes the whole data path before the alert is shown.
            Assert.False(Directory.Exists(LuaFramework.Util.DataPath));
            Assert.False(over());
            // The log is captured before the click so the shop call and the absence of errors can
            // be checked afterwards.
            StringWriter log = TestWorld.CaptureLog();
            ClickAlertButton();
            Assert.Contains("AndroidJavaObject.Call launchAppDetail", log.ToString());
            Assert.DoesNotContain("[Error]", log.ToString());
        }

        [Fact]
        public void AMissingUpdateListStopsStartUpWithTheFailureOnTheLoadingView()
        {
            TestWorld.Reset();
            // The folder holds only versions.txt, so no update list matches the changed
            // hotUpdateVersion.
            Func<bool> over = Start(webUrl: WebFolder("hotUpdateVersion", "2"));

            Assert.True(TestWorld.RunUntilReal(() => GUIManager.Instance.LoadingView?.uiModel.LoadState == LoadState.Check_Res));
            Assert.True(GUIManager.Instance.LoadingView.IsShow);
            TestWorld.RunUntil(() => false, 1f);
            Assert.False(over());
        }

        [Fact]
        public void RefusedMainServerShowsTheRetryAlertWhoseButtonConnectsAgain()
        {
            TestWorld.Reset();
            int port = TestWorld.FreePort();
            Start(mainPort: port);
            // Nothing listens on the port yet, so the first connect fails, the alert appears and
            // pickup stays hidden.
            Assert.True(TestWorld.RunUntilReal(() => AlertShows(AlertType.ConnectServerFail)));
            Assert.False(PickupShows());

            // The listener opens only after the failure, so the retry started by the button finds
            // it.
            TcpListener server = new TcpListener(IPAddress.Loopback, port);
            server.Start();
            try
            {
                ClickAlertButton();
                Assert.True(TestWorld.RunUntilReal(PickupShows));
                Assert.False(GUIManager.Instance.AlertView.IsShow);
            }
            finally
            {
                // The listener is stopped in finally so the port is freed even when an assert
                // fails.
                server.Stop();
            }
        }
    }
}
