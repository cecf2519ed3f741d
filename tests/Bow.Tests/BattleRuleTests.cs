using System.Collections.Generic;
using System.Reflection;
using Bow.Data;
using Bow.Scene;
using Bow.Solider;
using Bow.UI;
using LuaFramework;
using PublicData.Player;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// Rules of the fight: damage with the restrain bonus, rewards for deaths, and the battle HUD's
    /// queue, gold and counts (BattleController), reached by direct calls without the battle map.
    /// </summary>
    public class BattleRuleTests
    {
        /// <summary>
        /// A target that records the attack it is dealt and stays alive.
        /// </summary>
        private class Target : IEnemy
        {
            public readonly List<int> Hits = new List<int>();
            private readonly SoldierInfo m_info;

            public Target(SoldierInfo info)
            {
                m_info = info;
            }

            public bool Dot(int attack)
            {
                Hits.Add(attack);
                return true;
            }

            public void Walk()
            {
            }

            public T GetObject<T>() where T : SoldierInfo, new()
            {
                return m_info as T;
            }
        }

        /// <summary>
        /// A clean world with the tables, the UI root and game camera, and empty scene data.
        /// </summary>
        private static void NewWorld(bool newPlayer)
        {
            TestWorld.Reset();
            TestWorld.StartConfig(newPlayer);
            DataManager.Instance.Init();
            GameObject uiCamera = new GameObject("Camera");
            uiCamera.AddComponent<Camera>();
            uiCamera.transform.SetParent(new GameObject("UI_Root").transform, false);
            new GameObject("GameCamera").AddComponent<Camera>();
            ScenesManager.Instance.Init();
        }

        private static SoldierContext Spawn(BattleCamp camp, SoldierInfo info, int livingId)
        {
            GameObject go = ObjectPoolManager.Instance.LoadObjectByName(PrefabsName.Soldier + info.TroopsAnimation, null);
            SoldierContext context = go.AddComponent<SoldierContext>();
            context.SetSoldierInfo(camp, info, livingId);
            return context;
        }

        [Theory]
        [InlineData(3, 2, 60)]      // kind 3 against kind Remote: +2000/10000 of 50
        [InlineData(4, 31, 120)]    // kind Siege (bullet attack) against guard 31: +5000/10000 of 80
        [InlineData(1, 2, 40)]      // no row: attack only
        [InlineData(1, 0, 65)]      // a castle: attack plus BuildDamage 25
        public void HitCarriesTheRestrainBonus(int attackerId, int enemyId, int expected)
        {
            NewWorld(false);
            SoldierInfo info = DataManager.Instance.GetSoldierInfoById(attackerId);
            info.AttackEffect = "0";
            info.BuildDamage = 25;
            SoldierContext attacker = Spawn(BattleCamp.Self, info, 1);
            Target target = new Target(enemyId == 0 ? null : DataManager.Instance.GetSoldierInfoById(enemyId));
            attacker.EnemyList.Add(target);

            attacker.Attack();
            Assert.True(TestWorld.RunUntil(() => target.Hits.Count > 0, 2f));
            Assert.Equal(expected, target.Hits[0]);
        }

        [Theory]
        [InlineData(true, 310)]     // new player: 300 blood, 10 defence, health exactly 0 lives
        [InlineData(false, 5000)]   // online: health never decides death, only Die does
        public void HitsMinusDefenceKillOnlyBelowZeroAndOnlyOffline(bool newPlayer, int attack)
        {
            NewWorld(newPlayer);
            SoldierContext soldier = Spawn(BattleCamp.Enemy, DataManager.Instance.GetSoldierInfoById(1), 1);
            Assert.True(soldier.Dot(attack));
            Assert.False(soldier.IsDie());
        }

        private static FightPlayerInfo Player(long id, int team, params int[] soldiers)
        {
            FightPlayerInfo player = new FightPlayerInfo
            {
                PlayerID = id, Team = team, PlayerName = "P" + team, GuardPosCount = 3, AddGoldNum = 5,
                FightSoldierList = new List<FightSoldierInfo>(), SkillList = new List<SkillInfo>(),
                TroopsLimitCountDic = new Dictionary<int, int> { { 1, 3 }, { 2, 4 }, { 3, 0 } },
                DragonKnightLimitCountDic = new Dictionary<int, int> { { 2, 1 } },
            };
            for (int i = 0; i < soldiers.Length; i += 2)
            {
                player.FightSoldierList.Add(new FightSoldierInfo { ID = soldiers[i], Count = soldiers[i + 1] });
            }
            return player;
        }

        private static BattleController OnlineHud(params int[] selfSoldiers)
        {
            NewWorld(false);
            ScenesManager.Instance.ScenesData.FightData = new FightBothSidesData
            {
                FightList = new List<FightPlayerInfo> { Player(1, 1, selfSoldiers), Player(2, 2) },
            };
            GUIManager.Instance.Init();
            GUIManager.Instance.BattleUI.Show();
            return GUIManager.Instance.BattleUI;
        }

        [Fact]
        public void AngerIsCappedAtTheMaximumAndSpentBySign()
        {
            BattleController hud = OnlineHud();
            FieldInfo curAnger = typeof(BattleView).GetField("m_curAnger", BindingFlags.NonPublic | BindingFlags.Instance);
            hud.UpdateAnger(90, 1);
            hud.UpdateAnger(20, 1);
            Assert.Equal(100f, (float)curAnger.GetValue(hud.uiView));
            hud.UpdateAnger(30, -1);
            Assert.Equal(70f, (float)curAnger.GetValue(hud.uiView));
        }

        [Fact]
        public void EachTimerSecondPaysTheIncomeUntilTimeRunsOut()
        {
            BattleController hud = OnlineHud();
            hud.StartFightTime(3);
            TestWorld.RunUntil(() => false, 4.5f);
            Assert.Equal(3 * 5, ScenesManager.Instance.ScenesData.BattleGold);
        }

        [Fact]
        public void CountsSkipZeroLimitsFoldAirIntoDragonsAndClampToTotals()
        {
            // Soldiers 1 and 2 (kinds 1, 2) give 3 land; Knight 3 has limit 0 and is left out;
            // Giant 18 flies (air), counted as dragon, clamped to the dragon total 1.
            BattleController hud = OnlineHud(1, 1, 2, 2, 3, 6, 18, 2);
            Assert.Equal(3, hud.uiModel.SoldierCountDic[SoldierType.LAND_SOLDIER]);
            Assert.Equal(1, hud.uiModel.SoldierCountDic[SoldierType.DragonKnight]);

            BattleController clamped = OnlineHud(1, 5, 2, 5);
            Assert.Equal(7, clamped.uiModel.SoldierCountDic[SoldierType.LAND_SOLDIER]);
        }
    }
}
