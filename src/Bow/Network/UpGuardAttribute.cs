/*
 * Reports the result of a guard upgrade; only packets whose Team maps to the player's own camp
 * have any effect.
 */
using System;
using Bow.UI;
using PublicData.SocketData;
using Bow.Scene;
using Bow.Audio;
using Bow.Data;
using LuaInterface;
using UnityEngine;

namespace Bow.Network
{
    public class UpGuardAttribute : PackageTypeAttribute
    {
        public UpGuardAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            UpGuardSCData data = new UpGuardSCData();
            // UpgradeSuccess must be a Lua boolean for the direct cast.
            data.UpgradeSuccess = (bool)luaTable["UpgradeSuccess"];
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.GuardId = Convert.ToInt32(luaTable["GuardId"]);
            data.Team = Convert.ToInt32(luaTable["Team"]);

            BattleCamp playerCamp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(data.Team);

            // Enemy upgrades are ignored; for the own camp, success plays the upgrade effect for
            // GuardId and failure is only logged, with no state change.
            if (playerCamp == BattleCamp.Self)
            {
                if (data.UpgradeSuccess)
                {
                    BattleScenes.Instance.PlayGuardUpEffect(data.GuardId);                     //播放升级动画
                }
                else
                {
                    Debug.Log("点击太快或金币不足，升级失败！");
                }
            }
        }
    }
}
