/*
 * Drives the game's dialogs, battle HUD and cameras inside a simulated host and checks texts,
 * positions, sizes and sprite states. NewWorld resets the world to a 1280x720 screen and starts a
 * fresh capture of the log into the shared static Log. Every test reaches NewWorld first, either
 * directly or through StartLocalBattle or MainScene, so Log only covers the current test. Each
 * test ends with NoErrors, which fails it if anything logged an error. Find, Click, Hud and
 * AddButtons reach objects by scene path, most of them under UI_Root/BattleView(Clone).
 */
using System;
using System.Net;
using System.Net.Sockets;
using Bow.Data;
using Bow.UI;
using Host;
using LuaFramework;
using UnityEngine;
using Xunit;
using UEvent = UnityEngine.Event;

namespace Bow.Tests
{
    /// <summary>
    /// Dialogs, HUD controls and cameras, each started from its own component or
    /// public call in a scene the host builds.
    /// </summary>
    public class ScreenTests
    {
        #region World
        /// <summary>
        /// A clean world on a 1280x720 screen with the host's scene loader.
        /// </summary>
        internal static void NewWorld()
        {
            TestWorld.Reset();
            // The log is captured after the reset, so Log starts empty for this test.
            Log = TestWorld.CaptureLog();
            // The camera tests derive their expected numbers from this 1280x720 shape: a 16:9
            // aspect, a half width of 6.4 and 12.8 world units across.
            Screen.width = 1280;
            Screen.height = 720;
            // Any scene loaded by name is built by SceneBuilder.BuildLevel, which is the same
            // builder MainScene calls directly.
            EngineHost.SceneLoader = SceneBuilder.BuildLevel;
        }

        /// <summary>
        /// Starts the game as a new player until the local battle's HUD is up; a returning player
        /// (newPlayer false) is switched to once the HUD shows, before the camera script arrives.
        /// </summary>
        internal static void StartLocalBattle(bool newPlayer = true)
        {
            NewWorld();
            SceneBuilder.BuildStartScene(true, false);
            // RunUntil's result is asserted so that a start that never shows the HUD within 30 s
            // fails here, not later on a missing object.
            Assert.True(TestWorld.RunUntil(() => GUIManager.Instance.BattleUI != null && GUIManager.Instance.BattleUI.IsShow, 30f));
            GameStart.Instance.NewPlayer = newPlayer;
        }

        /// <summary>
        /// The log since NewWorld.
        /// </summary>
        internal static System.IO.StringWriter Log;

        /// <summary>
        /// Fails when the log since NewWorld holds an error (a logged exception).
        /// </summary>
        internal static void NoErrors()
        {
            string log = Log.ToString();
            // The whole log is passed as the failure message, so the logged error shows in the
            // test output.
            Assert.False(log.Contains("[Error]"), log);
        }

        internal static GameObject Find(string path)
        {
            GameObject go = GameObject.Find(path);
            // Asserting here makes a wrong path fail at the lookup rather than as a
            // NullReferenceException further on.
            Assert.NotNull(go);
            return go;
        }

        private static void Click(string path)
        {
            // SendMessage calls the object's OnClick handler directly, without going through the
            // input pipeline.
            Find(path).SendMessage("OnClick");
        }

        /// <summary>
        /// Fills a HUD scroll view's grid with plain buttons up to count, on the 140 step.
        /// </summary>
        private static GameObject AddButtons(string view, int count)
        {
            GameObject go = Find("UI_Root/BattleView(Clone)/" + view);
            Transform grid = go.transform.Find("Grid");
            // Counting starts from the existing children, so only missing buttons are added. For
            // example, a grid with 3 children and count 8 gets Extra3 to Extra7 at x 420 to 980.
            // If the grid already has count children or more, nothing is added.
            for (int i = grid.childCount; i < count; i++)
            {
                GameObject button = new GameObject("Extra" + i);
                button.transform.SetParent(grid, false);
                // The 140 spacing matches the step that the flip and snap tests expect the views
                // to move by.
                button.transform.localPosition = new Vector3(i * 140f, 0f, 0f);
                button.AddComponent<UIWidget>().width = 120;
            }
            return go;
        }

