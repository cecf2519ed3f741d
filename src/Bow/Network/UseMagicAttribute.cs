/*
 * Turns a skill-hit packet into a UseMagicSCData and passes it whole to
 * BattleScenes.PlaySkillEffect, the only scene call made here.
 */
using System;
using System.Collections.Generic;
using Bow.Data;
using PublicData.SocketData;
using Bow.Solider;
using Bow.Scene;
using Bow.Audio;
using LuaInterface;
using PublicData.SocketData.StoC;

namespace Bow.Network
{
    public class UseMagicAttribute : PackageTypeAttribute
    {
        public UseMagicAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            UseMagicSCData data = new UseMagicSCData();

            data.Team = Convert.ToInt32(luaTable["Team"]);
            data.SkillID = Convert.ToInt32(luaTable["SkillID"]);
            data.ElementID = Convert.ToInt32(luaTable["ElementID"]);
            // IsEffect must be a Lua boolean for the direct cast.
            data.IsEffect = (bool)luaTable["IsEffect"];
            data.Place = Convert.ToDouble(luaTable["Place"]);
            data.LivingIdList = new List<MagicEffectLivingSCData>();
            // LivingIdList must be a table of tables, each giving a hit unit's LivingID and an
            // Attack value. Entries keep packet order, and an empty table gives an empty list.
            // Units are not looked up here, so an unknown LivingID reaches PlaySkillEffect
            // unchanged.
            object[] livingIdTables = (luaTable["LivingIdList"] as LuaTable).ToArray();
            for (int i = 0; i < livingIdTables.Length; i++)
            {
                LuaTable table = livingIdTables[i] as LuaTable;
                MagicEffectLivingSCData livingIdData = new MagicEffectLivingSCData();
                livingIdData.Attack = Convert.ToInt32(table["Attack"]);
                livingIdData.LivingID = Convert.ToInt32(table["LivingID"]);
                data.LivingIdList.Add(livingIdData);
            }
            BattleScenes.Instance.PlaySkillEffect(data);
        }

        
    }
}
