/*
 * Checks DataManager's table loading and lookups and ScenesData's battle bookkeeping. Table tests
 * either write their own four JSON tables into a fresh Resources folder with UseTables or use the
 * tables present after TestWorld.Reset. Either way they call DataManager.Instance.Init afterwards,
 * because Init reads whatever EngineHost.ResourcesPath names at that moment. DataManager is a
 * shared singleton, so every test loads it again rather than relying on an earlier test.
 * ScenesData tests build a new instance each time and call TestWorld.StartConfig where the outcome
 * depends on whether the account is a new player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bow.Data;
using PublicData.Player;
using PublicData.SocketData.StoC;
using UnityEngine;
using Xunit;

namespace Bow.Tests
{
    /// <summary>
    /// Rules of the table transforms and lookups (DataManager) and of the battle's scene data
    /// (camps, guards, buffs, player totals).
    /// </summary>
    public class DataRuleTests
    {
        /// <summary>
        /// These are the smallest tables Init accepts. Language is 2, which the language test shows
        /// is the English column, and every other list is empty, so a test overrides only the table
        /// it needs.
        /// </summary>
        private const string Config = "{\"ConfigInfo\":[{\"Name\":\"Language\",\"Value\":\"2\"}]}";
        private const string Troops = "{\"SoldierFightInfo\":[],\"SoldierRestrainInfo\":[],\"SoldierUpInfo\":[]}";
        private const string Fight = "{\"MagicInfo\":[],\"AttackBullet\":[]}";
        private const string Language = "{\"Language\":[]}";

        /// <summary>
        /// Points Resources at a new folder holding the four tables with the given text.
        /// </summary>
        private static void UseTables(string config = Config, string troops = Troops, string language = Language, string fight = Fight)
        {
            // TestWorld.Reset returns this test's folder. All four files are written under
            // Resources/Tables before EngineHost.ResourcesPath points there, so a later Init sees
            // the full set.
            string root = Path.Combine(TestWorld.Reset(), "Resources");
            Directory.CreateDirectory(Path.Combine(root, "Tables"));
            File.WriteAllText(Path.Combine(root, "Tables", "config_sc.json"), config);
            File.WriteAllText(Path.Combine(root, "Tables", "troops_sc.json"), troops);
            File.WriteAllText(Path.Combine(root, "Tables", "language_c.json"), language);
            File.WriteAllText(Path.Combine(root, "Tables", "fight_sc.json"), fight);
            EngineHost.ResourcesPath = root;
        }

        /// <summary>
        /// The config's Language number picks the column: 1 gives the Chinese text, 2 the English
        /// and 9 the Vietnamese. A 0 names no column and gives the empty string rather than an
        /// error.
        /// </summary>
        [Theory]
        [InlineData(1, "zh")]
        [InlineData(2, "en")]
        [InlineData(9, "vi")]
        [InlineData(0, "")]
        public void LanguageTableKeepsTheColumnTheConfigNumberNames(int language, string expected)
        {
            UseTables(config: "{\"ConfigInfo\":[{\"Name\":\"Language\",\"Value\":\"" + language + "\"}]}",
                language: "{\"Language\":[{\"Id\":\"K\",\"Chinese\":\"zh\",\"English\":\"en\",\"Portuguese\":\"pt\",\"Vietnamese\":\"vi\"}]}");
            DataManager.Instance.Init();
            Assert.Equal(expected, DataManager.Instance.GetLanguageByKey("K"));
        }

        /// <summary>
        /// Each case repeats the key of one table only: Name for config, Id for soldier and
        /// language rows, SoldierID for upgrades, MagicId for skills and ID for bullets. The
        /// upgrade rows share 32 but differ in OldSoldierID, so the new id is the key. Soldier and
        /// bullet rows carry position strings that parse, so the ArgumentException can only come
        /// from the repeated key.
        /// </summary>
        [Theory]
        [InlineData("config")]
        [InlineData("soldier")]
        [InlineData("upgrade")]
        [InlineData("language")]
        [InlineData("skill")]
        [InlineData("bullet")]
        public void DuplicateKeyInATableStopsTheLoad(string table)
        {
            string bullet = "{\"ID\":1,\"FirePos\":\"0,0,0\"}";
            UseTables(
                config: table == "config" ? "{\"ConfigInfo\":[{\"Name\":\"Language\",\"Value\":\"2\"},{\"Name\":\"Language\",\"Value\":\"1\"}]}" : Config,
                troops: table == "soldier" ? "{\"SoldierFightInfo\":[{\"Id\":1,\"AttackEffectPos\":\"0\"},{\"Id\":1,\"AttackEffectPos\":\"0\"}],\"SoldierRestrainInfo\":[],\"SoldierUpInfo\":[]}"
                    : table == "upgrade" ? "{\"SoldierFightInfo\":[],\"SoldierRestrainInfo\":[],\"SoldierUpInfo\":[{\"SoldierID\":32,\"OldSoldierID\":31},{\"SoldierID\":32,\"OldSoldierID\":30}]}" : Troops,
                language: table == "language" ? "{\"Language\":[{\"Id\":\"K\"},{\"Id\":\"K\"}]}" : Language,
                fight: table == "skill" ? "{\"MagicInfo\":[{\"MagicId\":1},{\"MagicId\":1}],\"AttackBullet\":[]}"
                    : table == "bullet" ? "{\"MagicInfo\":[],\"AttackBullet\":[" + bullet + "," + bullet + "]}" : Fight);
            Assert.Throws<ArgumentException>(() => DataManager.Instance.Init());
        }

        /// <summary>
        /// Each |NUMBER| is replaced left to right by the next param, so the first text takes 5
        /// then 3. With a single placeholder, the second param 9 is dropped and the result is "4
        /// left".
        /// </summary>
        [Theory]
        [InlineData("Deal |NUMBER| to |NUMBER|", new[] { "5", "3" }, "Deal 5 to 3")]
        [InlineData("|NUMBER| left", new[] { "4", "9" }, "4 left")]
        public void LanguageParamsFillPlaceholdersInOrder(string text, string[] paras, string expected)
        {
            UseTables(language: "{\"Language\":[{\"Id\":\"K\",\"English\":\"" + text + "\"}]}");
            DataManager.Instance.Init();
            Assert.Equal(expected, DataManager.Instance.GetLanguageByParams("K", paras));
        }

        [Theory]
        [InlineData(2, 3, "2")]     // kind row (SoldierIDType 1) for kind 3, whatever the id
        [InlineData(1, 1, "3")]     // id row (SoldierIDType 2) for soldier 1
        [InlineData(3, 1, "")]      // id 3 is only a kind in the table: no row
        public void RestrainRowsMatchByKindOrById(int id, int kind, string effectIds)
        {
            // The expected EffectIDs are joined with commas, so an empty string means no row
            // matched.
            TestWorld.Reset();
            DataManager.Instance.Init();
            var rows = DataManager.Instance.GetSoldierRestrainInfoListByIdAndKindType(id, kind);
            Assert.Equal(effectIds, string.Join(",", rows.Select(r => r.EffectID)));
        }

        [Fact]
        public void LookupsGiveCopiesOrTableObjectsAndFailOnMissingKeys()
        {
            TestWorld.Reset();
            DataManager.Instance.Init();
            DataManager data = DataManager.Instance;

            // The default lookup returns a copy. Setting its Attack to 999 leaves the table's
            // soldier 1 at 40, and the copy still has the AttackPos parsed from its position
            // column.
            SoldierInfo copy = data.GetSoldierInfoById(1);
            copy.Attack = 999;
            Assert.Equal(40, data.GetSoldierInfoById(1).Attack);
            Assert.Equal(new Vector3(1.5f, 3f, 0f), copy.AttackPos);
            // GetObjectWay.Find returns the table object itself, the same instance on every call.
            // An unknown id gives null rather than throwing.
            Assert.Same(data.GetSoldierInfoById(1, GetObjectWay.Find), data.GetSoldierInfoById(1, GetObjectWay.Find));
            Assert.Null(data.GetSoldierInfoById(999));

            // Turret soldiers come out in id order, 31 to 35. Upgrade rows are looked up by the
            // new id: 32 upgrades from 31, while 1 has no row and gives null.
            Assert.Equal(new[] { 31, 32, 33, 34, 35 }, data.GetTurretSoldierList().Select(s => s.Id));
            Assert.Equal(31, data.GetSoldierUpgradeInfoById(32).OldSoldierID);
            Assert.Null(data.GetSoldierUpgradeInfoById(1));

            // Config values are converted to the requested type. Unlike the soldier and upgrade
            // lookups, a missing config name or bullet id throws KeyNotFoundException.
            Assert.Equal(180, data.GetConfigDataByName<int>("Game_FightTime"));
            Assert.Throws<KeyNotFoundException>(() => data.GetConfigDataByName<int>("NoSuchKey"));
            Assert.Throws<KeyNotFoundException>(() => data.GetSoldierBulletInfoById(99));
        }

        [Fact]
        public void PositionsAreReadInHundredthsAndTimesInMilliseconds()
        {
            TestWorld.Reset();
            DataManager.Instance.Init();
            // Positions are stored in hundredths and times in milliseconds. The expected FirePos
            // and the FlyTime and ShowDelay values are therefore the stored numbers divided by 100
            // and by 1000.
            var bullet = DataManager.Instance.GetSoldierBulletInfoById(2);
            Assert.Equal(new Vector3(0.8f, -1.5f, 0f), bullet.FirePos);
            Assert.Equal(1.2f, bullet.BulletSize, 4);
            Assert.Equal(0.8f, bullet.FlyTime, 4);
            Assert.Equal(0.4f, bullet.ShowDelay, 4);

            SoldierInfo info = new SoldierInfo();
            // Setting the column parses it at once: 150,80,-20 divided by 100 gives (1.5, 0.8,
            // -0.2).
            info.AttackEffectPos = "150,80,-20";
            Assert.Equal(new Vector3(1.5f, 0.8f, -0.2f), info.AttackPos);
            // The value 0 leaves the point from the previous setting in place. A string with only
            // two parts, such as 1,2, makes the setter throw IndexOutOfRangeException.
            info.AttackEffectPos = "0";
            Assert.Equal(new Vector3(1.5f, 0.8f, -0.2f), info.AttackPos);
            Assert.Throws<IndexOutOfRangeException>(() => info.AttackEffectPos = "1,2");
            // A soldier without the column copies with no attack point.
            Assert.Equal(Vector3.zero, new SoldierInfo(new SoldierInfo()).AttackPos);
        }

        /// <summary>
        /// In this fixture player, troop limits 3 and 4 sum to 7 and dragon knight limits 1 and 2
        /// sum to 3, the totals the online case expects. Its soldier and skill lists are empty but
        /// not null.
        /// </summary>
        private static FightPlayerInfo Player(long id, int team, string name)
        {
            return new FightPlayerInfo
            {
                PlayerID = id, Team = team, PlayerName = name, GuardPosCount = 3, AddGoldNum = 5,
                FightSoldierList = new List<FightSoldierInfo>(), SkillList = new List<SkillInfo>(),
                TroopsLimitCountDic = new Dictionary<int, int> { { 1, 3 }, { 2, 4 } },
                DragonKnightLimitCountDic = new Dictionary<int, int> { { 2, 1 }, { 4, 2 } },
            };
        }

        [Fact]
        public void LocalDataMapsTheAccountToSelfOnceAndParsesSoldiers()
        {
            TestWorld.Reset();
            TestWorld.StartConfig(true);
            DataManager.Instance.Init();
            ScenesData data = new ScenesData();
            // Soldier strings are id,count pairs joined by '|'. So 1,3|2,5 gives three of soldier
            // 1 and five of soldier 2 to Self, and the empty enemy string leaves Enemy with none.
            data.InitLocalScenesData("1,3|2,5", "", 3000, 2000);
            // A second local init is ignored: its 4,1 pairs show up in neither camp's list.
            data.InitLocalScenesData("4,1", "4,1", 1, 1);

            Assert.Equal(new[] { "1x3", "2x5" }, data.GetSoldierInfoListByCamp(BattleCamp.Self).Select(s => s.ID + "x" + s.Count));
            Assert.Empty(data.GetSoldierInfoListByCamp(BattleCamp.Enemy));
            // Local data puts team 1 on Self and team 2 on Enemy. Any other team maps to None, and
            // the Self player is named Player.
            Assert.Equal(BattleCamp.Self, data.GetPlayerCampByTeam(1));
            Assert.Equal(BattleCamp.Enemy, data.GetPlayerCampByTeam(2));
            Assert.Equal(BattleCamp.None, data.GetPlayerCampByTeam(3));
            Assert.Equal("Player", data.GetPlayerInfoByCamp(BattleCamp.Self).PlayerName);

            FightBothSidesData fight = new FightBothSidesData { FightList = new List<FightPlayerInfo> { Player(1, 7, "me"), Player(5, 8, "you") } };
            // Fight data can't be set while local data is in place; the setter throws
            // ArgumentException until Clear. After Clear, the player with id 1 maps to Self
            // through its team 7.
            Assert.Throws<ArgumentException>(() => data.FightData = fight);
            data.Clear();
            data.FightData = fight;
            Assert.Equal(BattleCamp.Self, data.GetPlayerCampByTeam(7));
        }

        [Theory]
        [InlineData(false, 7, 3)]
        [InlineData(true, 0, 0)]
        public void PlayerInfoSumsLimitsOnlyForAnOnlineSelf(bool newPlayer, int troops, int dragons)
        {
            TestWorld.Reset();
            TestWorld.StartConfig(newPlayer);
            ScenesData data = new ScenesData();
            // Self is found by player id 1 even though that player is listed second. When online
            // (newPlayer false), its limits are summed: 3 + 4 = 7 troops and 1 + 2 = 3 dragons. A
            // new player gets 0 and 0.
            data.FightData = new FightBothSidesData { FightList = new List<FightPlayerInfo> { Player(5, 2, "you"), Player(1, 1, "me") } };

            Bow.UI.BattlePlayerInfo self = data.GetPlayerInfoByCamp(BattleCamp.Self);
            Assert.Equal("me", self.PlayerName);
            Assert.Equal(troops, self.TroopsCount);
            Assert.Equal(dragons, self.DragonCount);
            // Repeated calls return the same BattlePlayerInfo object. The Enemy entry's limit
            // dictionary stays null.
            Assert.Same(self, data.GetPlayerInfoByCamp(BattleCamp.Self));
            Assert.Null(data.GetPlayerInfoByCamp(BattleCamp.Enemy).TroopsLimitCountDic);
        }

        [Fact]
        public void GuardsTakeTheFirstFreeSlotOfSelfAndUpgradeFromTheirSource()
        {
            TestWorld.Reset();
            TestWorld.StartConfig(true);
            DataManager.Instance.Init();
            ScenesData data = new ScenesData();
            data.InitLocalScenesData("", "", 1, 1);

            // A team 2 guard takes none of Self's slots, so the first free Self slot is still 0.
            data.AddGuardInfo(new GuardInfo { Team = 2, GuardId = 31, PosIndex = 0 });
            Assert.Equal(0, data.GetGuardPosId(BattleCamp.Self));
            // Guards at slots 0 and 1 make slot 2 the first free one. Placing 34 at slot 1
            // replaces 33 there, so slot 2 stays first free.
            data.AddGuardInfo(new GuardInfo { Team = 1, GuardId = 31, PosIndex = 0 });
            data.AddGuardInfo(new GuardInfo { Team = 1, GuardId = 33, PosIndex = 1 });
            Assert.Equal(2, data.GetGuardPosId(BattleCamp.Self));
            data.AddGuardInfo(new GuardInfo { Team = 1, GuardId = 34, PosIndex = 1 });
            Assert.Equal(2, data.GetGuardPosId(BattleCamp.Self));
            // Guards are looked up by the id they upgrade to. 35 finds guard 34 at slot 1 and 32
            // finds guard 31 at slot 0. No guard on the field upgrades to 34 or 31, so those give
            // null.
            Assert.Null(data.GetBattleGuardInfoById(34));
            Assert.Equal(1, data.GetBattleGuardInfoById(35).PosIndex);
            Assert.Equal(0, data.GetBattleGuardInfoById(32).PosIndex);
            Assert.Null(data.GetBattleGuardInfoById(31));
            // Filling slot 2 moves the first free slot to 3.
            data.AddGuardInfo(new GuardInfo { Team = 1, GuardId = 31, PosIndex = 2 });
            Assert.Equal(3, data.GetGuardPosId(BattleCamp.Self));
        }

        [Fact]
        public void KnightBuffsKeepOnePerTeamAndType()
        {
            TestWorld.Reset();
            ScenesData data = new ScenesData();
            // Buffs are keyed by team, then effect type. The second type-1 buff of team 1 replaces
            // the first, so 20 is kept.
            data.AddKnightBuffInfo(new SoldierEffectSCData { Team = 1, EffectType = 1, ValueCount = 10 });
            data.AddKnightBuffInfo(new SoldierEffectSCData { Team = 1, EffectType = 1, ValueCount = 20 });
            data.AddKnightBuffInfo(new SoldierEffectSCData { Team = 1, EffectType = 2, ValueCount = 30 });
            data.AddKnightBuffInfo(new SoldierEffectSCData { Team = 2, EffectType = 1, ValueCount = 40 });
            Assert.Equal(20, data.GetKnightBuffDicByTeam(1)[1].ValueCount);

            // Removal needs only team and type. It drops team 1's type-1 buff and leaves its type
            // 2 and team 2's buff alone; a team without buffs gives null, not an empty dictionary.
            data.RemoveKnightBuffInfo(new SoldierEffectSCData { Team = 1, EffectType = 1 });
            Assert.Equal(new[] { 2 }, data.GetKnightBuffDicByTeam(1).Keys);
            Assert.Equal(40, data.GetKnightBuffDicByTeam(2)[1].ValueCount);
            Assert.Null(data.GetKnightBuffDicByTeam(3));
        }

        [Theory]
        [InlineData(true, "1,2,3")]
        [InlineData(false, "3,2,1")]
        public void SoldiersSortByDisplayOrder(bool ascending, string order)
        {
            TestWorld.Reset();
            // The list starts out of order and is sorted in place by DisplayOrder, ascending or
            // descending according to the flag.
            var list = new List<FightSoldierInfo> { new FightSoldierInfo { ID = 2, DisplayOrder = 2 }, new FightSoldierInfo { ID = 3, DisplayOrder = 3 }, new FightSoldierInfo { ID = 1, DisplayOrder = 1 } };
            new ScenesData().SortSoldierInfoList(list, ascending);
            Assert.Equal(order, string.Join(",", list.Select(s => s.ID)));
        }
    }
}