        /// <summary>
        /// The read delegate picks which transform value to return, such as a localPosition
        /// component or a localScale component.
        /// </summary>
        private static float Hud(string path, Func<Transform, float> read)
        {
            return read(Find("UI_Root/BattleView(Clone)/" + path).transform);
        }
        #endregion

        #region Dialogs
        [Fact]
        public void Dialogs_AlertInfoTipsAndLoadingView()
        {
            StartLocalBattle();
            AlertController alert = GUIManager.Instance.AlertView;
            alert.SetData("MAINTENANCE", "Back soon", "OK", AlertType.ServerMaintenance);
            alert.Show();
            Assert.Equal("Back soon", Find("UI_Root/AlertView(Clone)/DescTxt").GetComponent<UILabel>().text);
            Assert.Equal("OK", Find("UI_Root/AlertView(Clone)/ConfirmBtn/BtnLabel").GetComponent<UILabel>().text);

            InfoTipsController tips = GUIManager.Instance.InfoTipsUI;
            tips.UpdateData((int)PublicData.Player.SoldierType.Dragon);
            tips.Show();
            // Turret11 of the language table.
            Assert.Equal("Dragons fly over the walls and attack the castle.", Find("UI_Root/InfoTipsView(Clone)/Info1").GetComponent<UILabel>().text);
            Click("UI_Root/InfoTipsView(Clone)/Close");
            // Close only deactivates the view's UI object. The object still exists, so activeSelf
            // can be read.
            Assert.False(tips.uiView.UI.activeSelf);

            LoadingController loading = GUIManager.Instance.LoadingView;
            loading.Show();
            loading.UpdateProgress(3, 4);
            // 3 of 4 gives 0.75, compared to 3 decimal places.
            Assert.Equal(0.75f, ObjectPoolManager.Instance.GetChildByName(loading.uiView.UI, "Slider").GetComponent<UISlider>().value, 3);
            loading.SetUpdateInfo("Checking For Updates", LoadState.Update);
            // In the Update state the label shows "Update..." in place of the text passed in.
            Assert.Equal("Update...", ObjectPoolManager.Instance.GetChildByName(loading.uiView.UI, "LoadLabel").GetComponent<UILabel>().text);
            // The reference is kept because full progress in the Update state destroys the view.
            // Unity's overloaded == then reports the destroyed object as null.
            GameObject view = loading.uiView.UI;
            loading.UpdateProgress(4, 4);
            Assert.False(loading.IsLoaded);
            Assert.True(view == null);
            NoErrors();
        }

        [Fact]
        public void ReconnectAlert_ComesBackAfterAFailedTryAndTriesAgain()
        {
            StartLocalBattle();
            // Nothing listens on this free port yet, so the first reconnect try fails.
            int port = TestWorld.FreePort();
            ConfigManager.Instance.FightIp = "127.0.0.1";
            ConfigManager.Instance.FightPort = port;
            GUIManager.Instance.AlertView.SetData("T", "D", "B", AlertType.ReconnectFight);
            GUIManager.Instance.AlertView.Show();
            Click("UI_Root/AlertView(Clone)/ConfirmBtn");
            // RunUntilReal waits in real time, because the socket failure arrives asynchronously
            // and is only seen through the " failed" log line.
            Assert.True(TestWorld.RunUntilReal(() => Log.ToString().Contains(" failed"), 3f));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            // The listener opens on the same port only after the failure, so the second click
            // connects. That click needs the alert to have come back, or Find fails on ConfirmBtn.
            listener.Start();
            try
            {
                Click("UI_Root/AlertView(Clone)/ConfirmBtn");
                // Pending turns true once the game's connection is queued on the listener.
                Assert.True(TestWorld.RunUntil(() => listener.Pending(), 3f));
                Assert.True(TestWorld.RunUntilReal(() => GameObject.Find("UI_Root/AlertView(Clone)") == null, 3f));
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion throws.
                listener.Stop();
            }
            NoErrors();
        }

