/*
 * Rebuilds the client's battle state from a reconnect packet that arrives as a Lua table.
 * HandleFightPkgFromLua first turns the whole table into a ReconnectSCData, using one Transfer
 * helper per nested record. It then hands each part to an Update or Create step that writes into
 * the scene data, BattleScenes and the battle UI. Soldiers and guards are matched by LivingId, so
 * only missing ones are created, while soldiers already present just get their current blood
 * synced. After the units come walk/stop state, remaining soldier counts, the production queue,
 * and finally castle blood, gold, anger, box count and the fight timer.
 */
using LuaInterface;
using PublicData.Player;
using System;
using System.Collections.Generic;
using UnityEngine;
using Bow.Solider;
using Bow.Data;
using Bow.UI;
using Bow.Scene;
using PublicData.SocketData.StoC;
using Bow.Audio;
using PublicData.SocketData;
using Bow.Skill;
using PublicData.SocketData.StoC.Fight;
using Bow.Network;

namespace Bow.Network
{
    /// <summary>
    /// Stateless handler: it keeps no fields, so each reconnect packet is applied from its own
    /// table alone.
    /// </summary>
    public class ReconnectInfoAttribute : PackageTypeAttribute
    {
        public ReconnectInfoAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            // All parsing finishes before any state changes, so a table that fails to parse stops
            // the handler before anything is applied.
            ReconnectSCData data = TransferLuaTableToSCData(luaTable);

            // Effects are stored before soldiers are created, so the buff info is already in the
            // scene data when each new soldier gets its buff icon.
            UpdateEffectInfo(data.EffectList);
            CreateFightSoldier(data.SoldierList);
            CreateFightGuard(data.GuardList);
            // Walk/stop state is applied after both creation steps; a soldier whose LivingId is
            // not found at this point is skipped.
            UpdateWalkStopState(data.WalkSoldierList);
            UpdateSoldierCount(data.UseSoldierCountList);

            UpdateSoldierWaitingData(data.WaitInfo);

            GUIManager.Instance.BattleUI.UpdateCastleBloodByReconnect(data.Blood, BattleCamp.Self);
            GUIManager.Instance.BattleUI.UpdateCastleBloodByReconnect(data.EnemyBlood, BattleCamp.Enemy);
            // Gold is assigned outright rather than through AddGoldNum as in the death and
            // guard-refund handlers, so the snapshot value replaces whatever the client held.
            ScenesManager.Instance.ScenesData.BattleGold = data.Gold;
            GUIManager.Instance.BattleUI.SetGoldNumText();

            // Power goes through the same UpdateAnger call with 1 that SoldierDiedAttribute uses,
            // followed here by a refresh of the anger sprite on the view.
            GUIManager.Instance.BattleUI.UpdateAnger(data.Power, 1);
            GUIManager.Instance.BattleUI.uiView.UpdateAngerSprite();
            GUIManager.Instance.BattleUI.uiView.SetAwardNumText(data.BoxCount);
            // The server's remaining time restarts the fight clock, as the last step once every
            // other part is in place.
            GUIManager.Instance.BattleUI.StartFightTime(data.GameRemainTime);
        }

        /// <summary>
        /// 解析LUA传送过来的数据包
        /// </summary>
        private ReconnectSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            // Every list key must hold a Lua table: `as LuaTable` yields null for a missing or
            // non-table value, and the following ToArray or indexer call then throws. An empty
            // table gives an empty list, so none of the lists in the result is null.
            ReconnectSCData data = new ReconnectSCData();
            data.SoldierList = new List<CreateSoldierSCData>();
            // Each element of ToArray is expected to be a nested table; a non-table element
            // reaches its Transfer helper as null.
            object[] soldierTable = (luaTable["SoldierList"] as LuaTable).ToArray();

            for (int i = 0; i < soldierTable.Length; i++)
            {
                CreateSoldierSCData soldierData = TransferCreateSoldierData(soldierTable[i] as LuaTable);
                data.SoldierList.Add(soldierData);
            }

            data.WalkSoldierList = new List<SoldierWalkStopSCData>();
            object[] walkSoldierTable = (luaTable["WalkSoldierList"] as LuaTable).ToArray();

            for (int i = 0; i < walkSoldierTable.Length; i++)
            {
                SoldierWalkStopSCData walkData = TransferWalkSoldierData(walkSoldierTable[i] as LuaTable);
                data.WalkSoldierList.Add(walkData);
            }

