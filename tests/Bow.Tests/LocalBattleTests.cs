/*
 * Plays the new player's local battle through the scene, HUD and soldier code, driven by UI
 * clicks, a few direct calls and TestWorld.RunUntil. RunUntil advances the game until its
 * condition holds or the given seconds pass, and reports whether the condition was met;
 * RunUntil(() => false, t) therefore just lets t seconds go by. Each test starts its own battle
 * with StartBattle and reads state through the ScenesManager and GUIManager singletons via the
 * helpers below. Enemies are added by hand with Enemy. Outcomes are checked through soldier
 * actions, castle health, HUD label texts and the screen log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bow.Data;
using Bow.Scene;
using Bow.Solider;
using Bow.UI;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// The new player's local battle from the host's start scene: set-up, buying
    /// soldiers, the collision-driven fight, local guards and skills, and victory.
    /// </summary>
    public class LocalBattleTests
    {
        #region Helpers
        /// <summary>
        /// Both helpers fetch the singleton's current value on every use, so they follow the battle
        /// that StartBattle has just built.
        /// </summary>
        private static ScenesData Data
        {
            get { return ScenesManager.Instance.ScenesData; }
        }

        private static BattleController Battle
        {
            get { return GUIManager.Instance.BattleUI; }
        }

        /// <summary>
        /// Starts the game as a new player until the battle scene and its HUD are up.
        /// </summary>
        private static void StartBattle()
        {
            ScreenTests.StartLocalBattle();
            Assert.NotNull(BattleScenes.Instance);
        }

        private static GameObject Button(string view, int id)
        {
            // Create buttons are cloned into the tab's grid with the soldier id appended to their
            // name, so a view and an id find exactly one button.
            return GameObject.Find("TabView/" + view + "/Grid/SoldierCreateBtn(Clone)_" + id);
        }

        private static void Click(GameObject go)
        {
            go.SendMessage("OnClick");
        }

        private static List<SoldierContext> Soldiers(BattleCamp camp)
        {
            // The lookup can give null while a camp has no soldiers. Returning an empty list lets
            // callers count and index without a null check.
            return Data.GetSoldierContextByCamp(-1, camp) ?? new List<SoldierContext>();
        }

        private static bool ResultShows()
        {
            // The result screen may not exist yet, so a missing ResultUI counts as not shown.
            return GUIManager.Instance.ResultUI != null && GUIManager.Instance.ResultUI.IsShow;
        }

        private static BattleCastleScript Castle(BattleCamp camp)
        {
            return Data.GetCastleScriptByTeam(-1, camp);
        }

        /// <summary>
        /// Nothing in the local battle sends enemy soldiers (the Lua newbie guide would), so an
        /// enemy is placed with the call the spawn handlers make.
        /// </summary>
        private static SoldierContext Enemy(int id, int livingId, int attack = -1, int guardPos = -1)
        {
            // GetSoldierInfoById returns a copy, so setting LivingId and Attack here changes only
            // this enemy. An attack of -1 keeps the table's value, and team 2 is the enemy side.
            SoldierInfo info = DataManager.Instance.GetSoldierInfoById(id);
            info.LivingId = livingId;
            if (attack >= 0)
            {
                info.Attack = attack;
            }
            return BattleScenes.Instance.AddSoldier(2, info, guardPos);
        }

        /// <summary>
        /// Texts of the HUD's labels (damage numbers, gold, names).
        /// </summary>
        private static IEnumerable<string> Labels()
        {
            // Passing true makes labels on inactive objects count as well.
            return Util.AppConfig.UIRoot.GetComponentsInChildren<UILabel>(true).Select(l => l.text);
        }
        #endregion

        [Fact]
        public void LocalBattleLoadsBothSidesAndTheHudWithTheNewbieViewInsteadOfTheSweep()
        {
            StartBattle();
            Assert.True(TestWorld.RunUntil(() => GameObject.Find("SkillBtnGrid") != null, 20f));
            TestWorld.RunUntil(() => false, 4f);

            Assert.Equal("Battle1", Application.loadedLevelName);
            // A new player gets Lua's newbie view (not held here) and no opening sweep.
            Assert.Contains("ShowNewbieView", ScreenTests.Log.ToString());
            // The camera stays at x 0 and no StartGame object exists. Both castles take their
            // blood from the NewPlayer config values.
            Assert.Equal(0f, Util.AppConfig.GameCamera.position.x, 3);
            Assert.Null(GameObject.Find("StartGame"));
            Assert.Equal(DataManager.Instance.GetConfigDataByName<int>("NewPlayer_SelfBlood"), Castle(BattleCamp.Self).CastleInfo.Blood);
            Assert.Equal(DataManager.Instance.GetConfigDataByName<int>("NewPlayer_EnemyBlood"), Castle(BattleCamp.Enemy).CastleInfo.Blood);
            Assert.Contains(Data.GetPlayerInfoByCamp(BattleCamp.Self).PlayerName, Labels());
            Assert.Contains(Data.GetPlayerInfoByCamp(BattleCamp.Enemy).PlayerName, Labels());
            Assert.Contains(Data.BattleGold.ToString(), Labels());
            // Every soldier of the player's list has its button on the tab of its type.
            foreach (var soldier in Data.GetSoldierInfoListByCamp(BattleCamp.Self))
            {
                int type = DataManager.Instance.GetSoldierInfoById(soldier.ID).SoldierType;
                // Soldier type 1 goes on TroopView, type 3 on GuardView, and every other type on
                // DragonKnightView.
                string view = type == 1 ? "TroopView" : type == 3 ? "GuardView" : "DragonKnightView";
                Assert.NotNull(Button(view, soldier.ID));
            }
            Assert.Equal(Data.GetSkillListByCamp(BattleCamp.Self).Count, GameObject.Find("SkillBtnGrid").transform.childCount);
            Assert.Null(GameObject.Find("SkillLock"));
        }

        [Fact]
        public void ClicksQueueAtMostFiveThatSpawnAfterTheirReadyTimeMirroredAndWalkInLine()
        {
            StartBattle();
            SoldierInfo swordsman = DataManager.Instance.GetSoldierInfoById(1);
            // Seven clicks go against a queue of five: the last two are dropped, and the create
            // grid shows one entry per queued soldier.
            for (int i = 0; i < 7; i++)
            {
                Click(Button("TroopView", 1));
            }
            Assert.Equal(5, Battle.uiModel.SoldierCreateList.Count);
            Assert.Equal(5, GameObject.Find("CreateGrid").transform.childCount);

            // ReadyTime is in milliseconds. At 0.2 s short of it there is no soldier yet but the
            // progress bar is past 0.8, and the first soldier must appear within the next 0.5 s.
            TestWorld.RunUntil(() => false, swordsman.ReadyTime / 1000f - 0.2f);
            Assert.Empty(Soldiers(BattleCamp.Self));
            Assert.True(GameObject.Find("ProgressBar").GetComponent<UIProgressBar>().value > 0.8f);
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).Count == 1, 0.5f));
            SoldierContext first = Soldiers(BattleCamp.Self)[0];
            // The soldier spawns at SoldierLeftPosX, mirrored by a negative x scale, and starts
            // walking, leaving four entries in the create grid.
            Assert.Equal(ConfigManager.Instance.SoldierLeftPosX, first.transform.position.x, 1);
            Assert.True(first.transform.localScale.x < 0);
            Assert.Equal(SoldierAction.Walk, first.CurrentAction);
            Assert.Equal(4, GameObject.Find("CreateGrid").transform.childCount);

            // The rest come one ReadyTime apart, so five need at most five ReadyTimes plus a
            // second. Their LivingIds 1 to 5 follow spawn order, and ShowCreateSoldier is gone by
            // then.
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).Count == 5, 5 * swordsman.ReadyTime / 1000f + 1f));
            List<SoldierContext> line = Soldiers(BattleCamp.Self);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, line.Select(s => s.LivingId));
            Assert.Null(GameObject.Find("ShowCreateSoldier"));
            // Once the leader stops at the castle, each later one waits behind the one before it.
            Assert.True(TestWorld.RunUntil(() => line.Skip(1).All(s => s.CurrentAction == SoldierAction.Idle), 60f));
            Assert.Equal(SoldierAction.Attack, line[0].CurrentAction);
            // Each follower stands at a smaller x than the soldier ahead of it.
            for (int i = 1; i < line.Count; i++)
            {
                Assert.True(line[i].transform.position.x < line[i - 1].transform.position.x);
            }
        }

        [Fact]
        public void MeleeContactDealsAttackPlusRestrainMinusDefenceAndADeathPaysGoldAndFreesTheLine()
        {
            StartBattle();
            Click(Button("TroopView", 1));
            Click(Button("TroopView", 1));
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).Count == 2, 10f));
            // An enemy knight (id 3) with attack 20 meets our first swordsman. The gold is noted
            // before any death.
            SoldierContext knight = Enemy(3, 100, 20);
            SoldierContext self = Soldiers(BattleCamp.Self)[0];
            int gold = Data.BattleGold;

            Assert.True(TestWorld.RunUntil(() => self.CurrentAction == SoldierAction.Attack && knight.CurrentAction == SoldierAction.Attack, 60f));
            Assert.True(TestWorld.RunUntil(() => Labels().Contains("-55"), 3f));        // 40 + 30 (restrain) - 15
            Assert.Contains("-10", Labels());                                             // 20 - 10
            Assert.NotNull(self.AttackParticle);

            // The knight (450) falls first: ghost and death play, gold is paid, both go on walking.
            Assert.True(TestWorld.RunUntil(() => knight.IsDie(), 30f));
            Assert.NotNull(knight.transform.Find("SoldierGhost(Clone)"));
            // The knight's death pays its GoldMax into BattleGold, and the HUD shows the new
            // total.
            Assert.Equal(gold + knight.Info.GoldMax, Data.BattleGold);
            Assert.Contains(Data.BattleGold.ToString(), Labels());
            // With the enemy gone, every Self soldier walks again, and the dead knight's object is
            // switched off within 3 s.
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).All(s => s.CurrentAction == SoldierAction.Walk), 3f));
            Assert.True(TestWorld.RunUntil(() => !knight.gameObject.activeSelf, 3f));
        }

        [Theory]
        [InlineData(2, "Effect/Bullet/Arrow")]      // ranged: a bullet each shot
        [InlineData(21, null)]                      // Build: the dragon loop
        public void TheLeaderAttacksTheCastleInItsOwnWay(int id, string bullet)
        {
            StartBattle();
            Click(Button(id == 21 ? "DragonKnightView" : "TroopView", id));
            BattleCastleScript castle = Castle(BattleCamp.Enemy);
            // The test first waits for any castle damage, then for at least two more of the
            // leader's attacks while the leader keeps the Attack action.
            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp < castle.CastleInfo.Blood, 90f));
            SoldierContext self = Soldiers(BattleCamp.Self)[0];
            float hp = castle.CurrentHp;
            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp <= hp - 2 * self.Info.Attack, 10f));
            Assert.Equal(SoldierAction.Attack, self.CurrentAction);
            if (bullet != null)
            {
                // The bullet is matched by the last part of its path, so an Arrow clone under
                // EffectRoot counts, including inactive ones.
                Assert.Contains(Util.AppConfig.EffectRoot.GetComponentsInChildren<Bow.Soldier.AttackBullet>(true), b => b.name.StartsWith(bullet.Substring(bullet.LastIndexOf('/') + 1)));
            }
            else
            {
                Assert.Equal("DragonFire", self.Info.AttackEffect);
                Assert.NotNull(self.AttackParticle);
                // One hit an attack pass: the loop does not pile up its handlers.
                float pass = self.SoldierAnimation.GetAnimationByName("attack").Duration / self.SoldierAnimation.timeScale;
                hp = castle.CurrentHp;
                TestWorld.RunUntil(() => false, 4 * pass);
                // Over four passes the castle must lose between three and five attacks, which
                // allows one hit more or fewer at the edges of the window.
                Assert.InRange(hp - castle.CurrentHp, 3 * self.Info.Attack, 5 * self.Info.Attack);
            }
        }

        [Fact]
        public void CastleHitsSwitchStatesByHealthBandAndOurFallenCastleLosesTheBattle()
        {
            StartBattle();
            Click(Button("TroopView", 1));
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).Count == 1, 10f));
            BattleCastleScript castle = Castle(BattleCamp.Self);
            // 700 a hit on 3000: 2300, 1600 (60% band), 900 (30% band and alert), 200, fallen.
            SoldierContext enemy = Enemy(3, 100, 700);
            Transform t = castle.transform;

            // The castle's children show the health band: BeAttacked/State1 at or below 1600. At
            // 900, State2 shows with CastleState2 replacing CastleState1, plus a CastleAlert.
            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp <= 1600, 90f));
            Assert.True(t.Find("BeAttacked/State1").gameObject.activeSelf);
            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp <= 900, 10f));
            Assert.True(t.Find("BeAttacked/State2").gameObject.activeSelf && t.Find("CastleState2").gameObject.activeSelf);
            Assert.False(t.Find("CastleState1").gameObject.activeSelf);
            Assert.NotNull(GameObject.Find("CastleAlert(Clone)"));

            // At 0, CastleState3 and BeAttacked/State3 show, the alert is removed, and the
            // attacking enemy cheers.
            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp <= 0, 10f));
            Assert.True(t.Find("CastleState3").gameObject.activeSelf && t.Find("BeAttacked/State3").gameObject.activeSelf);
            Assert.Null(GameObject.Find("CastleAlert(Clone)"));
            Assert.Equal(SoldierAction.Cheer, enemy.CurrentAction);
            // A late hit on the fallen castle does not end the battle again.
            castle.Dot(enemy.Info.Attack);
            Assert.True(TestWorld.RunUntil(() => ResultShows(), 4f));
            TestWorld.RunUntil(() => false, 0.5f);
            // Exactly one DEFEAT line may reach the screen log, even though Dot was called again
            // on the fallen castle.
            Assert.Single(ScreenTests.Log.ToString().Split('\n'), l => l.Contains("Battle result: DEFEAT"));
        }

        [Fact]
        public void ABulletFiredAgainWhileItsLastHitStillShowsStopsAtItsNewHit()
        {
            StartBattle();
            Scripts.Data.BulletInfo info = DataManager.Instance.GetSoldierBulletInfoById(1);
            // Bullet 1 is fired twice from the pool at a plain box collider.
            Collider wall = new GameObject("Wall").AddComponent<BoxCollider>();
            GameObject first = null;
            for (int shot = 0; shot < 2; shot++)
            {
                GameObject arrow = ObjectPoolManager.Instance.LoadObjectByName(info.BulletName, Util.AppConfig.EffectRoot);
                // The second load must return the first shot's object. On the first pass, first is
                // null, so the check compares the arrow with itself.
                Assert.Same(first ?? arrow, arrow);
                first = arrow;
                arrow.GetComponent<Bow.Soldier.AttackBullet>().StartFire(info, 1, Vector3.zero, 5f, PublicData.Player.SoldierType.SR);
                // RequireReceiver makes the call fail if no component handles OnTriggerEnter. Each
                // hit must hide the arrow within 0.3 s.
                arrow.SendMessage("OnTriggerEnter", wall, SendMessageOptions.RequireReceiver);
                Assert.True(TestWorld.RunUntil(() => !arrow.activeSelf, 0.3f));
            }
        }

        [Fact]
        public void GuardButtonPlacesAGuardLocallyAndLaterClicksUpgradeIt()
        {
            StartBattle();
            Click(Button("GuardView", 31));
            // The guard is found under 32, the id it upgrades to, while its own GuardId is 31.
            GuardInfo guard = Data.GetBattleGuardInfoById(32);
            Assert.Equal(31, guard.GuardId);
            SoldierContext sentry = Soldiers(BattleCamp.Self).Single();
            // A Self guard stands at the mirrored x of GuardPosVec for its slot.
            Assert.Equal(-ConfigManager.Instance.GuardPosVec[guard.PosIndex].x, sentry.transform.position.x, 2);

            // A second click upgrades in place: GuardId becomes 32 and no second soldier appears,
            // while the GuardUp effect and a Lv 3 label show.
            Click(Button("GuardView", 31));
            Assert.Equal(32, guard.GuardId);
            Assert.Single(Soldiers(BattleCamp.Self));
            Assert.NotNull(GameObject.Find("GuardUp(Clone)"));
            Assert.Contains("Lv 3", Labels());
        }

        [Fact]
        public void AFriendsDeathGivesAngerAndASkillWithEnoughAngerPlaysLocallyOnTheEnemies()
        {
            StartBattle();
            Click(Button("TroopView", 1));
            Assert.True(TestWorld.RunUntil(() => Soldiers(BattleCamp.Self).Count == 1, 10f));
            SoldierContext self = Soldiers(BattleCamp.Self)[0];
            // This knight with attack 1000 is the skill's target. A skill clicked with too little
            // anger must leave it alive.
            SoldierContext knight = Enemy(3, 100, 1000);
            UISprite skill = GameObject.Find("SkillBtnGrid").transform.GetChild(0).GetComponent<UISprite>();
            Click(GameObject.Find("SkillIcon"));
            Click(skill.gameObject);
            TestWorld.RunUntil(() => false, 2f);
            Assert.False(knight.IsDie());

            // The anger of earlier losses; our soldier's death brings it to the skill's cost.
            Battle.UpdateAnger(Data.GetSkillListByCamp(BattleCamp.Self)[0].CostPower - self.Info.PowerMax, 1);
            // The anger is set to the skill's cost minus our soldier's PowerMax. A red channel
            // below 1 marks the button as not yet usable; 1 after the death marks it usable.
            Assert.NotEqual(1f, skill.color.r);
            Assert.True(TestWorld.RunUntil(() => self.IsDie(), 30f));
            Assert.Equal(1f, skill.color.r);
            Click(skill.gameObject);
            // Used now, the skill must kill the knight within 5 s.
            Assert.True(TestWorld.RunUntil(() => knight.IsDie(), 5f));
        }

        [Fact]
        public void ClickingSoldierButtonsAloneWinsTheBattle()
        {
            StartBattle();
            Click(Button("TroopView", 1));
            Click(Button("TroopView", 3));
            // The enemy guard (id 31) holds slot 0, and the two clicked soldiers must bring the
            // castle down within 300 s.
            SoldierContext guard = Enemy(31, 100, guardPos: 0);
            BattleCastleScript castle = Castle(BattleCamp.Enemy);

            Assert.True(TestWorld.RunUntil(() => castle.CurrentHp <= 0, 300f));
            // At the fall, every Self soldier cheers, the enemy guard stays Idle, and the castle
            // shows CastleState3.
            Assert.All(Soldiers(BattleCamp.Self), s => Assert.Equal(SoldierAction.Cheer, s.CurrentAction));
            Assert.Equal(SoldierAction.Idle, guard.CurrentAction);
            Assert.True(castle.transform.Find("CastleState3").gameObject.activeSelf);
            // The result screen is delayed: it is not shown after 2.5 s but must appear within the
            // next second.
            TestWorld.RunUntil(() => false, 2.5f);
            Assert.False(ResultShows());
            Assert.True(TestWorld.RunUntil(() => ResultShows(), 1f));
        }
    }
}