        [Fact]
        public void LoadingView_FullProgressOfTheResourceCheckKeepsTheView()
        {
            StartLocalBattle();
            LoadingController loading = GUIManager.Instance.LoadingView;
            loading.Show();
            loading.SetUpdateInfo("Checking", LoadState.Check_Res);
            GameObject view = loading.uiView.UI;
            // In contrast to the Update state, full progress during Check_Res leaves the view
            // alive, the slider at 0 and the passed label text unchanged.
            loading.UpdateProgress(2, 2);
            Assert.False(view == null);
            Assert.Equal(0f, ObjectPoolManager.Instance.GetChildByName(view, "Slider").GetComponent<UISlider>().value);
            Assert.Equal("Checking", ObjectPoolManager.Instance.GetChildByName(view, "LoadLabel").GetComponent<UILabel>().text);
            NoErrors();
        }
        #endregion

        #region HUD controls
        [Fact]
        public void Hud_TabsFlipScrollPulsesAndAnger()
        {
            // A returning player, so the camera script and the returning-player HUD state are in
            // play.
            StartLocalBattle(false);
            // Eight buttons make the dragon view long enough to scroll one step.
            AddButtons("TabView/DragonKnightView", 8);
            // The troop tab's y is recorded first, because selecting the dragon tab moves the
            // dragon button into that same slot.
            float troopSlot = Hud("TabBtn/TroopBtn", t => t.localPosition.y);
            Click("UI_Root/BattleView(Clone)/TabBtn/DragonBtn");
            // The condition is never true, so RunUntil simply advances 0.5 s.
            TestWorld.RunUntil(() => false, 0.5f);
            Assert.Equal(troopSlot, Hud("TabBtn/DragonBtn", t => t.localPosition.y), 2);

            // The flip moves the current (dragon) view one 140 step.
            float x0 = Hud("TabView/DragonKnightView", t => t.localPosition.x);
            Click("UI_Root/BattleView(Clone)/FlipBtn");
            GameObject dragonView = Find("UI_Root/BattleView(Clone)/TabView/DragonKnightView");
            // The flip sets the SpringPanel target one 140 step from the current x. The move
            // itself happens over the following frames.
            Assert.Equal(x0 + 140f, dragonView.GetComponent<SpringPanel>().target.x, 2);
            // Once there, the view is pulled back inside its bounds.
            TestWorld.RunUntil(() => false, 2f);
            // RestrictWithinBounds returns whether it had to move the view, so false means the
            // view already sits inside its bounds.
            Assert.False(dragonView.GetComponent<UIScrollView>().RestrictWithinBounds(true));

            // A too-short troop view springs back after a drag.
            GameObject troopView = Find("UI_Root/BattleView(Clone)/TabView/TroopView");
            Vector3 start = troopView.transform.localPosition;
            // RequireReceiver makes a missing handler an error, which NoErrors then catches,
            // instead of a silent no-op.
            troopView.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            troopView.SendMessage("OnDrag", new Vector2(60f, 0f), SendMessageOptions.RequireReceiver);
            troopView.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
            Assert.True(TestWorld.RunUntil(() => (troopView.transform.localPosition - start).magnitude < 0.01f, 2f));

            GUIManager.Instance.BattleUI.PlayGoldIconNumAnimation(Bow.Animations.GoodsType.Gold);
            TestWorld.RunUntil(() => false, 0.2f);
            // 0.2 s in, the gold icon is at the top of its pulse, at scale 1.2. By 0.6 s it is
            // back to 1.
            Assert.Equal(1.2f, Hud("GoldIcon", t => t.localScale.x), 2);
            TestWorld.RunUntil(() => false, 0.4f);
            Assert.Equal(1f, Hud("GoldIcon", t => t.localScale.x), 2);

            GUIManager.Instance.BattleUI.UpdateAnger(100, 1);
            GUIManager.Instance.BattleUI.ShowAngerEffect();
            TestWorld.RunUntil(() => false, 0.5f);
            // After UpdateAnger(100, 1) the anger sprite is full, and ShowAngerEffect has spawned
            // AngerOver under the skill icon.
            Assert.Equal(1f, Find("UI_Root/BattleView(Clone)/Anger").GetComponent<UISprite>().fillAmount, 2);
            Assert.NotNull(GameObject.Find("UI_Root/BattleView(Clone)/Skill/SkillIcon/AngerOver(Clone)"));
            NoErrors();
        }

