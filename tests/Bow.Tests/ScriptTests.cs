/*
 * Exercises small scene scripts, pooled effects, action sequences, Lua calls, saved settings and
 * the global event bus. Each test runs in a fresh world from ScreenTests.NewWorld or
 * StartLocalBattle and ends with ScreenTests.NoErrors on the shared log. Private state that has no
 * public accessor, such as LuaManager's m_lua and BloodScript's m_blood and m_objList, is read
 * through reflection. Time moves only through TestWorld.RunUntil and EngineHost.Step, so the
 * asserted positions and sizes are taken at known simulated times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using Bow.Animations;
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using LuaFramework;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData.StoC;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// Small scene scripts, animation sequences, the Lua panel call, settings and the event bus.
    /// </summary>
    public class ScriptTests
    {
        #region Helpers
        /// <summary>
        /// The running game's Lua state (the local battle's LuaManager).
        /// </summary>
        private static LuaState Lua()
        {
            LuaManager manager = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            // If the field is renamed, GetField returns null and the GetValue call throws.
            FieldInfo field = typeof(LuaManager).GetField("m_lua", BindingFlags.Instance | BindingFlags.NonPublic);
            return (LuaState)field.GetValue(manager);
        }

        /// <summary>
        /// A soldier-like object with its "BloodText" anchor at (x, 0).
        /// </summary>
        private static GameObject Soldier(float x)
        {
            GameObject go = new GameObject("Soldier");
            go.transform.position = new Vector3(x, 0f, 0f);
            // SetParent with false keeps the anchor's local position at zero, so it sits exactly
            // on the soldier's position.
            new GameObject("BloodText").transform.SetParent(go.transform, false);
            return go;
        }
        private static GameObject Bar(BloodScript blood)
        {
            return ((UIProgressBar)typeof(BloodScript).GetField("m_blood", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(blood)).gameObject;
        }
        #endregion

        #region Small scene scripts
        [Fact]
        public void SmallScripts_FarmerDebugAndEffectCleanup()
        {
            ScreenTests.StartLocalBattle();
            GameObject farmer = new GameObject("Farmer");
            farmer.AddComponent<FarmerScript>();
            GameObject menu = new GameObject("KDFDebug");
            GameObject debug = new GameObject("Debug");
            // With the object inactive, Unity delays DebugScript's Awake until activation, so
            // KDFDebug is already assigned when it runs.
            debug.SetActive(false);
            debug.AddComponent<DebugScript>().KDFDebug = menu;
            debug.SetActive(true);
            GameObject fire = ObjectPoolManager.Instance.LoadObjectByName("Effect/Fire", Bow.Util.AppConfig.EffectRoot, true);
            GameObject ball = ObjectPoolManager.Instance.LoadObjectByName("Effect/FireBall", Bow.Util.AppConfig.EffectRoot, true);

            float min = 0f, max = 0f;
            // The third argument sets a 0.02 s step: 24 s gives 1200 frames, while min and max
            // record how far the farmer walks each way.
            TestWorld.RunUntil(() => { min = Math.Min(min, farmer.transform.position.x); max = Math.Max(max, farmer.transform.position.x); return false; }, 24f, 0.02f);
            // 1200 frames: the left edge at 300, the right edge at 900, then 300 back to 0.
            Assert.InRange(min, -3.02f, -2.99f);
            Assert.InRange(max, 2.99f, 3.02f);
            Assert.InRange(farmer.transform.position.x, -0.05f, 0.05f);
            // Both effects were loaded active and have been deactivated by the end of the run.
            Assert.False(fire.activeSelf);
            Assert.False(ball.activeSelf);

            Input.acceleration = new Vector3(0f, 1.5f, 0f);
            EngineHost.Step(0.02f);
            // The menu object was active when created, so false here shows DebugScript has hidden
            // it by this step. It stays hidden after the acceleration returns to zero.
            Assert.False(menu.activeSelf);
            Input.acceleration = Vector3.zero;
            EngineHost.Step(0.02f);
            Assert.False(menu.activeSelf);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void Cloud_CoversThenOpensAndHides()
        {
            // The cloud made at start-up went with the start scene; playing loads it again.
            ScreenTests.StartLocalBattle();
            ScenesManager.Instance.PlayCloud(CloudTag.Closure);
            GameObject cloud = ScreenTests.Find("SwitchCloud(Clone)");
            Assert.Equal("Closure", cloud.GetComponent<Animator>().CurrentState);
            ScenesManager.Instance.PlayCloud(CloudTag.Open);
            // Half a second into Open the cloud still shows. It hides within the next second,
            // ending on the Open state.
            TestWorld.RunUntil(() => false, 0.5f);
            Assert.True(cloud.activeSelf);
            Assert.True(TestWorld.RunUntil(() => !cloud.activeSelf, 1f));
            Assert.Equal("Open", cloud.GetComponent<Animator>().CurrentState);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void GuardLock_AsksLuaForTheAlert()
        {
            ScreenTests.StartLocalBattle();
            // This replaces the Lua global ShowBattleAlertInfo so that the key it receives is kept
            // in the global lockAlert.
            Lua().Script.DoString("function ShowBattleAlertInfo(key) lockAlert = key end");
            // The local battle opens all three guard slots; a battle with fewer shows a lock.
            GameObject slot = ScreenTests.Find("Battle/CastleSelf").transform.Find("GuardLock/GuardLock3").gameObject;
            slot.SetActive(true);
            slot.SendMessage("OnMouseDown");
            // Pressing the lock passes the key "Error40" to the Lua function.
            Assert.Equal("Error40", Lua()["lockAlert"]);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void AngerAndGoodsCollection_ReachTheHud()
        {
            ScreenTests.StartLocalBattle(false);
            GameObject goods = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.ShowGoods, Bow.Util.AppConfig.UIRoot, true);
            // CollectGoods sets the gold sprite and hides the flying object at once. Within 0.1 s
            // it has started the gold icon's pulse, which peaks at 1.2.
            goods.AddComponent<CollectGoodsScript>().CollectGoods(GoodsType.Gold);
            Assert.Equal("Battle_Gold", goods.GetComponent<UISprite>().spriteName);
            Assert.False(goods.activeSelf);
            TestWorld.RunUntil(() => false, 0.1f);
            Assert.True(ScreenTests.Find("UI_Root/BattleView(Clone)/GoldIcon").transform.localScale.x > 1.05f);

            GameObject anger = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.ShowGoods, Bow.Util.AppConfig.UIRoot, true);
            anger.AddComponent<AngerEffectScript>().CollectAnger();
            // CollectAnger spawns AngerCollect under UI_Root. It reaches x -530 in 0.55 s, hides,
            // and leaves an AngerAddLight on the skill icon.
            GameObject flying = ScreenTests.Find("UI_Root/AngerCollect(Clone)");
            TestWorld.RunUntil(() => false, 0.55f);
            Assert.Equal(-530f, flying.transform.localPosition.x, 1);
            Assert.False(flying.activeSelf);
            Assert.NotNull(GameObject.Find("UI_Root/BattleView(Clone)/Skill/SkillIcon/AngerAddLight(Clone)"));
            ScreenTests.NoErrors();
        }

        [Theory]
        [InlineData(81, "Battle_soldierGreenBlood")]
        [InlineData(80, "Battle_soldierYellowBlood")]
        [InlineData(40, "Battle_soldierRedBlood")]
        [InlineData(-5, "Battle_soldierRedBlood")]
        public void BloodBar_ColourBandsNumbersAndHide(int hp, string sprite)
        {
            ScreenTests.StartLocalBattle();
            BloodScript blood = Soldier(0f).AddComponent<BloodScript>();
            blood.InitBloodInfo(1, (int)SoldierType.Common, KindType.Infantry);
            GameObject bar = Bar(blood);
            blood.UpdateBlood(hp, 100);
            Assert.Equal(sprite, bar.transform.Find("BloodIcon").GetComponent<UISprite>().spriteName);
            blood.CreateUILabel(25, 0);
            // The damage number is taken from the private m_objList, first entry.
            GameObject number = ((List<GameObject>)typeof(BloodScript).GetField("m_objList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(blood))[0];
            Assert.Equal("-25", number.transform.Find("RedBlood").GetComponent<UILabel>().text);
            TestWorld.RunUntil(() => false, 0.3f);
            // The bar eases to hp/100, clamped at zero, so -5 ends at 0.
            Assert.Equal(Math.Max(hp, 0) / 100f, bar.GetComponent<UIProgressBar>().value, 2);
            // The damage number hides first, within 0.5 s. The bar stays a little longer and hides
            // within 2 s.
            Assert.True(TestWorld.RunUntil(() => !number.activeSelf, 0.5f));
            Assert.True(bar.activeSelf);
            Assert.True(TestWorld.RunUntil(() => !bar.activeSelf, 2f));
            ScreenTests.NoErrors();
        }

        [Theory]
        [InlineData(SoldierType.Common, true)]
        [InlineData(SoldierType.Guard, false)]
        public void BloodBar_APressShowsItExceptOnAGuard(SoldierType type, bool shows)
        {
            ScreenTests.StartLocalBattle();
            BloodScript blood = Soldier(0f).AddComponent<BloodScript>();
            blood.InitBloodInfo(1, (int)type, KindType.Infantry);
            blood.gameObject.SendMessage("OnMouseDown");
            // A press shows the bar on a common soldier, but a guard's bar stays hidden.
            Assert.Equal(shows, Bar(blood).activeSelf);
        }

        [Fact]
        public void BuffIcons_ShowInARowAboveTheBar()
        {
            ScreenTests.NewWorld();
            GameObject soldier = Soldier(2f);
            Bow.Soldier.BuffEffectIconGrid grid = soldier.AddComponent<Bow.Soldier.BuffEffectIconGrid>();
            grid.UpdateBuffIcon(SoldierEffectSkillType.Blood, true);
            grid.UpdateBuffIcon(SoldierEffectSkillType.Attack, true);
            grid.UpdateBuffIcon(SoldierEffectSkillType.Power, true);
            Transform row = soldier.transform.Find("BuffGrid(Clone)");
            // The row is placed at world y 0.3 above the soldier at x 2.
            Assert.Equal(0.3f, row.position.y, 3);
            float[] xs = { row.Find("Blood").localPosition.x, row.Find("Attack").localPosition.x, row.Find("Power").localPosition.x };
            // Icons are spaced 1 apart and centred, so three sit at -1, 0 and 1.
            Assert.Equal(new[] { -1f, 0f, 1f }, xs);
            grid.UpdateBuffIcon(SoldierEffectSkillType.Attack, false);
            Assert.False(row.Find("Attack").gameObject.activeSelf);
            // Hiding the middle icon re-centres the remaining two at -0.5 and 0.5.
            Assert.Equal(-0.5f, row.Find("Blood").localPosition.x, 3);
            Assert.Equal(0.5f, row.Find("Power").localPosition.x, 3);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void ProgressBar_FillsThenCallsBackOnce()
        {
            ScreenTests.NewWorld();
            GameObject go = new GameObject("ProgressBar");
            UIProgressBar bar = go.AddComponent<UIProgressBar>();
            ProgressBarScript script = go.AddComponent<ProgressBarScript>();
            script.m_progressBar = bar;
            int calls = 0;
            script.StartProgress(4, 10, g => calls++);
            // This second call comes while the first fill is running. The bar ends at 1 call and
            // reads 0.7, not 1, so the first call stays in charge and the second's callback never
            // runs.
            script.StartProgress(1, 1, g => calls += 10);
            TestWorld.RunUntil(() => false, 1f);
            Assert.Equal(0.7f, bar.value, 1);
            Assert.True(TestWorld.RunUntil(() => calls > 0, 4f));
            TestWorld.RunUntil(() => false, 1f);
            Assert.Equal(1, calls);
            ScreenTests.NoErrors();
        }
        #endregion

        #region Animation sequences
        [Fact]
        public void ActionSequence_RunsEachStepOnOneClock()
        {
            ScreenTests.NewWorld();
            GameObject arrow = new GameObject("Arrow");
            GameObject stone = new GameObject("Stone");
            GameObject ball = new GameObject("Ball");
            List<string> done = new List<string>();
            ActionHelper helper = new ActionHelper();
            GameObject rock = new GameObject("Rock");
            Hashtable flight = new Hashtable { { "startPoint", Vector3.zero }, { "endPoint", new Vector3(4f, 0f, 0f) }, { "duration", 1f } };
            // The spin table copies flight's start, end and duration and adds spinning and
            // resetRotation.
            Hashtable spin = new Hashtable(flight) { { "spinning", true }, { "resetRotation", true } };
            helper.Add(new AvatarAction(AvatarActionType.RunArrowMoveBy, flight, 1f, 0f, arrow, () => done.Add("arrow")));
            helper.Add(new AvatarAction(AvatarActionType.GravityMoveBy, flight, 1f, 0.5f, stone, () => done.Add("stone")));
            helper.Add(new AvatarAction(AvatarActionType.GravityMoveBy, spin, 1f, 0f, rock, () => done.Add("rock")));
            helper.Add(new AvatarAction(AvatarActionType.CurveMoveBy, flight, 1f, 0f, ball, () => done.Add("ball")));
            // The callback has no duration and a 0.3 s delay, so it is the only step done at 0.5
            // s.
            helper.Add(new AvatarAction(AvatarActionType.Callback, new Hashtable(), 0f, 0.3f, null, () => done.Add("call")));
            helper.Run();
            TestWorld.RunUntil(() => false, 0.5f);
            Assert.Equal(new[] { "call" }, done);
            // Half way the arrow is over the middle, 4.25 up (g = -34).
            Assert.InRange(arrow.transform.localPosition.x, 1.6f, 2.4f);
            Assert.InRange(arrow.transform.localPosition.y, 3.5f, 4.3f);
            // The rock spins in flight and is set straight when it lands; the stone never turns.
            Assert.NotEqual(Quaternion.identity, rock.transform.localRotation);
            Assert.True(TestWorld.RunUntil(() => done.Count == 5, 2f));
            Assert.Equal("call", done[0]);
            // The stone starts 0.5 s late and lands at 1.5 s, so it finishes last. The others
            // finish at 1 s.
            Assert.Equal("stone", done[4]);
            Assert.Equal(new Vector3(4f, 0f, 0f), stone.transform.localPosition);
            Assert.Equal(Quaternion.identity, stone.transform.localRotation);
            Assert.Equal(Quaternion.identity, rock.transform.localRotation);
            Assert.Equal(new Vector3(4f, 0f, 0f), ball.transform.localPosition);
            ScreenTests.NoErrors();
        }

        [Theory]
        [InlineData(0.5f, 1)]
        [InlineData(2f, 3)]
        public void ActionHelper_StartsByDelayAndStopsOnStop(float stopAt, int started)
        {
            ScreenTests.NewWorld();
            int count = 0;
            bool stopped = false;
            ActionHelper helper = new ActionHelper();
            foreach (float delay in new[] { 0.2f, 0.6f, 1f })
            {
                helper.Add(new AvatarAction(AvatarActionType.Callback, new Hashtable(), 0f, delay, null, () => count++));
            }
            helper.SetStopAction(new AvatarAction(AvatarActionType.Callback, new Hashtable(), 0f, 0f, null, () => stopped = true));
            helper.Run();
            TestWorld.RunUntil(() => false, stopAt);
            helper.Stop();
            // The extra 1.5 s would cover the 0.6 and 1 s delays, so a count of 1 shows Stop
            // cancelled them. The stop action runs in both cases.
            TestWorld.RunUntil(() => false, 1.5f);
            Assert.Equal(started, count);
            Assert.True(stopped);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void PlayAnimation_ReturnsTheEffectAfterItsTimeAndCallsItsOwnCallback()
        {
            ScreenTests.NewWorld();
            // The effect is parented to the object named EffectRoot, which must exist beforehand.
            new GameObject("EffectRoot");
            int first = 0, second = 0;
            GameObject effect = AnimationManager.Instance.PlayAnimation(AnimationType.Particle, PrefabsName.GuardUp, 1f, () => first++);
            Assert.Equal("EffectRoot", effect.transform.parent.name);
            TestWorld.RunUntil(() => false, 0.5f);
            // The same prefab is played again while the first copy is still active, so this play
            // gets a separate instance.
            AnimationManager.Instance.PlayAnimation(AnimationType.Particle, PrefabsName.GuardUp, 1f, () => second++);
            TestWorld.RunUntil(() => false, 0.4f);
            Assert.True(effect.activeSelf);
            // The first effect is still active at 0.9 s and is gone by 1.1 s, after its 1 s time.
            Assert.True(TestWorld.RunUntil(() => !effect.activeSelf, 0.2f));
            Assert.Equal((1, 0), (first, second));
            // The finished effect is back in the pool, so the next load of GuardUp returns the
            // same object.
            Assert.Same(effect, ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.GuardUp, null));
            Assert.True(TestWorld.RunUntil(() => second > 0, 0.6f));
            TestWorld.RunUntil(() => false, 0.5f);
            // Each callback ran once and only for its own play.
            Assert.Equal((1, 1), (first, second));
            ScreenTests.NoErrors();
        }
        #endregion

        #region Panel call, settings, event bus
        [Fact]
        public void CreatePanel_LoadsUnderUiRootAndCallsLua()
        {
            ScreenTests.NewWorld();
            // CreatePanel places the panel under the object named UI_Root, which is made here.
            new GameObject("UI_Root");
            LuaState lua = new LuaState();
            lua.Script.DoString("panelData = { title = 'Shop' } function OnPanel(t, go) seenTitle = t.title; seenPanel = go end");
            PanelManager panels = new GameObject("Managers").AddComponent<PanelManager>();
            panels.CreatePanel(PrefabsName.AlertView, lua.GetTable("panelData"), lua.GetFunction("OnPanel"));
            // The panel and the Lua call are checked after a step.
            EngineHost.Step(0.02f);
            GameObject panel = ScreenTests.Find("UI_Root/AlertView(Clone)");
            Assert.NotNull(panel.GetComponent<LuaBehaviour>());
            // The Lua function received the panelData table and the created panel object.
            Assert.Equal("Shop", lua["seenTitle"]);
            Assert.Same(panel, lua["seenPanel"]);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void Settings_PersistAcrossRunsAndTrackingHitsLogUrl()
        {
            ScreenTests.NewWorld();
            string data = Application.persistentDataPath;
            ConfigManager config = new GameObject("Config").AddComponent<ConfigManager>();
            EngineHost.Step(0.02f);
            config.AccountInfo = new AccountInfo { Id = 7, AccountType = 2, Account = "alice", Password = "pw" };
            config.Music = 1;
            config.FightPort = 9301;

            int port = TestWorld.FreePort();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            string seen = null;
            try
            {
                System.Threading.Tasks.Task serve = http.GetContextAsync().ContinueWith(t =>
                {
                    // The query is URL-decoded so it can be compared as plain text.
                    seen = WebUtility.UrlDecode(t.Result.Request.Url.Query);
                    t.Result.Response.Close();
                });
                // LogUrl ends in "?", so the tracking data becomes the request's query string.
                AppConst.LogUrl = "http://127.0.0.1:" + port + "/log?";
                config.Uuid = "u-1";
                // One simulated second passes before the event is sent.
                TestWorld.RunUntil(() => false, 1f);
                config.SendTrackRickEvent("Battle");
                Assert.True(serve.Wait(5000));
                // The expected value is the Uuid, the event name and Time.time joined by "|".
                // Time.time still matches because the world is not stepped between sending and
                // this check.
                Assert.Equal("?u-1|Battle|" + Time.time, seen);
            }
            finally
            {
                http.Stop();
            }

            // The next run reads the same settings back.
            EngineHost.Reset();
            // The data path is set back after the reset, so the second ConfigManager reads the
            // settings the first one saved.
            Application.persistentDataPath = data;
            ConfigManager next = new GameObject("Config").AddComponent<ConfigManager>();
            EngineHost.Step(0.02f);
            Assert.Equal("alice", next.AccountName);
            Assert.Equal("pw", next.Password);
            Assert.Equal(2, next.AccountType);
            Assert.Equal(1, next.Music);
            Assert.Equal(9301, next.FightPort);
            next.DeleteAccountInfo();
            // DeleteAccountInfo leaves the account name as an empty string.
            Assert.Equal("", next.AccountName);
            ScreenTests.NoErrors();
        }

        [Fact]
        public void GlobalEvents_RegisterSendUnregister()
        {
            ScreenTests.NewWorld();
            List<string> got = new List<string>();
            vp_GlobalCallback a = () => got.Add("a");
            vp_GlobalCallback<int> b = n => got.Add("b" + n);
            vp_GlobalEvent.Register("Tick", a);
            // "a" is registered twice for the same event.
            vp_GlobalEvent.Register("Tick", a);
            vp_GlobalEvent<int>.Register("Count", b);
            vp_GlobalEvent.Send("Tick");
            vp_GlobalEvent<int>.Send("Count", 3);
            vp_GlobalEvent.Unregister("Tick", a);
            vp_GlobalEvent.Send("Tick");
            vp_GlobalEvent<int>.Unregister("Count", b);
            vp_GlobalEvent<int>.Send("Count", 4);
            // Both registrations of "a" fire on the first send. One Unregister removes a single
            // registration, so the second send gives one "a", and "Count" sends nothing after b is
            // unregistered.
            Assert.Equal(new[] { "a", "a", "b3", "a" }, got);
            ScreenTests.NoErrors();
        }

        #endregion
    }
}
