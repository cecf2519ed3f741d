/*
 * Turns a server packet into a soldier attacking a castle. The soldier found by LivingID is
 * snapped to SoldierPlace. If a castle script exists for the packet's Team, that castle replaces
 * the soldier's targets and the attack restarts.
 */
using System;
using Bow.Solider;
using Bow.Scene;
using LuaInterface;
using PublicData.SocketData.StoC;
using UnityEngine;

namespace Bow.Network
{
    public class SoldierAttackCastleAttribute : PackageTypeAttribute
    {
        private int m_count = 0;

        public SoldierAttackCastleAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            SoldierBeginAttackCastleSCData attackCastleData = new SoldierBeginAttackCastleSCData();

            attackCastleData.LivingID = Convert.ToInt32(luaTable["LivingID"]);
            attackCastleData.Team = Convert.ToInt32(luaTable["Team"]);
            attackCastleData.SoldierPlace = Convert.ToDouble(luaTable["SoldierPlace"]);
            attackCastleData.IsHit = (bool)(luaTable["IsHit"]);

            SoldierContext soldier = 
                ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(attackCastleData.LivingID);

            if (soldier != null)
            {
                // The position is synced even when no castle is found for Team, in which case
                // targets and action stay unchanged.
                soldier.SetSoldierToTargetPos((float)attackCastleData.SoldierPlace);

                BattleCastleScript battleCastle =
                    ScenesManager.Instance.ScenesData.GetCastleScriptByTeam(attackCastleData.Team);
                if (battleCastle != null)
                {
                    // Targets are cleared and the current attack is stopped before the castle is
                    // added, so Attack runs against the castle alone.
                    soldier.EnemyList.Clear();
                    soldier.SoldierAttackState.StopAttack();
                    soldier.EnemyList.Add(battleCastle);
                    soldier.Attack();
                }
            }
            else
            {
                Debug.Log("攻击城堡：战斗中没有这个兵！");
            }
        }
    }
}
