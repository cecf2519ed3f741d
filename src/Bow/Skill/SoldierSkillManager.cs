/*
 * Applies team-wide soldier buffs from server effect records to the scene's pikemen and swordsmen,
 * changing their stats and buff icons. UpdateEffect routes one record by its effect type to a
 * per-stat method. That method fetches the team's soldier contexts from ScenesManager, converts
 * the value with GetAddNumByAddType, and calls the matching Update method on each qualifying
 * context. AddKnightBuffIconOnSoldier instead applies the team's stored knight buff dictionary to
 * a single soldier found by living id, or clears that soldier's icons when the team has no
 * dictionary. Soldiers of other types are left untouched, and the shared instance keeps no state
 * of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using Bow.Solider;
using PublicData.SocketData.StoC;
using Bow.Data;
using Bow.Soldier;
using Bow.Scene;

namespace Bow.Skill{
    public class SoldierSkillManager {

        private static SoldierSkillManager _instance;
        private SoldierSkillManager() { }

        
        /// <summary>
        /// The instance is created on the first read of this getter, and the private constructor
        /// makes this getter the only way to obtain it.
        /// </summary>
        public static SoldierSkillManager Instance {
            get {
                if (_instance == null) {
                    _instance = new SoldierSkillManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 对士兵上骑士buff
        /// </summary>
        internal void AddKnightBuffIconOnSoldier(int team,int livingId){
            SoldierContext context = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(livingId);
            if (context==null)
	        {
                return;
	        }
            // Only pikemen and swordsmen take knight buffs. Any other soldier type leaves the
            // method with no change.
            if (context.Info.SoldierType==(byte)SolderiType.Pikeman||context.Info.SoldierType==(byte)SolderiType.Swordsman)
            {
                // This holds the buffs already stored for the team, so a soldier looked up after
                // they were applied still receives them.
                Dictionary<int, SoldierEffectSCData> knightBuffDic = Bow.Scene.ScenesManager.Instance.ScenesData.GetKnightBuffDicByTeam(team);
                if (knightBuffDic!=null)
                {
                    BuffEffectIconGrid effGrid =  context.GetComponent<BuffEffectIconGrid>();
                    foreach (KeyValuePair<int, SoldierEffectSCData> kv in knightBuffDic)
                    {
                        // Entries with IsAdd false are skipped, so every amount computed below is
                        // positive. For example, a Blood entry of 1500 as BasePercent on a base
                        // blood of 2000 adds 300.
                        if (kv.Value.IsAdd)
                        {
                            switch (kv.Value.EffectType)
                            {
                                case (int)SoldierEffectSkillType.Blood:
                                    context.UpdateSoldierBlood( GetAddNumByAddType(kv.Value.IsAdd, kv.Value.AddType, context.Info.BaseBlood, kv.Value.ValueCount));
                                    break;
                                case (int)SoldierEffectSkillType.Attack:
                                    context.UpdateSoldierAttack( GetAddNumByAddType(kv.Value.IsAdd, kv.Value.AddType, context.Info.BaseAttack, kv.Value.ValueCount));
                                    break;
                                case (int)SoldierEffectSkillType.BuildDamage:
                                    // Build damage is scaled from BaseAttack here, the same base
                                    // AddSoldierBuildDamage uses.
                                    context.UpdateSoldierBuildDamage(GetAddNumByAddType(kv.Value.IsAdd, kv.Value.AddType, context.Info.BaseAttack, kv.Value.ValueCount));
                                    break;
                                // Power changes no stat value. Its only effect here is the icon
                                // set after the switch.
                                case (int)SoldierEffectSkillType.Power:
                                    break;
                                default:
                                    break;
                            }
                            // The icon is turned on for every applied entry, including Power and
                            // types that match no case.
                            effGrid.UpdateBuffIcon((SoldierEffectSkillType)kv.Value.EffectType,true);
                        }
                    }
                }
                else
                {
                    BuffEffectIconGrid effGrid =  context.GetComponent<BuffEffectIconGrid>();
                    // With no stored buffs for the team, every effect type value from 1 up to
                    // Power has its icon turned off on this soldier.
                    for (int i = 1; i <= (byte)SoldierEffectSkillType.Power; i++)
                    {
                        effGrid.UpdateBuffIcon((SoldierEffectSkillType)i, false);
                    }
                }
            }
        }

        /// <summary>
        /// Effect types other than the four handled here are ignored.
        /// </summary>
        internal void UpdateEffect(SoldierEffectSCData data) {
            if (data.EffectType == (int)SoldierEffectSkillType.Blood) {
                AddSoldierBlood(data.Team, data.ValueCount, data.IsAdd,data.AddType);
            }
            else if (data.EffectType == (int)SoldierEffectSkillType.Attack) {
                AddSoldierAttack(data.Team, data.ValueCount, data.IsAdd,data.AddType);
            }
            else if (data.EffectType == (int)SoldierEffectSkillType.BuildDamage) {
                AddSoldierBuildDamage(data.Team, data.ValueCount, data.IsAdd, data.AddType);
            }
            else if (data.EffectType == (int)SoldierEffectSkillType.Power) {
                AddSoldierAddPower(data.Team, data.IsAdd);
            }
        }

        /// <summary>
        /// Only toggles the Power icon on the team's pikemen and swordsmen. No stat value changes.
        /// </summary>
        void AddSoldierAddPower(int team, bool isAdd) {
            BuffEffectIconGrid effGrid = null;
            // A null list means no soldiers to update, and the method does nothing.
            List<SoldierContext> contextList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(team, BattleCamp.None);
            if (contextList!=null)
	        {
                for (int i = 0; i < contextList.Count; i++)
                {
                    if (contextList[i].Info.SoldierType==(byte)SolderiType.Pikeman||contextList[i].Info.SoldierType==(byte)SolderiType.Swordsman)
                    {
                        effGrid = contextList[i].GetComponent<BuffEffectIconGrid>();
                        effGrid.UpdateBuffIcon(SoldierEffectSkillType.Power, isAdd);
                    }
                }
	        }
        }

        void AddSoldierBuildDamage(int team, int adddamage,bool isAdd, EffectAddValueType addType)
        {
            BuffEffectIconGrid effGrid = null;
            List<SoldierContext> contextList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(team,BattleCamp.None);
            if (contextList!=null)
	        {
                for (int i = 0; i < contextList.Count; i++)
                {
                    if (contextList[i].Info.SoldierType == (byte)SolderiType.Pikeman || contextList[i].Info.SoldierType == (byte)SolderiType.Swordsman) {
                        // BasePercent amounts use each soldier's own BaseAttack, so soldiers with
                        // different bases receive different amounts from the same buff.
                        int addNum = GetAddNumByAddType(isAdd, addType, contextList[i].Info.BaseAttack, adddamage);
                        contextList[i].UpdateSoldierBuildDamage(addNum);
                        effGrid = contextList[i].GetComponent<BuffEffectIconGrid>();
                        effGrid.UpdateBuffIcon(SoldierEffectSkillType.BuildDamage, isAdd);
                    }
                        
                }
	        }
        }

        /// <summary>
        /// Converts a buff value to the signed amount passed to the Update calls. For BasePercent
        /// the value is in parts per 10000 of baseValue, so base 500 with 1500 gives 500 * 1500 /
        /// 10000 = 75. Any other add type passes the value through unchanged.
        /// </summary>
        int GetAddNumByAddType(bool isAdd,EffectAddValueType addType,int baseValue,int percentValue)
        {
            int addNum = percentValue;
            if (isAdd)
            {
                if (addType== EffectAddValueType.BasePercent)
                {
                    // Integer division truncates toward zero. For example, a base of 333 with 1500
                    // gives 499500 / 10000 = 49.
                    addNum=  baseValue * percentValue / 10000;
                }
            }else
            {
                if (addType == EffectAddValueType.BasePercent)
                {
                    addNum = baseValue * percentValue / 10000;
                }
                // Removal negates the amount after scaling. For example, a base of 500 with 1500
                // gives -75, and a flat value of 20 gives -20.
                addNum *= -1;
            }
            return addNum;
        }

        void AddSoldierAttack(int team,int addattack,bool isAdd, EffectAddValueType addType)
        {
            BuffEffectIconGrid effGrid = null;
            List<SoldierContext> contextList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(team, BattleCamp.None);
            if (contextList != null) {
                for (int i = 0; i < contextList.Count; i++) {
                    if (contextList[i].Info.SoldierType == (byte)SolderiType.Pikeman || contextList[i].Info.SoldierType == (byte)SolderiType.Swordsman) {
                        // Attack amounts, percent or flat, are derived from BaseAttack, not from
                        // the current attack, so repeated buffs add the same amount each time.
                        int addNum = GetAddNumByAddType(isAdd, addType, contextList[i].Info.BaseAttack, addattack);
                        Debug.Log("AddSoldierAttack"+addNum);
                        contextList[i].UpdateSoldierAttack(addNum);
                        effGrid = contextList[i].GetComponent<BuffEffectIconGrid>();
                        effGrid.UpdateBuffIcon(SoldierEffectSkillType.Attack, isAdd);
                    }

                }
            }
        }

        void AddSoldierBlood(int team, int addblood, bool isAdd, EffectAddValueType addType)
        {
            BuffEffectIconGrid effGrid = null;
            List<SoldierContext> contextList = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(team, BattleCamp.None);
            if (contextList!=null)
	        {
                for (int i = 0; i < contextList.Count; i++)
                {
                    if (contextList[i].Info.SoldierType==(byte)SolderiType.Pikeman||contextList[i].Info.SoldierType==(byte)SolderiType.Swordsman)
                    {
                        // The amount is scaled from BaseBlood.
                        int addNum = GetAddNumByAddType(isAdd, addType, contextList[i].Info.BaseBlood, addblood);
                        // Blood is only ever raised here. When the buff is removed, the soldier
                        // keeps its current blood and only the icon below is cleared, so the
                        // negative addNum computed above is not applied.
                        if (isAdd)
                        {
                            contextList[i].UpdateSoldierBlood(addNum);
                        }
                        effGrid = contextList[i].GetComponent<BuffEffectIconGrid>();
                        effGrid.UpdateBuffIcon(SoldierEffectSkillType.Blood, isAdd);
                    }
                        
                }
	        }            
        }
    }
}