        [Theory]
        [InlineData(-230f, -280f)]
        [InlineData(-210f, -140f)]
        public void TroopViewDrag_SnapsToTheNearest140(float offset, float snapped)
        {
            StartLocalBattle();
            GameObject troopView = AddButtons("TabView/TroopView", 10);
            Vector3 at = troopView.transform.localPosition;
            // Dragging by offset minus the current x puts the view at offset wherever it started.
            // Only a release follows the drag, with no press before it.
            troopView.SendMessage("OnDrag", new Vector2(offset - at.x, 0f), SendMessageOptions.RequireReceiver);
            troopView.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
            TestWorld.RunUntil(() => false, 0.1f);
            Assert.Equal(snapped, troopView.GetComponent<SpringPanel>().target.x, 2);
            NoErrors();
        }
        #endregion

        #region Cameras
        [Fact]
        public void BattleCamera_SweepsThenStartsEffectAndDrags()
        {
            StartLocalBattle(false);
            Transform cam = Bow.Util.AppConfig.GameCamera;
            // The camera script arrives some time after the HUD shows, so the test waits for it
            // before reading sizes.
            Assert.True(TestWorld.RunUntil(() => cam.GetComponent<BattleCameraMove>() != null, 5f));
            // 1280x720: size 4 / (1.778 / 1.6) = 3.6, half width 6.4, border (14.8 - 6.4) / 2 = 4.2.
            Assert.Equal(3.6f, cam.GetComponent<Camera>().orthographicSize, 2);
            Assert.Equal(3.6f, Bow.Util.AppConfig.EffectCamera.GetComponent<Camera>().orthographicSize, 2);
            // The opening sweep reaches the +4.2 border first and then the -4.2 border, before
            // StartGame appears.
            Assert.True(TestWorld.RunUntil(() => Math.Abs(cam.position.x - 4.2f) < 0.01f, 1.5f));
            Assert.True(TestWorld.RunUntil(() => Math.Abs(cam.position.x + 4.2f) < 0.01f, 2.5f));
            Assert.True(TestWorld.RunUntil(() => GameObject.Find("UI_Root/BattleView(Clone)/StartGame") != null, 1f));
            // This gives the start effect time to play before the drag begins.
            TestWorld.RunUntil(() => false, 1.5f);

            // Drag 300 px left on the scene: the camera goes 300 / 1280 * 12.8 = 3 units right.
            Input.mousePosition = new Vector3(640f, 360f, 0f);
            EngineHost.QueueEvent(new UEvent(EventType.MouseDown, new Vector2(640f, 360f)));
            EngineHost.QueueEvent(new UEvent(EventType.MouseDrag, new Vector2(340f, 360f)));
            TestWorld.RunUntil(() => false, 2f);
            // The camera starts from the -4.2 border and moves 3 units right, so -4.2 + 3 = -1.2.
            Assert.Equal(-1.2f, cam.position.x, 1);
            Assert.Equal(cam.position.x, Bow.Util.AppConfig.EffectCamera.position.x, 3);
            // Further drags stop at the border.
            EngineHost.QueueEvent(new UEvent(EventType.MouseDrag, new Vector2(-2000f, 360f)));
            TestWorld.RunUntil(() => false, 2f);
            Assert.Equal(4.2f, cam.position.x, 1);
            // Dragging only moves x, and z stays at -5.
            Assert.Equal(-5f, cam.position.z, 3);
            cam.GetComponent<BattleCameraMove>().MoveCameraToBorder(-1, 1);
            // MoveCameraToBorder(-1, 1) glides the camera back to the -4.2 border within 1.5 s.
            Assert.True(TestWorld.RunUntil(() => Math.Abs(cam.position.x + 4.2f) < 0.01f, 1.5f));
            NoErrors();
        }

        [Theory]
        [InlineData(1024, 768, 4f)]
        [InlineData(1200, 1000, 5.33f)]
        public void BattleCameraSize_FollowsTheScreenShape(int width, int height, float size)
        {
            NewWorld();
            Screen.width = width;
            Screen.height = height;
            // The effect camera exists before the first step, so its size is set together with the
            // game camera's.
            new GameObject("EffectCamera").AddComponent<Camera>();
            GameObject gameCamera = new GameObject("GameCamera");
            gameCamera.AddComponent<Camera>();
            gameCamera.AddComponent<SetBattleCameraSize>();
            EngineHost.Step(0.02f);
            // The screen is restored after the step that sized the cameras, and the asserts still
            // expect the size for width x height.
            Screen.width = 1280;
            Screen.height = 720;
            Assert.Equal(size, gameCamera.GetComponent<Camera>().orthographicSize, 2);
            Assert.Equal(size, Find("EffectCamera").GetComponent<Camera>().orthographicSize, 2);
            NoErrors();
        }

