/*
 * Plays online battles through the real client against a FightServer on a loopback port. StartGame
 * and StartBattle bring the game to the pick-up or into a battle. Line types protocol lines on the
 * server, and Logged reads the server's log to check what crossed the wire. Assertions then check
 * soldiers, gold, buffs and UI state through ScenesData and the battle HUD. Each test gets its own
 * instance, and Dispose stops that test's server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bow.Data;
using Bow.Network;
using Bow.Scene;
using Bow.Solider;
using Bow.UI;
using GameServer;
using Host;
using LuaFramework;
using PublicData.Player;
using ServerLibrary;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// The online battle against the battle server stand-in on a loopback port,
    /// through the client's own path: requests go C# -> Lua SendFightServerPkg -> GameSocketOut ->
    /// BaseClient, answers and typed server lines go BaseClient -> SocketReceived -> Lua
    /// SocketReceive -> the handler.
    /// </summary>
    public class OnlineBattleTests : IDisposable
    {
        /// <summary>
        /// Null until StartGame runs, so Dispose only stops a server that was started.
        /// </summary>
        private FightServer m_server;
        /// <summary>
        /// Filled from the server's Log callback, which may run off the test thread, so it is
        /// written and read only under its own lock.
        /// </summary>
        private readonly List<string> m_log = new List<string>();

        public void Dispose()
        {
            if (m_server != null)
            {
                m_server.Stop();
            }
        }

        #region 帮助
        private static ScenesData Data
        {
            get { return ScenesManager.Instance.ScenesData; }
        }

        private static BattleController Battle
        {
            get { return GUIManager.Instance.BattleUI; }
        }

        /// <summary>
        /// Starts the server and the game (not a new player) until Lua Main opened the pick-up.
        /// </summary>
        private void StartGame(double matchSeconds = 0.3)
        {
            // Reset comes first so state from an earlier test cannot leak into the new server or
            // scene.
            TestWorld.Reset();
            m_server = new FightServer(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Tables"));
            // The short default match time lets the match form within the wait; tests that pass 60
            // keep the pick-up open.
            m_server.MatchTime = TimeSpan.FromSeconds(matchSeconds);
            m_server.Log = line => { lock (m_log) m_log.Add(line); };
            AppConst.SocketAddress = "localhost";
            // The port returned by Start serves both the main socket and, below, the fight socket,
            // so every client connection reaches the same server.
            AppConst.SocketPort = m_server.Start(0);
            EngineHost.SceneLoader = SceneBuilder.BuildLevel;
            SceneBuilder.BuildStartScene(false, true);
            // ConfigManager exists only once the start scene has run, so the fight address is
            // overridden after this wait.
            Assert.True(TestWorld.RunUntil(() => ConfigManager.Instance != null));
            ConfigManager.Instance.FightIp = "localhost";
            ConfigManager.Instance.FightPort = AppConst.SocketPort;
            // The first "recv 2 -1" line is the server's log of the pick-up request.
            Assert.True(TestWorld.RunUntilReal(() => Logged("recv 2 -1")));
        }

        /// <summary>
        /// StartGame, then the match loads the battle with its HUD.
        /// </summary>
        private void StartBattle()
        {
            StartGame();
            Assert.True(TestWorld.RunUntilReal(() => BattleScenes.Instance != null && Battle != null && Battle.IsShow));
            // The predicate is never true, so this just advances the world by 0.1 before the test
            // goes on.
            TestWorld.RunUntil(() => false, 0.1f);
        }

        /// <summary>True once the server printed a line starting with start (count times).</summary>
        private bool Logged(string start, int count = 1)
        {
            lock (m_log)
            {
                // count lets a caller wait for a repeated line, such as a second pick-up request.
                return m_log.Count(l => l.StartsWith(start)) >= count;
            }
        }

        /// <summary>Types a line on the server ('quotes' for JSON quotes) and lets it arrive.</summary>
        private void Line(string line)
        {
            // Turning single quotes into double quotes keeps the JSON readable in test code; a
            // line the server cannot send fails the test at once.
            Assert.True(m_server.SendLine(line.Replace('\'', '"')));
            // Waits 0.2 s of real time, the return ignored, so the line can arrive and be handled
            // before the next assertion.
            TestWorld.RunUntilReal(() => false, 0.2f);
        }

        private static SoldierContext Soldier(int livingId)
        {
            // Null when no soldier has that living id, which tests use to check removal.
            return Data.GetSoldierContextByLivingId(livingId);
        }

        private static GameObject Button(string view, int id)
        {
            // Buttons are matched by the "_id" suffix of the child name; an inactive button counts
            // as absent.
            foreach (Transform t in Battle.uiView.UI.transform.Find("TabView/" + view + "/Grid"))
            {
                if (t.name.EndsWith("_" + id) && t.gameObject.activeSelf)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>True when the soldier's buff icon of that name shows.</summary>
        private static bool Icon(SoldierContext soldier, string name)
        {
            // Inactive children are included in the search, but only an active icon counts as
            // shown.
            return soldier.GetComponentsInChildren<Transform>(true).Any(t => t.name == name && t.gameObject.activeSelf);
        }

        private static void Click(GameObject go)
        {
            // Calls OnClick on the object's components, as a UI click would.
            go.SendMessage("OnClick");
        }

        /// <summary>A touch at a world point on the battle object target.</summary>
        private static void Tap(GameObject target, Vector3 world)
        {
            // Projects the world point through the game camera into Input.mousePosition before
            // OnMouseDown, which reads the touch position from there.
            Input.mousePosition = Util.AppConfig.GameCamera.camera.WorldToScreenPoint(world);
            target.SendMessage("OnMouseDown");
        }

        private static bool FightConnected
        {
            get { return SocketManager.Instance.Out.GetClientDic()[ClientType.Fight].IsConnected; }
        }
        #endregion

        #region 匹配
        [Fact]
        public void PickUp_SendsTheRequest_CancelButtonClosesItAndTheFightConnection()
        {
            // A 60 s match time keeps the pick-up waiting, so the cancel meets an open request
            // carrying GameType 1.
            StartGame(60);
            Assert.True(TestWorld.RunUntilReal(() => Logged("recv 2 -1 from 1: {\"GameType\":1}")));

            Click(GUIManager.Instance.PickupUI.uiView.UI.transform.Find("CancelBtn").gameObject);

            Assert.True(TestWorld.RunUntilReal(() => !GUIManager.Instance.PickupUI.IsShow));
            // The server's answer to the cancel; the fight socket is then closed and the game
            // stays in the main scene.
            Assert.True(Logged("send 5 -1 to 1: {\"IsCancel\":true}"));
            Assert.False(FightConnected);
            Assert.Equal(ScenesType.MainScene, ScenesManager.Instance.CurrentScenes);
        }

        [Fact]
        public void FightInfo_LoadsTheBattleWithBothCastlesAndTheHud()
        {
            StartBattle();

            Assert.Equal(ScenesType.Battle1, ScenesManager.Instance.CurrentScenes);
            Assert.False(GUIManager.Instance.PickupUI.IsShow);
            // These values come from the battle info and tables: castle blood 3000, team 2 as the
            // enemy, troop 4, guard 31 and two skill buttons.
            Assert.Equal(3000, Data.GetCastleScriptByTeam(1).CastleInfo.Blood);
            Assert.Equal(BattleCamp.Enemy, Data.GetPlayerCampByTeam(2));
            Assert.NotNull(Button("TroopView", 4));
            Assert.NotNull(Button("GuardView", 31));
            Assert.Equal(2, Battle.uiView.UI.transform.Find("Skill/SkillBtnGrid").childCount);
            Assert.Equal("Opponent", Battle.uiView.UI.transform.Find("EnemyInfo/EnemyPlayerName").GetComponent<UILabel>().text);
        }
        #endregion

        #region 造兵
        [Fact]
        public void BuyingASoldier_QueuesAndPays_ThenCreateSoldierSpawnsItWithTheServerStats()
        {
            StartBattle();
            Data.BattleGold = 100;

            // One troop-1 purchase: gold goes from 100 to 80 and the troop count from 12 to 11
            // (the reconnect test also starts from 12).
            Click(Button("TroopView", 1));

            Assert.True(TestWorld.RunUntilReal(() => Battle.uiModel.SoldierCreateList.Count == 1, 3));
            Assert.Equal(80, Data.BattleGold);
            Assert.Equal(11, Battle.uiModel.SoldierCountDic[SoldierType.Troops]);
            // The attack buff arrives while the soldier is still queued; the soldier spawned later
            // must still get it, with attack 40 becoming 44.
            Line("3 12 {'EffectType':2,'ValueCount':1000,'Team':1,'IsAdd':true,'AddType':1}");
            Assert.True(TestWorld.RunUntilReal(() => Soldier(1) != null, 6));
            Assert.Equal(BattleCamp.Self, Soldier(1).Camp);
            Assert.Equal(40 + 4, Soldier(1).Info.Attack);
            Assert.True(Icon(Soldier(1), "Attack"));
            Assert.Empty(Battle.uiModel.SoldierCreateList);
        }

        [Fact]
        public void BuyingPastTheQueueOfFive_IsRefusedAndCostsNothing()
        {
            StartBattle();
            Data.BattleGold = 500;

            // Three troop-1 purchases at 20 and two troop-2 purchases at 25 fill the queue of
            // five. The sixth click is refused with IsOK false and no gold, which leaves 500 - 60
            // - 50 = 390.
            for (int i = 0; i < 3; i++)
            {
                Click(Button("TroopView", 1));
            }
            for (int i = 0; i < 3; i++)
            {
                Click(Button("TroopView", 2));
            }

            Assert.True(TestWorld.RunUntilReal(() => Logged("send 3 15 to 1: {\"ID\":2,\"IsOK\":false}"), 3));
            // An extra 0.2 s so a late change to the queue or the gold would show.
            TestWorld.RunUntilReal(() => false, 0.2f);
            Assert.Equal(5, Battle.uiModel.SoldierCreateList.Count);
            Assert.Equal(500 - 3 * 20 - 2 * 25, Data.BattleGold);
            Assert.Null(Button("TroopView", 1));
        }
        #endregion

        #region 守卫
        [Fact]
        public void Guard_IsCreatedUpgradedAndRemovedWithItsGold()
        {
            StartBattle();
            Data.BattleGold = 200;

            // Building guard 31 costs 50 (200 to 150), and the guard appears as living id 1.
            Click(Button("GuardView", 31));
            Assert.True(TestWorld.RunUntilReal(() => Soldier(1) != null, 3));
            Assert.Equal(150, Data.BattleGold);

            // The second click upgrades the guard: living id 1 goes, living id 2 with Id 32
            // appears and 60 gold is spent (150 to 90).
            Click(Button("GuardView", 31));
            Assert.True(TestWorld.RunUntilReal(() => Soldier(2) != null, 3));
            Assert.Null(Soldier(1));
            Assert.Equal(32, Soldier(2).Info.Id);
            Assert.Equal(90, Data.BattleGold);
            Assert.True(Logged("send 3 5 to 1: {\"UpgradeSuccess\":true"));

            GameObject guard = Soldier(2).gameObject;
            // Lets the upgraded guard settle for 0.1 before the taps.
            TestWorld.RunUntil(() => false, 0.1f);
            // The first tap, above the guard, is followed by a tap on its GuardDelBtn; removal
            // refunds 30 gold and drops guard info 32.
            Tap(guard, guard.transform.position + new Vector3(0, 2, 0));
            Tap(guard, guard.transform.Find("GuardDelBtn").position + new Vector3(0, 1, 0));
            Assert.True(TestWorld.RunUntilReal(() => Soldier(2) == null, 3));
            Assert.Equal(90 + 30, Data.BattleGold);
            Assert.Null(Data.GetBattleGuardInfoById(32));
        }
        #endregion

        #region 技能
        [Theory]
        [InlineData(60, true)]
        [InlineData(30, false)]
        public void Skill_IsCastOnlyWithEnoughAnger_AndHitsTheEnemies(int anger, bool cast)
        {
            StartBattle();
            // The kill line is used here to set team 1's power to the anger under test; living id
            // 99 names no soldier.
            Line("3 8 {'Type':1,'Id':1,'Team':1,'LivingId':99,'Gold':0,'Power':" + anger + ",'IsMagicKill':false,'Box':0}");
            Line("3 1 {'Type':1,'Id':1,'Team':2,'LivingId':50,'Attack':40,'Defence':10,'Blood':300}");
            Transform skill = Battle.uiView.UI.transform.Find("Skill");

            // Opens the skill panel and clicks the first skill. With 60 anger the server logs the
            // cast and enemy 50 dies; with 30, neither happens within the waits.
            Click(skill.Find("SkillIcon").gameObject);
            Click(skill.Find("SkillBtnGrid").GetChild(0).gameObject);

            Assert.Equal(cast, TestWorld.RunUntilReal(() => Logged("send 3 9 to 1: {\"Team\":1,\"SkillID\":1}"), 2));
            Assert.Equal(cast, TestWorld.RunUntilReal(() => Soldier(50) == null, 4));
            // Either way too little anger is left for the skill: its button is grey.
            Assert.Equal(Color.gray.r, skill.Find("SkillBtnGrid").GetChild(0).GetComponent<UISprite>().color.r);
        }
        #endregion

        #region 服务器驱动
        [Fact]
        public void ServerMessages_WalkStopAttackBuffAndKillTheSoldiers()
        {
            StartBattle();
            Line("3 1 {'Type':1,'Id':1,'Team':1,'LivingId':40,'Attack':40,'Defence':10,'Blood':300}");
            Line("3 1 {'Type':1,'Id':3,'Team':2,'LivingId':50,'Attack':50,'Defence':15,'Blood':450}");

            // WalkFlag 1 sets Walk and takes the speed 150; below, WalkFlag 2 stops the soldier at
            // Idle.
            Line("3 2 {'LivingId':40,'Speed':150,'OffX':0,'WalkFlag':1}");
            Assert.Equal(SoldierAction.Walk, Soldier(40).CurrentAction);
            Assert.Equal(150, Soldier(40).Info.Speed);
            Line("3 2 {'LivingId':50,'Speed':0,'OffX':2,'WalkFlag':2}");
            Assert.Equal(SoldierAction.Idle, Soldier(50).CurrentAction);

            Line("3 1 {'Type':1,'Id':3,'Team':2,'LivingId':51,'Attack':50,'Defence':15,'Blood':450}");
            // An attack line sets the attacker's enemy list to the hit soldiers that exist, in
            // order. Unknown id 99 leaves the list empty.
            Line("3 3 {'LivingID':40,'Place':6,'HitIdList':[{'LivingID':50,'Place':7},{'LivingID':51,'Place':7}]}");
            Assert.Equal(new[] { Soldier(50), Soldier(51) }, Soldier(40).EnemyList);
            Line("3 3 {'LivingID':40,'Place':6,'HitIdList':[{'LivingID':99,'Place':7}]}");
            Assert.Empty(Soldier(40).EnemyList);
            Line("3 3 {'LivingID':40,'Place':6,'HitIdList':[{'LivingID':50,'Place':7}]}");
            Assert.Same(Soldier(50), Soldier(40).EnemyList.Single());
            // A hit line with SoldierPlace 1 makes team 1's castle the single target of soldier
            // 50.
            Line("3 7 {'LivingID':50,'Team':1,'SoldierPlace':1,'IsHit':true}");
            Assert.Same(Data.GetCastleScriptByTeam(1), Soldier(50).EnemyList.Single());

            // Adding and then removing the same buff goes 40 to 44 to 40, shows and hides the
            // icon, and drops EffectType 2 from team 1's buffs.
            Line("3 12 {'EffectType':2,'ValueCount':1000,'Team':1,'IsAdd':true,'AddType':1}");
            Assert.Equal(40 + 4, Soldier(40).Info.Attack);
            Assert.True(Icon(Soldier(40), "Attack"));
            Line("3 12 {'EffectType':2,'ValueCount':1000,'Team':1,'IsAdd':false,'AddType':1}");
            Assert.Equal(40, Soldier(40).Info.Attack);
            Assert.False(Icon(Soldier(40), "Attack"));
            Assert.False(Data.GetKnightBuffDicByTeam(1).ContainsKey(2));

            Line("3 13 {'LivingId':40,'OffX':5}");
            // The kill removes soldier 50, pays its Gold of 15 and shows Box 2 as the award count.
            Line("3 8 {'Type':1,'Id':3,'Team':2,'LivingId':50,'Gold':15,'Power':10,'IsMagicKill':false,'Box':2}");
            Assert.Null(Soldier(50));
            Assert.Equal(15, Data.BattleGold);
            Assert.Equal("2", Battle.uiView.UI.transform.Find("AwardNum").GetComponent<UILabel>().text);
        }
        #endregion

        #region 重连
        [Fact]
        public void ReconnectButton_ReconnectsAndReconnectInfoRebuildsWhatWasMissed()
        {
            StartBattle();
            // While the fight socket is down, the three lines are sent but never reach the client,
            // so soldier 50 is missing.
            SocketManager.Instance.DisFightConnect();
            Line("3 1 {'Type':1,'Id':3,'Team':2,'LivingId':50,'Attack':50,'Defence':15,'Blood':450}");
            Line("3 12 {'EffectType':1,'ValueCount':500,'Team':1,'IsAdd':true,'AddType':1}");
            Line("3 8 {'Type':1,'Id':1,'Team':2,'LivingId':51,'Gold':0,'Power':0,'IsMagicKill':false,'Box':3}");
            Assert.Null(Soldier(50));

            GUIManager.Instance.AlertView.SetData("DISCONNECTED", "", "OK", AlertType.ReconnectFight);
            GUIManager.Instance.AlertView.Show();
            // Confirming a ReconnectFight alert reconnects. The server logs a reconnect request
            // with FightingFlag true, and its answer rebuilds soldier 50, buff 1, award count 3
            // and the clock, then closes the alert.
            Click(GUIManager.Instance.AlertView.uiView.UI.transform.Find("ConfirmBtn").gameObject);

            Assert.True(TestWorld.RunUntilReal(() => Soldier(50) != null));
            Assert.True(Logged("recv 3 16 from 1: {\"FightingFlag\":true}"));
            Assert.True(Data.GetKnightBuffDicByTeam(1).ContainsKey(1));
            Assert.Equal("3", Battle.uiView.UI.transform.Find("AwardNum").GetComponent<UILabel>().text);
            Assert.Equal("03:00", Battle.uiView.UI.transform.Find("TotalTime").GetComponent<UILabel>().text);
            Assert.Null(GUIManager.Instance.AlertView.uiView.UI);
        }

        [Fact]
        public void PickUpWithTheReconnectFlag_AfterABreak_ReloadsTheBattleAndRebuildsIt()
        {
            StartBattle();
            Line("3 1 {'Type':1,'Id':3,'Team':2,'LivingId':50,'Attack':50,'Defence':15,'Blood':450}");
            // A break while in battle sends the game back to the main scene before the reconnect
            // through the pick-up.
            Line("3 14 {'IsWin':false,'StarCount':0,'CupCount':0,'BoxCount':0,'IronCount':0,'StoneCount':0,'WoodCount':0,"
                + "'FoodCount':0,'TimeOverFlag':false,'DieSoldierList':[],'BoxList':[]}");
            Assert.True(TestWorld.RunUntil(() => ScenesManager.Instance.CurrentScenes == ScenesType.MainScene, 3));

            // With ReconnectFlag set, opening the pick-up asks for reconnect info (FightingFlag
            // false) instead of a new match, and the battle reloads with soldier 50.
            ConfigManager.Instance.ReconnectFlag = true;
            GUIManager.Instance.PickupUI.Show();

            Assert.True(TestWorld.RunUntilReal(() => Logged("recv 3 16 from 1: {\"FightingFlag\":false}")));
            Assert.True(TestWorld.RunUntilReal(() => ScenesManager.Instance.CurrentScenes == ScenesType.Battle1 && Soldier(50) != null, 5));
        }

        [Fact]
        public void ReconnectInfo_RaisesMaxBloodToCurrent_AndRebuildsQueueAndCounts()
        {
            StartBattle();

            // CurrentBlood 330 is above Blood 300, so 330 must become the blood. The queue is
            // FirstID 2 followed by WaitList [3]. Two troop-1 uses leave 12 - 2 = 10.
            Line("3 16 {'SoldierList':[{'Type':1,'Id':1,'LivingId':60,'Team':1,'Attack':40,'Defence':10,'Blood':300,'CurrentBlood':330}],"
                + "'WalkSoldierList':[{'LivingId':60,'Speed':120,'OffX':3,'WalkFlag':1}],'GuardList':[],'EffectList':[],"
                + "'WaitInfo':{'FirstID':2,'WaitTime':1000,'WaitList':[3]},'UseSoldierCountList':[{'ID':1,'Count':2}],"
                + "'Blood':1500,'EnemyBlood':3000,'Gold':70,'Power':0,'BoxCount':0,'GameRemainTime':100}");

            Assert.Equal(330, Soldier(60).Info.Blood);
            Assert.Equal(SoldierAction.Walk, Soldier(60).CurrentAction);
            Assert.Equal(new[] { 2, 3 }, Battle.uiModel.SoldierCreateList.Select(s => s.Id));
            Assert.Equal(12 - 2, Battle.uiModel.SoldierCountDic[SoldierType.Troops]);
            Assert.Equal(1500, Data.GetCastleScriptByTeam(1).CurrentHp);
            Assert.Equal(70, Data.BattleGold);
        }
        #endregion

        #region 结束
        [Theory]
        [InlineData(true, false, BattleCamp.Enemy)]
        [InlineData(false, false, BattleCamp.Self)]
        [InlineData(true, true, BattleCamp.None)]
        public void BattleResult_StopsTheBattle_ClearsTheLosersCastleUnlessTimeRanOut_AndShowsTheResult(bool win, bool timeOver, BattleCamp cleared)
        {
            StartBattle();
            Line("3 1 {'Type':1,'Id':1,'Team':1,'LivingId':40,'Attack':40,'Defence':10,'Blood':300}");
            Line("3 1 {'Type':1,'Id':1,'Team':2,'LivingId':50,'Attack':40,'Defence':10,'Blood':300}");

            // A win clears the enemy castle and a loss clears the player's own. With TimeOverFlag
            // set, neither castle is cleared.
            Line("3 10 {'IsWin':" + win.ToString().ToLower() + ",'StarCount':1,'CupCount':5,'BoxCount':0,'IronCount':0,'StoneCount':0,"
                + "'WoodCount':0,'FoodCount':0,'TimeOverFlag':" + timeOver.ToString().ToLower() + ",'DieSoldierList':[{'ID':1,'Count':2}],'BoxList':[]}");

            // The winner cheers for three seconds before the result screen opens.
            Assert.Equal(SoldierAction.Cheer, Soldier(win ? 40 : 50).CurrentAction);
            Assert.Equal(SoldierAction.Idle, Soldier(win ? 50 : 40).CurrentAction);
            Assert.False(GUIManager.Instance.ResultUI.IsShow);
            Assert.True(TestWorld.RunUntil(() => GUIManager.Instance.ResultUI.IsShow, 4));
            Assert.False(Battle.uiModel.FightFlag);
            Assert.False(FightConnected);
            foreach (BattleCamp camp in new[] { BattleCamp.Self, BattleCamp.Enemy })
            {
                // Team -1 with a camp looks the castle up by camp, so the check holds whichever
                // team the player was given.
                Assert.Equal(camp == cleared ? 0f : 3000f, Data.GetCastleScriptByTeam(-1, camp).CurrentHp);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FightBreak_InBattleIdlesAndGoesBackToMain_InMainStopsThePickUp(bool inBattle)
        {
            // In battle, a walking soldier is spawned first so the break can be seen to stop it;
            // otherwise a 60 s match keeps the pick-up open.
            if (inBattle)
            {
                StartBattle();
                Line("3 1 {'Type':1,'Id':1,'Team':1,'LivingId':40,'Attack':40,'Defence':10,'Blood':300}");
                Line("3 2 {'LivingId':40,'Speed':150,'OffX':0,'WalkFlag':1}");
            }
            else
            {
                StartGame(60);
            }
            string result = "{'IsWin':false,'StarCount':0,'CupCount':0,'BoxCount':0,'IronCount':0,'StoneCount':0,'WoodCount':0,"
                + "'FoodCount':0,'TimeOverFlag':false,'DieSoldierList':[],'BoxList':[]}";

            // Code 14 is the break line. In battle it closes the fight socket, idles the soldiers
            // and returns to the main scene.
            Line("3 14 " + result);

            if (inBattle)
            {
                Assert.False(FightConnected);
                Assert.Equal(SoldierAction.Idle, Soldier(40).CurrentAction);
                Assert.True(TestWorld.RunUntil(() => ScenesManager.Instance.CurrentScenes == ScenesType.MainScene, 3));
            }
            else
            {
                // The pick-up stopped and the game started again, up to a new pick-up request.
                Assert.True(TestWorld.RunUntilReal(() => Logged("recv 2 -1", 2)));
            }
        }
        #endregion

        #region Lua
        [Theory]
        [InlineData(ClientType.Main, 7, 1001, 1001, -1)]
        [InlineData(ClientType.Build, 20, 3, 20, 3)]
        [InlineData(ClientType.Fight, 3, 6, 3, 6)]
        [InlineData(ClientType.Fight, 2, -1, 2, -1)]
        [InlineData(ClientType.Chat, 40, 9, 40, -1)]
        public void LuaSendSocketPkg_FramesEachServersPacket(ClientType type, int first, int second, int code, int sub)
        {
            // The capture server replaces both ports, so the new connection of the chosen type
            // sends to it and not to the fight server.
            StartGame(60);
            List<Packet> received = new List<Packet>();
            BaseServer capture = new BaseServer(new Capture(received));
            capture.Start(0);
            AppConst.SocketPort = capture.Port;
            ConfigManager.Instance.FightPort = capture.Port;
            bool connected = false;
            // The connect result arrives through the callback, so the test waits on the flag.
            SocketManager.Instance.StartConnect(type, (c, ok) => connected = ok);
            Assert.True(TestWorld.RunUntilReal(() => connected));
            string lua = Path.Combine(LuaFramework.Util.DataPath, "lua", "TestSend.lua");
            // The Lua script passes the server type and both numbers straight to SendSocketPkg
            // with a fixed JSON body.
            File.WriteAllText(lua, "function TestSend(s, f, c) SocketManager.Instance.Out:SendSocketPkg(s, f, c, '{\"A\":1}') end");
            LuaManager luaManager = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            luaManager.DoFile("TestSend");

            // Main 7/1001 and Chat 40/9 frame a code with no sub-code byte. Build 20/3 and Fight
            // 3/6 put the second number as the first body byte. Fight 2/-1 sends code 2 without
            // one.
            luaManager.CallFunction("TestSend", (int)type, first, second);

            Assert.True(TestWorld.RunUntilReal(() => received.Count > 0, 3));
            capture.Stop();
            Packet pkg = received[0];
            Assert.Equal(code, pkg.Code);
            Assert.Equal(1, pkg.ClientID);
            if (sub >= 0)
            {
                Assert.Equal(sub, pkg.ReadByte());
            }
            // Every frame carries ClientID 1 and, after any sub-code, the JSON as UTF-8.
            Assert.Equal("{\"A\":1}", System.Text.Encoding.UTF8.GetString(pkg.ReadBytes()));
        }

        /// <summary>
        /// Adds received packets under a lock because the server calls the handler off the test
        /// thread.
        /// </summary>
        private class Capture : IRecvHandler
        {
            private readonly List<Packet> m_received;

            public Capture(List<Packet> received)
            {
                m_received = received;
            }

            public void OnRecvPacket(Packet pkg, BaseClient client, BaseServer server)
            {
                lock (m_received)
                {
                    m_received.Add(pkg);
                }
            }
        }
        #endregion
    }
}