            data.GuardList = new List<CreateGuardSCData>();
            object[] guardTable = (luaTable["GuardList"] as LuaTable).ToArray();
            for (int i = 0; i < guardTable.Length; i++)
            {
                CreateGuardSCData guardData = TransferGuardData(guardTable[i] as LuaTable);
                data.GuardList.Add(guardData);
            }

            data.EffectList = new List<SoldierEffectSCData>();

            object[] effectTable = (luaTable["EffectList"] as LuaTable).ToArray();
            for (int i = 0; i < effectTable.Length; i++)
            {
                SoldierEffectSCData effectData = TransferEffectData(effectTable[i] as LuaTable);
                data.EffectList.Add(effectData);
            }

            data.WaitInfo = TransferWaitInfoData(luaTable["WaitInfo"] as LuaTable);

            // Entries are {ID, Count} tables collected into a dictionary, so a repeated ID makes
            // Dictionary.Add throw. Example: {{ID=3,Count=2},{ID=5,Count=0}} yields 3→2 and 5→0.
            data.UseSoldierCountList = new Dictionary<int, int>();
            object[] soldierCountTable = (luaTable["UseSoldierCountList"] as LuaTable).ToArray();
            for (int i = 0; i < soldierCountTable.Length; i++)
            {
                LuaTable countTable = soldierCountTable[i] as LuaTable;
                data.UseSoldierCountList.Add(Convert.ToInt32(countTable["ID"]), Convert.ToInt32(countTable["Count"]));
            }
            // Scalars go through Convert.ToInt32, so a missing key (null) becomes 0 and a
            // fractional number is rounded to the nearest integer, halves to even (2.5 gives 2).
            data.Blood = Convert.ToInt32(luaTable["Blood"]);
            data.EnemyBlood = Convert.ToInt32(luaTable["EnemyBlood"]);
            data.Gold = Convert.ToInt32(luaTable["Gold"]);
            data.Power = Convert.ToInt32(luaTable["Power"]);
            data.BoxCount = Convert.ToInt32(luaTable["BoxCount"]);
            data.GameRemainTime = Convert.ToInt32(luaTable["GameRemainTime"]);