        /// <summary>
        /// The main scene's camera with ConfigManager running; returns the camera.
        /// </summary>
        private static Camera MainScene()
        {
            NewWorld();
            new GameObject("Config").AddComponent<ConfigManager>();
            SceneBuilder.BuildLevel("MainScene");
            // One step lets the scene's scripts start before the camera is returned.
            EngineHost.Step(0.02f);
            return Find("MainCamera").GetComponent<Camera>();
        }

        [Fact]
        public void MainCamera_DragPansAndGlides()
        {
            Camera cam = MainScene();
            Assert.Equal(4f, cam.orthographicSize, 3);
            // A moved touch and mouse events are both supplied for the same drag.
            Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(640f, 360f), phase = TouchPhase.Moved } };
            Input.mousePosition = new Vector3(640f, 360f, 0f);
            EngineHost.QueueEvent(new UEvent(EventType.MouseDown, new Vector2(640f, 360f)));
            EngineHost.Step(0.05f);
            EngineHost.QueueEvent(new UEvent(EventType.MouseDrag, new Vector2(540f, 360f)));
            EngineHost.Step(0.05f);
            EngineHost.Step(0.05f);
            // 100 px of 1280 at size 4 on 16:9 is 1.111 units.
            Assert.Equal(1.111f, cam.transform.position.x, 2);
            Input.touches = new Touch[0];
            EngineHost.QueueEvent(new UEvent(EventType.MouseUp, new Vector2(540f, 360f)));
            TestWorld.RunUntil(() => false, 3f);
            float glided = cam.transform.position.x;
            // The glide goes past 2 but stays inside the right edge: 11.88 - (4 - 3 / 1.111) *
            // 1.7778 = 11.88 - 2.311, which is about 9.57, plus a 0.01 tolerance.
            Assert.True(glided > 2f && glided <= 11.88f - (4f - 3f / (1.7778f / 1.6f)) * 1.7778f + 0.01f, "glide " + glided);
            TestWorld.RunUntil(() => false, 1f);
            // A further second changes nothing, so the glide has stopped.
            Assert.Equal(glided, cam.transform.position.x, 3);
            NoErrors();
        }

        [Theory]
        [InlineData(true, 1.8f, 3f)]
        [InlineData(false, 9.342f, 8.38f)]
        public void MainCamera_PinchZoomStopsAtItsLimitsAndSpringsBack(bool spread, float limit, float rest)
        {
            Camera cam = MainScene();
            // Spreading starts at a gap of 200 and grows 40 per step, to 3000 after 70 steps.
            // Pinching starts at 500 and shrinks 6 per step, to 80.
            float gap = spread ? 200f : 500f;
            for (int i = 0; i < 70; i++)
            {
                gap += spread ? 40f : -6f;
                Input.touches = new[]
                {
                    new Touch { fingerId = 0, position = new Vector2(640f - gap, 360f), phase = TouchPhase.Moved },
                    new Touch { fingerId = 1, position = new Vector2(640f + gap, 360f), phase = TouchPhase.Moved },
                };
                EngineHost.Step(0.02f);
            }
            // While the fingers are held, the size stops at 1.8 when zooming in and at 9.342 when
            // zooming out. The child cameras follow it.
            Assert.Equal(limit, cam.orthographicSize, 2);
            Assert.Equal(limit, Find("MainCamera/EffectCamera").GetComponent<Camera>().orthographicSize, 2);
            Input.touches = new Touch[0];
            TestWorld.RunUntil(() => false, 2f);
            // Once the touches end, the size springs back to 3 from a spread and to 8.38 from a
            // pinch.
            Assert.Equal(rest, cam.orthographicSize, 2);
            Assert.Equal(rest, Find("MainCamera/HighLightCamera").GetComponent<Camera>().orthographicSize, 2);
            NoErrors();
        }
        #endregion
    }
}
