/*
 * Spawns a soldier the server created for either team. It gives the soldier the packet's attack,
 * defence, blood and living id as both current and base values, then adds the knight buff icon. If
 * the ID has no SoldierInfo, only an error is logged, but the Self-team check at the end still
 * runs.
 */
using Bow.Data;
using Bow.Scene;
using Bow.Skill;
using Bow.Solider;
using Bow.UI;
using LuaInterface;
using PublicData.SocketData;
using UnityEngine;
using Type = System.Type;
using PublicLibrary.EnumList;

namespace Bow.Network
{
    /// <summary>
    /// 创建士兵回复
    /// </summary>
    public class CreateSoldierAttribute : PackageTypeAttribute
    {
        public CreateSoldierAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            int id = System.Convert.ToInt32(luaTable["Id"]);
            int team = System.Convert.ToInt32(luaTable["Team"]);
            SoldierInfo soldierInfo = DataManager.Instance.GetSoldierInfoById(id,GetObjectWay.Create);
            if (soldierInfo != null)
            {
                int health = System.Convert.ToInt32(luaTable["Blood"]);
                int defense = System.Convert.ToInt32(luaTable["Defence"]);
                int attack = System.Convert.ToInt32(luaTable["Attack"]);
                int livingId = System.Convert.ToInt32(luaTable["LivingId"]);
                soldierInfo.Attack = attack;
                soldierInfo.Defense = defense;
                soldierInfo.Blood = health;
                soldierInfo.LivingId = livingId;
                // Base values are set equal to the current ones, so the two agree when the unit
                // spawns.
                soldierInfo.BaseAttack = attack;
                soldierInfo.BaseDefense = defense;
                soldierInfo.BaseBlood = health;
                BattleScenes.Instance.AddSoldier(team, soldierInfo, livingId);
                SoldierSkillManager.Instance.AddKnightBuffIconOnSoldier(team, livingId);
            }
            else
            {
                Debug.LogError("没找到要创建的这个兵!"+id);
            }

            // Runs whether or not the spawn succeeded. For the local player's team, it advances
            // the battle UI to the next soldier.
            BattleCamp battleCamp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(team);
            if (battleCamp == BattleCamp.Self)
            {
                GUIManager.Instance.BattleUI.LoadNextSoldier();
            }
        }

        
    }
}
