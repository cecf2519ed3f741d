/*
 * Places a guard the server created. The packet's team, id, living id and position go into a
 * GuardInfo, and its attack, defence and blood override a freshly created SoldierInfo; both then
 * go to BattleScenes.AddGuard. When the guard's team maps to the local player, the guard's gold
 * cost is taken from the player's gold and the gold display is redrawn.
 */
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using LuaInterface;
using PublicData.SocketData;
using UnityEngine;
using Type = System.Type;
using PublicData.SocketData.StoC;
using PublicLibrary.EnumList;

using Convert = System.Convert;

namespace Bow.Network
{
    /// <summary>
    /// 创建Guard回复
    /// </summary>
    public class CreateGuardAttribute : PackageTypeAttribute
    {
        public CreateGuardAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            CreateGuardSCData createGuardSCData = TransferLuaTableToSCData(luaTable);
            
            GuardInfo guardInfo = new GuardInfo();
            guardInfo.Team = createGuardSCData.Team;
            guardInfo.GuardId = createGuardSCData.Id;
            guardInfo.LivingId = createGuardSCData.LivingId;
            guardInfo.PosIndex = createGuardSCData.PosIndex;

            // The packet's stats overwrite the created SoldierInfo, so the guard uses the server's
            // values. The packet spells the field Defence while SoldierInfo uses Defense.
            SoldierInfo soldierInfo = DataManager.Instance.GetSoldierInfoById(createGuardSCData.Id,GetObjectWay.Create);
            soldierInfo.Attack = createGuardSCData.Attack;
            soldierInfo.Defense = createGuardSCData.Defence;
            soldierInfo.Blood = createGuardSCData.Blood;
            soldierInfo.LivingId = createGuardSCData.LivingId;

            BattleScenes.Instance.AddGuard(guardInfo, soldierInfo);

            // Only the Self camp pays. For example, a CostGold of 50 becomes AddGoldNum(-50),
            // after which SetGoldNumText redraws the count. Enemy guards change no local gold.
            BattleCamp battleCamp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(createGuardSCData.Team);
            if (battleCamp == BattleCamp.Self)
            {
                int subMoney =  (-1) * DataManager.Instance.GetSoldierUpgradeInfoById(createGuardSCData.Id).CostGold;
                ScenesManager.Instance.ScenesData.AddGoldNum(subMoney);                
                GUIManager.Instance.BattleUI.SetGoldNumText();
            }

        }

        /// <summary>
        /// Every field is converted from the Lua table, and Type is cast from its integer value to
        /// SoldierType.
        /// </summary>
        private CreateGuardSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            return new CreateGuardSCData()
            {
                Type = (PublicData.Player.SoldierType)Convert.ToInt32(luaTable["Type"]),
                Id = Convert.ToInt32(luaTable["Id"]),
                LivingId = Convert.ToInt32(luaTable["LivingId"]),
                Team = Convert.ToInt32(luaTable["Team"]),
                PosIndex = Convert.ToInt32(luaTable["PosIndex"]),
                Attack = Convert.ToInt32(luaTable["Attack"]),
                Defence = Convert.ToInt32(luaTable["Defence"]),
                Blood = Convert.ToInt32(luaTable["Blood"]),
            };
        }
    }
}