            return data;
        }

        /// <summary>
        /// FirstID pairs with WaitTime, while WaitList holds plain ids rather than tables, so each
        /// of its elements is converted directly.
        /// </summary>
        private SoldierWatingData TransferWaitInfoData(LuaTable luaTable)
        {
            SoldierWatingData data = new SoldierWatingData();
            data.FirstID = Convert.ToInt32(luaTable["FirstID"]);
            data.WaitTime = Convert.ToInt32(luaTable["WaitTime"]);

            data.WaitList = new List<int>();
            object[] waitList = (luaTable["WaitList"] as LuaTable).ToArray();
            for (int i = 0; i < waitList.Length; i++)
            {
                data.WaitList.Add(Convert.ToInt32(waitList[i]));
            }
            return data;
        }

        private SoldierEffectSCData TransferEffectData(LuaTable luaTable)
        {
            SoldierEffectSCData data = new SoldierEffectSCData();
            data.EffectType = Convert.ToInt32(luaTable["EffectType"]);
            data.ValueCount = Convert.ToInt32(luaTable["ValueCount"]);
            data.Team = Convert.ToInt32(luaTable["Team"]);
            // The direct unboxing cast needs a Lua boolean; nil or a number throws
            // InvalidCastException, unlike the Convert.ToBoolean used for IsMagicKill in
            // SoldierDiedAttribute.
            data.IsAdd = (bool)luaTable["IsAdd"];
            data.AddType = (EffectAddValueType)Convert.ToInt32(luaTable["AddType"]);
            return data;
        }

        /// <summary>
        /// Guard records carry PosIndex for placement and, unlike soldier records, no CurrentBlood.
        /// </summary>
        private CreateGuardSCData TransferGuardData(LuaTable luaTable)
        {
            CreateGuardSCData data = new CreateGuardSCData();
            data.Type = (SoldierType)Convert.ToInt32(luaTable["Type"]);
            data.Id = Convert.ToInt32(luaTable["Id"]);
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.Team = Convert.ToInt32(luaTable["Team"]);
            data.PosIndex = Convert.ToInt32(luaTable["PosIndex"]);
            data.Attack = Convert.ToInt32(luaTable["Attack"]);
            data.Defence = Convert.ToInt32(luaTable["Defence"]);
            data.Blood = Convert.ToInt32(luaTable["Blood"]);
            return data;
        }

        private SoldierWalkStopSCData TransferWalkSoldierData(LuaTable luaTable)
        {
            SoldierWalkStopSCData data = new SoldierWalkStopSCData();
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.Speed = Convert.ToInt32(luaTable["Speed"]);
            // OffX stays a double here and is narrowed to float only when applied to the soldier.
            data.OffX = Convert.ToDouble(luaTable["OffX"]);
            data.WalkFlag = (SoldierWalkFlagType)Convert.ToInt32(luaTable["WalkFlag"]);
            return data;
        }

        /// <summary>
        /// Both Blood and CurrentBlood are kept so CreateFightSoldier can rebuild a soldier that
        /// was already wounded.
        /// </summary>
        private CreateSoldierSCData TransferCreateSoldierData(LuaTable luaTable)
        {
            CreateSoldierSCData data = new CreateSoldierSCData();

            data.Type = (SoldierType)Convert.ToInt32(luaTable["Type"]);
            data.Id = Convert.ToInt32(luaTable["Id"]);
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.Team = Convert.ToInt32(luaTable["Team"]);
            data.Attack = Convert.ToInt32(luaTable["Attack"]);
            data.Defence = Convert.ToInt32(luaTable["Defence"]);
            data.Blood = Convert.ToInt32(luaTable["Blood"]);
            data.CurrentBlood = Convert.ToInt32(luaTable["CurrentBlood"]);
            return data;
        }

        private void UpdateSoldierWaitingData(SoldierWatingData data)
        {
            /**士兵等待列表*/
            if (data.FirstID != 0)
            {
                // A FirstID of 0 adds no entry for it; otherwise it is added with the server's
                // WaitTime, while each WaitList entry below gets its full ReadyTime from the
                // soldier config. Example: FirstID 5, WaitTime 3, WaitList [7, 7] adds item 5 with
                // 3, then two items 7, each with soldier 7's ReadyTime, in that order.
                SoldierInfo sInfo = DataManager.Instance.GetSoldierInfoById(data.FirstID, GetObjectWay.Find);
                GUIManager.Instance.BattleUI.AddSoldierCreateListItem(data.WaitTime, sInfo);
            }

            if (data.WaitList != null)
            {
                for (int i = 0; i < data.WaitList.Count; i++)
                {
                    SoldierInfo sInfo = DataManager.Instance.GetSoldierInfoById(data.WaitList[i], GetObjectWay.Find);
                    GUIManager.Instance.BattleUI.AddSoldierCreateListItem(sInfo.ReadyTime, sInfo);
                }
            }
        }



        /// <summary>
        /// Each entry maps a soldier id to a count, and that same count is passed to both
        /// UpdateSoldierLeaveNum and AddSoldierLimitCount.
        /// </summary>
        private void UpdateSoldierCount(Dictionary<int, int> soldierCounts)
        {
            if (soldierCounts == null)
                return;
            foreach (KeyValuePair<int, int> item in soldierCounts)
            {
                SoldierInfo info = DataManager.Instance.GetSoldierInfoById(item.Key, GetObjectWay.Find);
                // The global:: qualified cast names the PublicData.Player.SoldierType enum
                // explicitly for the int stored in SoldierInfo.
                GUIManager.Instance.BattleUI.UpdateSoldierLeaveNum((global::PublicData.Player.SoldierType)info.SoldierType, info.Id, item.Value);

                GUIManager.Instance.BattleUI.AddSoldierLimitCount((global::PublicData.Player.SoldierType)info.SoldierType, info.KindType, item.Value);
            }
        }

        /// <summary>
        /// Unlike SoldierWalkStopAttribute, every soldier found is first snapped to OffX whatever
        /// its flag, including one that is attacking.
        /// </summary>
        private void UpdateWalkStopState(List<SoldierWalkStopSCData> list)
        {
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                SoldierWalkStopSCData data = list[i];
                SoldierContext soldier = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingId);
                if (null != soldier)
                {
                    soldier.SetSoldierToTargetPos((float)data.OffX);
                    // Walk drops current targets and applies the server speed before walking;
                    // flags other than Walk or Stop leave only the position change.
                    if (data.WalkFlag == SoldierWalkFlagType.Walk)           //行走标记
                    {
                        soldier.EnemyList.Clear();
                        soldier.Info.Speed = data.Speed;
                        soldier.Walk();
                    }
                    else if (data.WalkFlag == SoldierWalkFlagType.Stop)
                    {
                        // On Stop, archers always drop targets and idle; other types idle only
                        // when not attacking, so an attack in progress keeps running.
                        if (soldier.Info.SoldierType == (int)SoldierType.Archer)
                        {
                            soldier.EnemyList.Clear();
                            soldier.Idle();
                        }
                        else
                        {
                            if (soldier.CurrentAction != SoldierAction.Attack)
                                soldier.Idle();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only guards whose LivingId is not already in the scene are created; an existing guard is
        /// left as it is, with no blood sync of the kind soldiers get.
        /// </summary>
        private void CreateFightGuard(List<CreateGuardSCData> list)
        {
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                CreateGuardSCData data = list[i];

                SoldierContext guard = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingId);
                if (guard == null)
                {
                    // GuardInfo carries team, ids and slot position, while the SoldierInfo below
                    // carries the combat stats; AddGuard takes both.
                    GuardInfo guardInfo = new GuardInfo();
                    guardInfo.Team = data.Team;
                    guardInfo.GuardId = data.Id;
                    guardInfo.LivingId = data.LivingId;
                    guardInfo.PosIndex = data.PosIndex;
                    // The SoldierInfo from GetObjectWay.Create is given the snapshot's attack,
                    // defence, full blood and LivingId before AddGuard.
                    SoldierInfo info = DataManager.Instance.GetSoldierInfoById(data.Id, GetObjectWay.Create);
                    info.Attack = data.Attack;
                    info.Defense = data.Defence;
                    info.Blood = data.Blood;
                    info.LivingId = data.LivingId;
                    BattleScenes.Instance.AddGuard(guardInfo, info);
                }
            }
        }

        /// <summary>
        /// Every entry is passed to AddKnightBuffInfo whatever its IsAdd value; only
        /// SoldierEffectSkillAttribute uses IsAdd to choose removal.
        /// </summary>
        private void UpdateEffectInfo(List<SoldierEffectSCData> list)
        {
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                ScenesManager.Instance.ScenesData.AddKnightBuffInfo(list[i]);
            }
        }

        private void CreateFightSoldier(List<CreateSoldierSCData> list)
        {
            if (list == null)
                return;

            for (int i = 0; i < list.Count; i++)
            {
                CreateSoldierSCData data = list[i];

                SoldierContext soldier = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingId);
                if (soldier == null)
                {
                    // A missing config for data.Id logs that id and skips this soldier, and the
                    // rest of the list is still processed.
                    SoldierInfo info = DataManager.Instance.GetSoldierInfoById(data.Id, GetObjectWay.Create);
                    if (info != null)
                    {
                        // Base and current attack and defence both start at the snapshot values.
                        info.Attack = data.Attack;
                        info.BaseAttack = data.Attack;
                        info.Defense = data.Defence;
                        info.BaseDefense = data.Defence;
                        info.LivingId = data.LivingId;

                        // AddSoldier returns the new context, used below to set current blood; the
                        // buff icon is added right after, once the soldier exists.
                        soldier = BattleScenes.Instance.AddSoldier(data.Team, info);
                        SoldierSkillManager.Instance.AddKnightBuffIconOnSoldier(data.Team, data.LivingId);
                        // Blood becomes the larger of Blood and CurrentBlood while BaseBlood stays
                        // at Blood. Example: Blood 100, CurrentBlood 120 gives Blood 120,
                        // BaseBlood 100, current 120; Blood 100, CurrentBlood 40 gives Blood 100,
                        // current 40.
                        info.Blood = data.Blood < data.CurrentBlood ? data.CurrentBlood : data.Blood;
                        info.BaseBlood = data.Blood;
                        soldier.SetCurrentBlood(data.CurrentBlood);
                    }
                    else
                    {
                        Debug.LogError("没找到要创建的这个兵!" + data.Id);
                    }
                }
                else
                {
                    // A soldier already present only has its current blood synced; its stats,
                    // position and buffs are left as they are.
                    soldier.SetCurrentBlood(data.CurrentBlood);
                }
            }
        }
    }
}
