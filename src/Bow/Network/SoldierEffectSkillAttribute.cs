/*
 * Applies a skill effect from a server packet: IsAdd decides whether the scene data adds or
 * removes the knight buff entry, and SoldierSkillManager.UpdateEffect then runs with the same data
 * either way.
 */
using System;
using PublicData.Player;
using Bow.Skill;
using Bow.UI;
using Bow.Network;
using Bow.Data;
using Bow.Audio;
using PublicData.SocketData;
using Bow.Scene;
using PublicData.SocketData.StoC;
using LuaInterface;
using UnityEngine;

namespace Bow.Network
{
    public class SoldierEffectSkillAttribute : PackageTypeAttribute
    {
        public SoldierEffectSkillAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            SoldierEffectSCData effectData = new SoldierEffectSCData();
            effectData.EffectType = Convert.ToInt32(luaTable["EffectType"]);
            effectData.ValueCount = Convert.ToInt32(luaTable["ValueCount"]);
            effectData.Team = Convert.ToInt32(luaTable["Team"]);
            // IsAdd must be a Lua boolean for the direct cast; nil or a number throws.
            effectData.IsAdd = (bool)luaTable["IsAdd"];
            effectData.AddType = (EffectAddValueType)Convert.ToInt32(luaTable["AddType"]);

            if (effectData.IsAdd)
            {
                ScenesManager.Instance.ScenesData.AddKnightBuffInfo(effectData);
            }
            else
            {
                ScenesManager.Instance.ScenesData.RemoveKnightBuffInfo(effectData);
            }

            // UpdateEffect runs after the scene data has changed, for adds and removals alike.
            SoldierSkillManager.Instance.UpdateEffect(effectData);
        }

    }
}
