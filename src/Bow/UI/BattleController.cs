/*
 * Drives the battle HUD. It reads the self-camp player data from the scene, fills the view with
 * soldier buttons, skills and remaining counts, and then keeps the model counters and the view in
 * step as soldiers are queued, spawned and levelled. InitView caches m_selfBattleInfo, which the
 * limit, cap and gold methods read. Spawn requests arrive through the AddSOLDIERBYTYPE global
 * event, registered in InitEventHandler and removed in Release. Guards go to AddGuard, while other
 * soldiers join a queue of at most five whose head drives the progress bar. In new-player mode the
 * limits are fixed and no gold is charged, and soldiers and guards are created locally instead of
 * through the server.
 */
using Bow.Animations;
using Bow.Audio;
using Bow.Data;
using Bow.Event;
using Bow.Network;
using Bow.Scene;
using Bow.UI.Interface;
using Bow.Util;
using LuaFramework;
using PublicData.SocketData.CtoS.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bow.UI
{
    public class BattleController : UIController<BattleModel, BattleView>
    {
        /// <summary>
        /// Cached in InitView; the limit lookups, the count caps and the per-tick gold all read it,
        /// so those methods depend on InitView having run.
        /// </summary>
        private BattlePlayerInfo m_selfBattleInfo;
        public BattleController():base()
        {
            sPrefabName = PrefabsName.BattleView;
        }
        /// <summary>
        /// SetCreateBtnInfo must run before the loop, because it fills SoldierCountDic through
        /// SetSoldierCountInfo. For land and dragon the total passed is the player's cap, and
        /// otherwise the dictionary value. For example, TroopsCount 12 and a land count of 8 pass
        /// 12 as the total and 8 as the button text.
        /// </summary>
        protected override void InitView()
        {
            this.model.FightFlag = true;
            m_selfBattleInfo = ScenesManager.Instance.ScenesData.GetPlayerInfoByCamp(BattleCamp.Self);
            //View
            view.Init();
            SetCreateBtnInfo();
            SetSkillInfo();
            foreach(KeyValuePair<PublicData.Player.SoldierType, int> kvp in model.SoldierCountDic)
            {
                if(kvp.Key== PublicData.Player.SoldierType.LAND_SOLDIER)
                {
                    view.SetSoldierLeaveTotalNum(kvp.Key, m_selfBattleInfo.TroopsCount);
                }
                else if(kvp.Key== PublicData.Player.SoldierType.DragonKnight)
                {
                    view.SetSoldierLeaveTotalNum(kvp.Key, m_selfBattleInfo.DragonCount);
                }
                else
                {
                    view.SetSoldierLeaveTotalNum(kvp.Key, kvp.Value);
                }
                
                view.UpdateBtnLeaveNumText(kvp.Key, kvp.Value);
            }
            Task task = new Task(StartGame());

        }

        /// <summary>
        /// Waits 2 seconds and attaches the camera mover. For regular players it then waits 3 more
        /// seconds and starts the clock with the Game_FightTime config value, so the clock begins
        /// about 5 seconds after InitView. New players get no clock from here.
        /// </summary>
        System.Collections.IEnumerator StartGame()
        {
            yield return new WaitForSeconds(2.0f);
            Util.AppConfig.GameCamera.gameObject.AddComponent<BattleCameraMove>();
            //计时开始
            if (!ConfigManager.Instance.IsNewPlayer)
            {
                yield return new WaitForSeconds(3.0f);
                StartFightTime(DataManager.Instance.GetConfigDataByName<int>("Game_FightTime"));
            }
        }
        protected override void InitEventHandler()
        {
            vp_GlobalEvent<SoldierInfo>.Register(EventName.AddSOLDIERBYTYPE, OnAddSoldierByTypeHandle);
        }
        /// <summary>
        /// PerTimeFunction is the per-tick callback; each tick adds AddGoldNum to the battle gold
        /// and refreshes the gold text.
        /// </summary>
        internal void StartFightTime(int totalTime)
        {
            view.StartFightTimeCountDown(totalTime, PerTimeFunction);
        }
        private void PerTimeFunction()
        {
            ScenesManager.Instance.ScenesData.AddGoldNum(m_selfBattleInfo.AddGoldNum);
            SetGoldNumText();
        }
        internal void StopFightTime()
        {
            // Does nothing when there is no view, so this can be called whether or not the view
            // exists.
            if (view != null)
            {
                view.StopFightTimeCountDown();
            }
        }
        //设置技能信息
        private void SetSkillInfo()
        {
            // A null or empty list shows the skill lock and sets SkillCount to 0; otherwise the
            // skill buttons are created and the lock is hidden.
            var skillList = ScenesManager.Instance.ScenesData.GetSkillListByCamp(BattleCamp.Self);
            if (skillList != null && skillList.Count > 0)
            {
                model.SkillCount = skillList.Count;
                view.SetSkillLockActive(false);
                view.CreatSkillBtn(skillList);

            }
            else
            {
                model.SkillCount = 0;
                view.SetSkillLockActive(true);
            }
        }

        //设置可供购买的兵种信息
        private void SetCreateBtnInfo()
        {
            List<PublicData.Player.FightSoldierInfo> fightSoldierList = ScenesManager.Instance.ScenesData.GetSoldierInfoListByCamp(BattleCamp.Self);
            // Buttons are created in list order after SortSoldierInfoList has run on this list.
            ScenesManager.Instance.ScenesData.SortSoldierInfoList(fightSoldierList, true);
            PublicData.Player.SoldierType currentSoldierType= PublicData.Player.SoldierType.LAND_SOLDIER;
            for (int i = 0; i < fightSoldierList.Count; i++)
            {
                SoldierInfo soldierInfo = DataManager.Instance.GetSoldierInfoById(fightSoldierList[i].ID);
                // The count comes from the battle list, not from the config entry.
                soldierInfo.Count = fightSoldierList[i].Count;
                //获取多少个兵种召唤信息
                int limitCount = GetLimitCount(soldierInfo.SoldierType, soldierInfo.KindType.GetHashCode());
                // A limit of 0 creates no button and adds no count entry; only a log line is
                // written.
                if (limitCount > 0)
                {
                    currentSoldierType = (PublicData.Player.SoldierType)soldierInfo.SoldierType;
                    // Air soldiers are counted under DragonKnight, so both share one
                    // SoldierCountDic entry; UpdateSoldierLeaveNum applies the same mapping.
                    if(soldierInfo.SoldierType== PublicData.Player.SoldierType.AIR_SOLDIER.GetHashCode())
                    {
                        currentSoldierType = PublicData.Player.SoldierType.DragonKnight;
                    }
                    view.CreateSoldierBtn(soldierInfo);
                    // New players add no counts, so their dictionary keeps the zero entries set up
                    // by BattleModel.
                    if(!ConfigManager.Instance.IsNewPlayer)
                    {
                        SetSoldierCountInfo(currentSoldierType, soldierInfo.KindType, soldierInfo.Count);
                    }
                }
                else
                {
                    Debug.Log(soldierInfo.SoldierName + " 表中的出并限制填的是0");
                }
              
            }
            view.SetFilpBtnVisible(PublicData.Player.SoldierType.LAND_SOLDIER);
        }
        /// <summary>
        /// Adds count to the running total for the type, then caps the land and dragon totals at
        /// the player's TroopsCount or DragonCount. For example, land entries of 5 and 10 with
        /// TroopsCount 12 give min(15, 12) = 12. Other types are not capped.
        /// </summary>
        private void SetSoldierCountInfo(PublicData.Player.SoldierType currentType, KindType kindType, int count)
        {
            if (!model.SoldierCountDic.ContainsKey(currentType))
            {
                model.SoldierCountDic.Add(currentType, count);
            }
            else
            {
                model.SoldierCountDic[currentType] += count;
            }
            if (currentType == PublicData.Player.SoldierType.LAND_SOLDIER)
            {
                model.SoldierCountDic[currentType] = Math.Min(model.SoldierCountDic[currentType], m_selfBattleInfo.TroopsCount); 
            }
            else if (currentType == PublicData.Player.SoldierType.DragonKnight)
            {
                model.SoldierCountDic[currentType] = Math.Min(model.SoldierCountDic[currentType], m_selfBattleInfo.DragonCount);
            }
        }
        /// <summary>
        /// New players, and any type other than land, dragon or air, get 1. Land looks up the limit
        /// by kind, and dragon or air by soldier type. A missing key makes the dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private int GetLimitCount(int soldierType, int kindType)
        {
            int limitCount = 0;
            if (ConfigManager.Instance.IsNewPlayer)
            {
                limitCount = 1;
            }
            else if (soldierType == PublicData.Player.SoldierType.LAND_SOLDIER.GetHashCode())
            {
                limitCount = m_selfBattleInfo.TroopsLimitCountDic[kindType];

            }
            else if (soldierType == PublicData.Player.SoldierType.DragonKnight.GetHashCode() || soldierType == PublicData.Player.SoldierType.AIR_SOLDIER.GetHashCode())
            {
                limitCount = m_selfBattleInfo.DragonKnightLimitCountDic[soldierType];
            }
            else
            {
                limitCount = 1;
            }
            return limitCount;

        }
        /// <summary>
        /// Maps air to DragonKnight before subtracting, so the key matches the one SetCreateBtnInfo
        /// used. Guards skip the per-button update but still refresh the tab text. For example,
        /// DragonKnight at 3 with the default subCount becomes 2.
        /// </summary>
        internal void UpdateSoldierLeaveNum(PublicData.Player.SoldierType type, int id, int subCount = 1)
        {
            if (type == PublicData.Player.SoldierType.AIR_SOLDIER)
            {
                type = PublicData.Player.SoldierType.DragonKnight;
            }
            model.SoldierCountDic[type] -= subCount;
            if (type != PublicData.Player.SoldierType.GUARD_SOLDIER)
            {
                view.UpdateSoldierLeaveNumById(id, subCount);
            }
            view.UpdateBtnLeaveNumText(type, model.SoldierCountDic[type]);
        }
        /// <summary>
        /// Counts how many of a land kind, or of a dragon or air type, have been queued, and
        /// removes the buy button once that count reaches the player's limit. For example, with a
        /// limit of 2 the first call gives 1 and removes nothing, and the second gives 2 and
        /// removes the button. Dragon and air are keyed by their raw type here, so they are tracked
        /// apart, unlike in SoldierCountDic.
        /// </summary>
        internal void AddSoldierLimitCount(PublicData.Player.SoldierType soldierType, KindType kind, int count = 1)
        {
            //创建数量记录
            int currentCount = 0;
            int sumCount = 0;
            if (soldierType == PublicData.Player.SoldierType.LAND_SOLDIER)
            {
                if (model.TroopsLimitCount.ContainsKey(kind))
                {
                    model.TroopsLimitCount[kind] += count;
                }
                else
                {
                    model.TroopsLimitCount.Add(kind, count);
                }
                currentCount = model.TroopsLimitCount[kind];
                sumCount = m_selfBattleInfo.TroopsLimitCountDic[(int)kind];
            }
            else if (soldierType == PublicData.Player.SoldierType.DragonKnight || soldierType == PublicData.Player.SoldierType.AIR_SOLDIER)
            {
                if (model.DragonKnightLimitCount.ContainsKey(soldierType))
                {
                    model.DragonKnightLimitCount[soldierType] += count;
                }
                else
                {
                    model.DragonKnightLimitCount.Add(soldierType, count);
                }
                currentCount = model.DragonKnightLimitCount[soldierType];
                sumCount = m_selfBattleInfo.DragonKnightLimitCountDic[(int)soldierType];
            }
            // For a type that is neither land, dragon nor air, both counts stay 0, and 0 >= 0
            // removes the button on the first call.
            if (currentCount >= sumCount)
            {
                view.RemoveSoldierBtnByType(soldierType, kind);
            }

        }
        internal void UpdateAnger(float anger, int mark)
        {
            view.SetAngerValue(anger, mark);
        }
        internal void SetGoldNumText()
        {
            int _gold = ScenesManager.Instance.ScenesData.BattleGold;
            view.SetGoldNumText(_gold);
        }
        internal void UpdateCastleBlood(float currentHp, float totalHp, BattleCamp camp)
        {
            // Passes the fraction of health left; for example, 300 of 1200 gives 0.25.
            view.UpdateCastleBlood(currentHp / totalHp, camp);
        }
        /// <summary>
        /// Takes the total from the castle's configured Blood and writes currentHp back to the
        /// castle script, so later updates continue from the restored value.
        /// </summary>
        internal void UpdateCastleBloodByReconnect(float currentHp, BattleCamp camp)
        {
            BattleCastleScript castleScript = ScenesManager.Instance.ScenesData.GetCastleScriptByTeam(-1, camp);
            float totalHp = castleScript.CastleInfo.Blood;
            castleScript.CurrentHp = currentHp;
            view.UpdateCastleBloodByReconnect(currentHp/totalHp, camp);
        }
        //创建士兵成功回调
        private void OnAddSoldierByTypeHandle(SoldierInfo info)
        {
            if (info.SoldierType == PublicData.Player.SoldierType.GUARD_SOLDIER.GetHashCode())
            {
                AddGuard(info);

            }
            else
            {
                if (model.SoldierCreateList.Count < 5)
                {
                    AddSoldierCreateListItem(info.ReadyTime, info);
                    if (!ConfigManager.Instance.IsNewPlayer)
                    {
                        UpdateSoldierLeaveNum((PublicData.Player.SoldierType)info.SoldierType, info.Id);
                        ScenesManager.Instance.ScenesData.AddGoldNum(-info.CostGold);
                        SetGoldNumText();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first entry in an empty queue starts the bar; later entries wait until
        /// LoadNextSoldier moves them to the head.
        /// </summary>
        internal void AddSoldierCreateListItem(int changeTime, SoldierInfo info)
        {
            model.SoldierCreateList.Add(info);
            view.CreateSoldierIconInGrid(info);
            if (!ConfigManager.Instance.IsNewPlayer)
            {
                AddSoldierLimitCount((PublicData.Player.SoldierType)info.SoldierType, info.KindType);
            }
            if (model.SoldierCreateList.Count == 1)
            {
                StartProgressBar(changeTime, info.ReadyTime, AddSoldierCallback, info);
            }

        }
        /// <summary>
        /// An existing guard is upgraded and a missing one is created. New players do both locally,
        /// and regular players send an upgrade or create packet instead. A create packet is sent
        /// only when GetGuardPosId returns 0 or more; a negative result only logs.
        /// </summary>
        private void AddGuard(SoldierInfo info)
        {
            GuardInfo guardInfo = ScenesManager.Instance.ScenesData.GetBattleGuardInfoById(info.Id);
            if (guardInfo != null)
            {
                if (ConfigManager.Instance.IsNewPlayer)
                {
                    // The effects use GuardId + 1 before GuardId is incremented, so they show the
                    // level being reached.
                    BattleScenes.Instance.PlayGuardUpEffect(guardInfo.GuardId + 1);
                    view.PlayGuardBtnUpEffect(guardInfo.GuardId + 1);
                    guardInfo.GuardId++;
                    ScenesManager.Instance.ScenesData.AddGuardInfo(guardInfo);
                    GUIManager.Instance.BattleUI.UpdateSoldierLevel(guardInfo.GuardId, PublicData.Player.SoldierType.GUARD_SOLDIER);
                }else
                {
                    UpGuardCSData _upGuard = new UpGuardCSData();
                    _upGuard.ID = guardInfo.LivingId;
                    SocketManager.Instance.Out.SendUpGuard(_upGuard);
                }
                
            }
            else
            {
                if (ConfigManager.Instance.IsNewPlayer)
                {
                    AddGuardTest(1, info, 0);
                }
                else
                {
                    int posId = ScenesManager.Instance.ScenesData.GetGuardPosId(BattleCamp.Self);
                    if (posId >= 0)
                    {
                        //Net框架接口
                        CreateGuardCSData createGuard = new CreateGuardCSData();
                        createGuard.ID = info.Id;
                        createGuard.GuardPlace = posId;
                        SocketManager.Instance.Out.SendCreateGuard(createGuard);
                    }
                    else
                    {
                        Debug.Log("守卫已经满了！");
                    }
                }
                
            }
        }
        /// <summary>
        /// Builds a guard entry locally from the team and position given by the caller; AddGuard
        /// passes team 1 and position 0.
        /// </summary>
        private void AddGuardTest(int team, SoldierInfo info, int posIndex)
        {
            GuardInfo guardInfo = new GuardInfo();
            guardInfo.Team = team;
            guardInfo.GuardId = info.Id;
            guardInfo.LivingId = info.LivingId;
            guardInfo.PosIndex = posIndex;
            BattleScenes.Instance.AddGuard(guardInfo, info);
        }
        void StartProgressBar(int changeTime, int bornTime, UIEventListener.VoidDelegate callback, SoldierInfo info)
        {
            // Both times are divided by 1000 using integer division, which drops the remainder:
            // 2500 becomes 2.
            view.StartProgressBar(changeTime/1000, bornTime / 1000, callback);
        }
        /// <summary>
        /// Passed to the view as the bar's callback. It plays the cooling sound every time, but
        /// only for new players does it spawn the head of the queue and advance it; regular players
        /// leave the queue untouched here.
        /// </summary>
        void AddSoldierCallback(GameObject go)
        {
            AudioManager.Instance.Play(Audio.AudioName.SoldierCooling, true);
            SoldierInfo soldierInfo = null;
            if (model.SoldierCreateList.Count > 0)
            {
                if (ConfigManager.Instance.IsNewPlayer)
                {
                    soldierInfo = model.SoldierCreateList[0];
                    // Pre-increment, so the first spawned soldier gets LivingId 1.
                    soldierInfo.LivingId = ++model.CreatSoldierCount;
                    BattleScenes.Instance.AddSoldier(1, soldierInfo, -1);
                    //如果是新手才立即生成兵
                    LoadNextSoldier();
                }
            }
        }
        /// <summary>
        /// Removes the head of the queue and its grid icon, then starts the bar for the new head,
        /// using its ReadyTime for both times. Does nothing on an empty queue.
        /// </summary>
        internal void LoadNextSoldier()
        {
            if (model.SoldierCreateList.Count > 0)
            {
                model.SoldierCreateList.RemoveAt(0);
                view.RemoveSoldierIconInGrid();
            }
            if (model.SoldierCreateList.Count > 0)
            {
                StartProgressBar(model.SoldierCreateList[0].ReadyTime, model.SoldierCreateList[0].ReadyTime, AddSoldierCallback, model.SoldierCreateList[0]);
            }
        }
 
        /// <summary>
        /// Handles guards only. The guard count goes up by one, and the level is the offset from
        /// the chain's BeginSoldierID plus one: id 1003 with BeginSoldierID 1001 gives level 3.
        /// </summary>
        internal void UpdateSoldierLevel(int id, PublicData.Player.SoldierType type)
        {

            if (type == PublicData.Player.SoldierType.GUARD_SOLDIER)
            {
                model.SoldierCountDic[type]++;
                int level = id - DataManager.Instance.GetSoldierUpgradeInfoById(id).BeginSoldierID + 1;
                view.UpdateSoldierLevelById(id, level);
            }

        }
        internal void ResetSoldierBtnId(int id, PublicData.Player.SoldierType type)
        {
            if (type == PublicData.Player.SoldierType.GUARD_SOLDIER)
            {
                view.ResetSoldierBtnId(id);
            }

        }
        //播放技能头像效果
        internal void AddSkillHeadEffect(BattleCamp camp, string effectName)
        {
            view.AddSkillHeadEffect(camp, effectName);
        }
        internal void ShowAngerEffect()
        {
            view.ShowAngerEffect();
        }
        internal void PlayStartGameEffect()
        {
            view.PlayStartGameEffect();
        }
        /// <summary>
        /// 1 selects the guard tab and 2 the dragon tab; any other value does nothing.
        /// </summary>
        internal void SetTabBtnEnable(int type, bool enable)
        {
            if (type == 1)
            {
                view.SetGuardBtnEnable(enable);
            }
            else if (type == 2)
            {
                view.SetDragonBtnEnable(enable);
            }
        }
        internal void ShowSkillBtn()
        {
            view.SetSkillPosAndAlpha();
        }
        /// <summary>
        /// Unregisters the spawn handler before the base release, so later spawn events no longer
        /// reach this controller.
        /// </summary>
        public override void Release()
        {
            vp_GlobalEvent<SoldierInfo>.Unregister(EventName.AddSOLDIERBYTYPE, OnAddSoldierByTypeHandle);
            base.Release();
        }
        //时间移动图标和数值
        internal void PlayGoldIconNumAnimation(GoodsType type)
        {
            view.PlayIconNumAnimation(type);
        }
        /// <summary>
        /// Creates buttons straight from the ids, without the sorting, limit and count steps of
        /// SetCreateBtnInfo.
        /// </summary>
        internal void AddCreateSoldierBtnNewFight(List<int> soldierIdList)
        {
            for (int i = 0; i < soldierIdList.Count; i++)
            {
                SoldierInfo soldierInfo = DataManager.Instance.GetSoldierInfoById(soldierIdList[i]);
                view.CreateSoldierBtnSingleFight(soldierInfo);
            }
        }
    }
}
