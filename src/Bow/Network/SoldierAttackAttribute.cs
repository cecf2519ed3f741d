/*
 * Starts a soldier's attack from a server packet that gives the attacker's LivingID and position
 * plus a list of hit targets. The attacker and each target are looked up in the scene by LivingID,
 * and the attack is restarted against the targets found. An attacker missing from the scene is
 * only logged, and targets missing from it are logged and left out.
 */
using PublicData.Player;
using System;
using System.Collections.Generic;
using LuaInterface;
using Bow.Solider;
using Bow.Scene;
using System.Collections;
using UnityEngine;
using Bow.Data;
using Bow.UI;
using PublicData.SocketData;
using Bow.Audio;
using PublicData.SocketData.StoC;

namespace Bow.Network
{
    public class SoldierAttackAttribute : PackageTypeAttribute
    {
        public SoldierAttackAttribute()
        {

        }

        private IEnumerator SwitchAttackTask(SoldierContext soldier)
        {
            yield return new WaitForSeconds(0.2f);
            soldier.Attack();
        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            SoldierBeginAttackSCData attackData = new SoldierBeginAttackSCData();

            attackData.LivingID = Convert.ToInt32(luaTable["LivingID"]);
            attackData.Place = Convert.ToDouble(luaTable["Place"]);
            attackData.HitIdList = new List<SoldierBeAttackSCData>();

            // HitIdList must be a table of tables, each holding LivingID and Place; an empty table
            // gives no targets.
            object[] hitIdTables = (luaTable["HitIdList"] as LuaTable).ToArray();
            for (int i = 0; i < hitIdTables.Length; i++)
            {
                SoldierBeAttackSCData hitData = new SoldierBeAttackSCData();
                LuaTable hitTable = hitIdTables[i] as LuaTable;
                hitData.LivingID = Convert.ToInt32(hitTable["LivingID"]);
                hitData.Place = Convert.ToDouble(hitTable["Place"]);
                attackData.HitIdList.Add(hitData);
            }

            SoldierContext soldier = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(attackData.LivingID);
            if (soldier != null)
            {
                // The running attack is stopped before anything else, so the new one starts from a
                // stopped state.
                soldier.SoldierAttackState.StopAttack();
                // Archers keep their current position; every other type is first snapped to the
                // server Place.
                if (soldier.Info.SoldierType != (int)SoldierType.Archer)
                {
                    soldier.SetSoldierToTargetPos((float)attackData.Place);
                }

                // Every listed target that exists becomes an enemy, and none of the earlier ones
                // stays.
                soldier.EnemyList.Clear();
                // Targets are added in packet order.
                for (int i = 0; i < attackData.HitIdList.Count; i++)
                {
                    SoldierContext enemySoldier = ScenesManager.Instance.ScenesData.
                        GetSoldierContextByLivingId(attackData.HitIdList[i].LivingID);
                    if (enemySoldier != null)
                    {
                        soldier.EnemyList.Add(enemySoldier);
                    }
                    else
                    {
                        Debug.Log("战斗中没有被攻击的这个兵！");
                    }
                }

                // Attack still runs when none of the targets were found, with an empty enemy list.
                soldier.Attack();
            }
            else
            {
                Debug.Log("战斗中没有这个兵！");
            }
        }
    }
}
