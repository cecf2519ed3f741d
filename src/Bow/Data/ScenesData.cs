/*
 * Holds the state of one battle: which team number belongs to the local player and which to the
 * enemy, each camp's soldier contexts and castle, the local player's guards by position, active
 * effects by team and effect type, and cached player info per camp. Team numbers come from
 * FightData, set by a caller or built locally by InitLocalScenesData, and reach camps through
 * m_campTeam, so that map must be filled before most camp-based lookups, which index it directly.
 * Clear returns soldiers to the pool and empties every map, so the next battle can set FightData
 * again.
 */
using Bow.Solider;
using Bow.UI;
using LuaFramework;
using PublicData;
using PublicData.Player;
using PublicData.SocketData;
using PublicData.SocketData.StoC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bow.Data
{
    /// <summary>
    /// 这是一个数据结合
    /// </summary>
    public class ScenesData
    {
        /// <summary>
        /// Player info per camp is built lazily by GetPlayerInfoByCamp; soldier effects are keyed
        /// first by team, then by effect type.
        /// </summary>
        Dictionary<BattleCamp, Bow.UI.BattlePlayerInfo> m_battlePlayerInfoDic;
        Dictionary<int, Dictionary<int, SoldierEffectSCData>> m_soldierSkillDic;
        public ScenesData()
        {
            m_soldierContextDic = new Dictionary<BattleCamp, List<SoldierContext>>();
            m_castleDic = new Dictionary<BattleCamp, BattleCastleScript>();
            m_campTeam = new Dictionary<BattleCamp, int>();
            m_guardDic = new Dictionary<int, GuardInfo>();
            m_soldierSkillDic = new Dictionary<int, Dictionary<int, SoldierEffectSCData>>();
            m_battlePlayerInfoDic = new Dictionary<BattleCamp, BattlePlayerInfo>();
        }

        public int BattleGold;
        /// <summary>
        /// Returns the cached entry if one exists. Otherwise it builds one from the first FightList
        /// player whose team matches the camp, caches it and returns it. Troop and dragon knight
        /// limit counts are copied only for the local camp and only when the player is not new. If
        /// no player matches, null is returned and nothing is cached, so the next call searches
        /// again. A camp missing from m_campTeam throws KeyNotFoundException.
        /// </summary>
        internal BattlePlayerInfo GetPlayerInfoByCamp(BattleCamp camp)
        {
            BattlePlayerInfo info = null;
            if (m_battlePlayerInfoDic.ContainsKey(camp))
            {
                info = m_battlePlayerInfoDic[camp];
            }
            else
            {
                for (int i = 0; i < m_fightData.FightList.Count; i++)
                {
                    if (m_fightData.FightList[i].Team == m_campTeam[camp])
                    {
                        info = new BattlePlayerInfo();
                        info.PlayerName = m_fightData.FightList[i].PlayerName;
                        info.PlayerHeadId = m_fightData.FightList[i].HeadId;
                        info.CupCount = m_fightData.FightList[i].CupCount;
                        info.AddGoldNum = m_fightData.FightList[i].AddGoldNum;

                        //战报中增加士兵统计
                        if (camp == BattleCamp.Self && ConfigManager.Instance.IsNewPlayer == false)
                        {
                            info.TroopsLimitCountDic = m_fightData.FightList[i].TroopsLimitCountDic;
                            info.DragonKnightLimitCountDic = m_fightData.FightList[i].DragonKnightLimitCountDic;
                        }


                        m_battlePlayerInfoDic.Add(camp, info);
                        break;
                    }
                }
            }
            return info;
        }

        internal void AddGoldNum(int gold)
        {
            BattleGold += gold;
        }

        private FightBothSidesData m_fightData;
        internal void InitLocalScenesData(string selfSoldier, string enemySoldier, int blood, int enemyBlood)
        {
            // An empty camp map means no fight data has been applied since the last Clear, so only
            // then is test data built; otherwise the current battle setup is kept.
            if (m_campTeam.Count == 0)
            {
                SetFightDataTest(selfSoldier, enemySoldier, blood, enemyBlood);
                TransformTeadToCamp();
            }
        }

        public FightBothSidesData FightData
        {
            get { return m_fightData; }
            set
            {
                m_fightData = value;
                // Assigning fight data fills the camp map at once; because that uses
                // Dictionary.Add, assigning a second time without Clear throws ArgumentException.
                TransformTeadToCamp();
            }
        }

        /// <summary>
        /// Maps the player whose id equals the account id to Self and every other player to Enemy.
        /// For account 1001 with players (1001, team 2) and (77, team 1), Self becomes 2 and Enemy
        /// 1. A second non-local player would make Add throw on the duplicate Enemy key.
        /// </summary>
        private void TransformTeadToCamp()
        {
            for (int i = 0; i < m_fightData.FightList.Count; i++)
            {
                if (m_fightData.FightList[i].PlayerID == ConfigManager.Instance.AccountID)
                {
                    m_campTeam.Add(BattleCamp.Self, m_fightData.FightList[i].Team);
                }
                else
                {
                    m_campTeam.Add(BattleCamp.Enemy, m_fightData.FightList[i].Team);
                }
            }
        }

        public List<FightSoldierInfo> GetSoldierInfoListByCamp(BattleCamp camp)
        {
            // Gathers the soldiers of every player on the camp's team into a new list; the
            // FightSoldierInfo objects in it are the ones held in the fight data.
            List<FightSoldierInfo> fightSoldierInfoList = new List<FightSoldierInfo>();
            for (int i = 0; i < m_fightData.FightList.Count; i++)
            {
                if (m_fightData.FightList[i].Team == m_campTeam[camp])
                {
                    fightSoldierInfoList.AddRange(m_fightData.FightList[i].FightSoldierList);
                }
            }
            return fightSoldierInfoList;
        }

        public void SortSoldierInfoList(List<FightSoldierInfo> infoList, bool ascending)
        {
            // Sorts in place by DisplayOrder, and the descending case negates the comparison.
            // List.Sort is not stable, so entries with equal order may change places.
            infoList.Sort(delegate (FightSoldierInfo a, FightSoldierInfo b)
            {
                if (!ascending)
                {
                    return -a.DisplayOrder.CompareTo(b.DisplayOrder);
                }
                return a.DisplayOrder.CompareTo(b.DisplayOrder);
            });
        }

        /// <summary>
        /// Returns the first matching player's own SkillList, not a copy, or null when no player
        /// has that team.
        /// </summary>
        public List<SkillInfo> GetSkillListByCamp(BattleCamp camp)
        {
            for (int i = 0; i < m_fightData.FightList.Count; i++)
            {
                if (m_fightData.FightList[i].Team == m_campTeam[camp])
                {
                    return m_fightData.FightList[i].SkillList;
                }
            }
            return null;
        }

        internal SkillInfo GetSkillByTeamAndId(int team, int id)
        {
            // Turns the team into a camp first. An unknown team gives BattleCamp.None, which is
            // not in the camp map, so GetSkillListByCamp throws for it.
            List<SkillInfo> skillInfoList = GetSkillListByCamp(GetPlayerCampByTeam(team));
            for (int i = 0; i < skillInfoList.Count; i++)
            {
                if (skillInfoList[i].ID == id)
                {
                    return skillInfoList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 根据Team获取活体所属的阵营
        /// </summary>
        internal BattleCamp GetPlayerCampByTeam(int team)
        {
            // Reverse lookup over the mapped camps; BattleCamp.None means the team was never
            // mapped.
            foreach (var pair in m_campTeam)
            {
                if (pair.Value ==  team)
                {
                    return pair.Key;
                }
            }
            return BattleCamp.None;
        }

        /// <summary>
        /// 阵营对应的士兵列表
        /// </summary>
        Dictionary<BattleCamp, List<SoldierContext>> m_soldierContextDic;
        internal void AddSoldierContext(BattleCamp camp, SoldierContext context)
        {
            // The list is created on first use, and a context already in it is not added again.
            if (!m_soldierContextDic.ContainsKey(camp))
            {
                m_soldierContextDic[camp] = new List<SoldierContext>();
            }
            if (!m_soldierContextDic[camp].Contains(context))
            {
                m_soldierContextDic[camp].Add(context);
            }
        }
        /// <summary>
        /// 阵营 与城堡的关系
        /// </summary>
        Dictionary<BattleCamp, BattleCastleScript> m_castleDic;
        internal void AddCastleScript(BattleCamp camp, BattleCastleScript castle)
        {
            // Add throws if the camp already has a castle, so each camp's castle is registered
            // once between Clear calls.
            m_castleDic.Add(camp, castle);
        }

        internal SoldierContext GetSoldierContextByLivingId(int livingId)
        {
            // Searches each camp's list in turn and returns the first context with that living id,
            // or null.
            foreach (var pair in m_soldierContextDic)
            {
                List<SoldierContext> contextList = pair.Value;
                for (int i = 0; i < contextList.Count; i++)
                {
                    if (livingId == contextList[i].LivingId)
                    {
                        return contextList[i];
                    }
                }
            }
            return null;
        }
        /// 玩家阵营
        Dictionary<BattleCamp, int> m_campTeam;
        internal List<SoldierContext> GetSoldierContextByCamp(int team, BattleCamp battleCamp = BattleCamp.None)
        {
            // An explicit camp takes precedence and the team is then ignored; otherwise the camp
            // comes from the team. The list returned is the stored one, so a caller that changes
            // it changes this state.
            BattleCamp camp = battleCamp;
            if (camp == BattleCamp.None)
            {
                camp = GetPlayerCampByTeam(team);
            }
            if (camp != BattleCamp.None && m_soldierContextDic.ContainsKey(camp))
            {
                return m_soldierContextDic[camp];
            }
            Debug.Log("team出了问题：" + team);
            return null;
        }

        internal BattleCastleScript GetCastleScriptByTeam(int team, BattleCamp camp = BattleCamp.None)
        {
            // Same camp resolution as above; an unmapped team gives None and normally no castle,
            // so null.
            if (camp == BattleCamp.None)
            {
                camp = GetPlayerCampByTeam(team);
            }
            if (m_castleDic.ContainsKey(camp))
            {
                return m_castleDic[camp];
            }
            return null;
        }

        internal void RemoveSoldierContext(SoldierContext context)
        {
            // Finds the list through the context's own Camp, so a context whose Camp changed after
            // it was added is not found.
            if (m_soldierContextDic.ContainsKey(context.Camp) && m_soldierContextDic[context.Camp].Contains(context))
            {
                m_soldierContextDic[context.Camp].Remove(context);
            }
        }

        Dictionary<int, GuardInfo> m_guardDic;
        internal void AddGuardInfo(GuardInfo info)
        {
            // Only guards of the local team are tracked, keyed by position index; a later guard at
            // the same position replaces the earlier one.
            if (m_campTeam[BattleCamp.Self] == info.Team)
            {
                if (!m_guardDic.ContainsKey(info.PosIndex))
                {
                    m_guardDic.Add(info.PosIndex, info);
                }
                else
                {
                    m_guardDic[info.PosIndex] = info;
                }
            }
        }

        internal void RemoveGuardInfo(int id, int livingId)
        {
            if (GetSoldierContextByLivingId(livingId).Camp == BattleCamp.Self)
            {
                // Removes the first guard with the given id. The loop must break after Remove,
                // because changing a dictionary invalidates the running foreach enumerator.
                foreach (var pair in m_guardDic)
                {
                    if (pair.Value.GuardId == id)
                    {
                        m_guardDic.Remove(pair.Key);
                        break;
                    }
                }
            }
        }

        internal GuardInfo GetBattleGuardInfoById(int id)
        {
            // Treats id as an upgraded soldier id and finds the guard holding the soldier it was
            // upgraded from; when OldSoldierID is not positive, null is returned without a search.
            int oldId = DataManager.Instance.GetSoldierUpgradeInfoById(id).OldSoldierID;
            if (oldId > 0)
            {
                foreach (var pair in m_guardDic)
                {
                    if (pair.Value.GuardId == oldId)
                    {
                        return pair.Value;
                    }
                }
            }
            return null;
        }


        internal int GetGuardPosCount(BattleCamp camp)
        {
            // Reads the guard slot count from the first player on the camp's team, or 0 when none
            // matches.
            for (int i = 0; i < m_fightData.FightList.Count; i++)
            {
                if (m_fightData.FightList[i].Team == m_campTeam[camp])
                {
                    return m_fightData.FightList[i].GuardPosCount;
                }
            }
            return 0;
        }

        internal int GetGuardPosId(BattleCamp camp)
        {
            // Finds the lowest free guard position by walking indexes up from 0. With 3 slots and
            // guards at 0 and 1 it returns 2; with guards at 0, 1 and 2 it returns 3; with only
            // position 1 taken it returns 0. The occupied set is the local player's guard map
            // whatever camp is passed; the camp only picks the slot count.
            int guardCount = 0;
            for (int i = 0; i < m_fightData.FightList.Count; i++)
            {
                if (m_fightData.FightList[i].Team == m_campTeam[camp])
                {
                    for (int j = 0; j < m_fightData.FightList[i].GuardPosCount; j++)
                    {
                        if (m_guardDic.ContainsKey(j))
                        {
                            guardCount = j + 1;
                        }
                        else
                        {
                            guardCount = j;
                            break;
                        }
                    }
                    if (guardCount > m_fightData.FightList[i].GuardPosCount)
                    {
                        guardCount = -1;
                    }
                    break;
                }
            }
            return guardCount;
        }

        internal void AddKnightBuffInfo(SoldierEffectSCData data)
        {
            // Keeps one record per team and effect type; a new record for the same pair replaces
            // the old one.
            if (!m_soldierSkillDic.ContainsKey(data.Team))
            {
                Dictionary<int, SoldierEffectSCData> dataDic = new Dictionary<int, SoldierEffectSCData>();
                dataDic.Add(data.EffectType, data);
                m_soldierSkillDic.Add(data.Team, dataDic);

            }
            else if (!m_soldierSkillDic[data.Team].ContainsKey(data.EffectType))
            {
                m_soldierSkillDic[data.Team].Add(data.EffectType, data);
            }
            else
            {
                m_soldierSkillDic[data.Team][data.EffectType] = data;
            }
        }

        internal void RemoveKnightBuffInfo(SoldierEffectSCData data)
        {
            // Removes only the effect entry; the team's inner dictionary stays, even when empty.
            if (m_soldierSkillDic.ContainsKey(data.Team) && m_soldierSkillDic[data.Team].ContainsKey(data.EffectType))
            {
                m_soldierSkillDic[data.Team].Remove(data.EffectType);
            }
        }

        internal Dictionary<int, SoldierEffectSCData> GetKnightBuffDicByTeam(int team)
        {
            // Returns the stored inner dictionary, not a copy, or null for a team with no effects.
            if (m_soldierSkillDic.ContainsKey(team))
            {
                return m_soldierSkillDic[team];
            }
            return null;
        }

        private void ClearSoldier()
        {
            foreach (var pair in m_soldierContextDic)
            {
                List<SoldierContext> contextList = pair.Value;
                for (int i = 0; i < contextList.Count; i++)
                {
                    // Each soldier's blood display is destroyed before its object is handed back
                    // to the pool.
                    contextList[i].DestroyBlood();
                    ObjectPoolManager.Instance.PoolDestroy(contextList[i].gameObject, false);
                }
            }
            m_soldierContextDic.Clear();
        }

        internal void Clear()
        {
            // m_fightData is not reset, but the camp map is, so InitLocalScenesData and the
            // FightData setter both work again after this.
            BattleGold = 0;
            ClearSoldier();
            m_campTeam.Clear();
            m_castleDic.Clear();
            m_guardDic.Clear();
            m_soldierSkillDic.Clear();
            m_battlePlayerInfoDic.Clear();
        }

        private void SetFightDataTest(string selfSoldier, string enemySoldier, int blood, int enemyBlood)
        {
            m_fightData = new FightBothSidesData();
            m_fightData.GameType = GameType.NormalFight.GetHashCode();
            m_fightData.GameID = 1;
            m_fightData.FightList = new List<FightPlayerInfo>();
            // The local player gets the account id and team 1 and the enemy gets the next id and
            // team 2, so TransformTeadToCamp maps Self to 1 and Enemy to 2.
            SetFightInfoTest(1, ConfigManager.Instance.AccountID, blood, selfSoldier);
            SetFightInfoTest(2, ConfigManager.Instance.AccountID + 1, enemyBlood, enemySoldier);
        }

        private void SetFightInfoTest(int team, long id, int blood, string soldier)
        {
            FightPlayerInfo info = new FightPlayerInfo();
            info.PlayerID = id;
            info.Blood = blood;
            info.Team = team;
            info.HostLevel = 1;
            info.GuardPosCount = 3;
            info.HeadId = team;
            info.PlayerName = team == 1 ? "Player" : "Rebels";
            info.FightSoldierList = new List<FightSoldierInfo>();
            // The soldier string is id,count pairs joined by vertical bars: 101,3|102,5 gives
            // soldier 101 with 3 and soldier 102 with 5. An empty string gives no soldiers; a
            // non-numeric part makes Convert.ToInt32 throw FormatException, and a pair without a
            // count throws IndexOutOfRangeException.
            if (soldier != string.Empty)
            {
                string[] soldierArray = soldier.Split('|');
                for (int i = 0; i < soldierArray.Length; i++)
                {
                    string[] idInfo = soldierArray[i].Split(',');
                    FightSoldierInfo fightInfo = new FightSoldierInfo();
                    fightInfo.ID = Convert.ToInt32(idInfo[0]);
                    fightInfo.Count = Convert.ToInt32(idInfo[1]);
                    info.FightSoldierList.Add(fightInfo);
                }
            }
            info.SkillList = new List<SkillInfo>();
            // Each test player gets the same single skill, id 1.
            info.SkillList.Add(SetSkillInfoTest(1, "Battle_SkillFire", "Fire"));
            m_fightData.FightList.Add(info);
        }

        private FightSoldierInfo SetSoldierInfoTest(int id)
        {
            // Builds a soldier entry with a fixed count of 3.
            FightSoldierInfo info = new FightSoldierInfo();
            info.ID = id;
            info.Count = 3;
            return info;
        }

        private SkillInfo SetSkillInfoTest(int id, string iconName, string animationName)
        {
            SkillInfo info = new SkillInfo();
            info.ID = id;
            // The cost comes from DataManager's skill table, so skill id 1 must exist there or the
            // dictionary indexer throws.
            info.CostPower = DataManager.Instance.GetSkillDic()[id].CostPower;
            info.IconName = iconName;
            info.AnimationName = animationName;
            info.HeadSkillEffectName = "Effect/HeadSkillFireEffect";
            return info;
        }
    }
}
