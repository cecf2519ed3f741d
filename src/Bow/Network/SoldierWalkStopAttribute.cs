/*
 * Applies a walk or stop order to one soldier found by LivingId; an unknown soldier, or a flag
 * other than Walk or Stop, changes nothing.
 */
using PublicData.Player;
using System;
using Bow.Solider;
using Bow.Scene;
using UnityEngine;
using LuaInterface;
using PublicData.SocketData.StoC;

namespace Bow.Network
{
    public class SoldierWalkStopAttribute : PackageTypeAttribute
    {
        public SoldierWalkStopAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            SoldierWalkStopSCData data = new SoldierWalkStopSCData();
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.Speed = Convert.ToInt32(luaTable["Speed"]);
            data.OffX = Convert.ToDouble(luaTable["OffX"]);
            data.WalkFlag = (SoldierWalkFlagType)Convert.ToInt32(luaTable["WalkFlag"]);

            SoldierContext soldier = ScenesManager.Instance.ScenesData.GetSoldierContextByLivingId(data.LivingId);

            if (null != soldier)
            {
                
                // Walking clears targets and takes the server speed, without moving the soldier to
                // OffX.
                if (data.WalkFlag == SoldierWalkFlagType.Walk)           //行走标记
                {
                    soldier.EnemyList.Clear();
                    soldier.Info.Speed = data.Speed;
                    soldier.Walk();
                }
                else if (data.WalkFlag == SoldierWalkFlagType.Stop)
                {
                    // Archers always stop and drop their targets. Other types stop only when not
                    // attacking, and only then are they snapped to OffX, so an attacking soldier
                    // keeps both position and action; UpdateWalkStopState in the reconnect handler
                    // instead moves every soldier it finds.
                    if (soldier.Info.SoldierType == (int)SoldierType.Archer)
                    {
                        soldier.EnemyList.Clear();
                        soldier.Idle();
                    }
                    else
                    {
                        if (soldier.CurrentAction != SoldierAction.Attack)
                        {
                            soldier.SetSoldierToTargetPos((float)data.OffX);
                            soldier.Idle();
                        }
                           
                    }
                }
            }
        }
    }
}
