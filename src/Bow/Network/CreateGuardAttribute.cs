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

        /// <summary>
        /// Spawns a guard with server-given stats, then charges its cost in gold when it belongs to
        /// our side.
        /// </summary>
        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            CreateGuardSCData createSoldierSCData = TransferLuaTableToSCData(luaTable);
            
            GuardInfo guardInfo = new GuardInfo();
            guardInfo.Team = createSoldierSCData.Team;
            guardInfo.GuardId = createSoldierSCData.Id;
            guardInfo.LivingId = createSoldierSCData.LivingId;
            guardInfo.PosIndex = createSoldierSCData.PosIndex;

            // The info comes from a Create lookup, so overwriting its stats below affects only
            // this guard.
            SoldierInfo soldierInfo = DataManager.Instance.GetSoldierInfoById(createSoldierSCData.Id,GetObjectWay.Create);
            soldierInfo.Attack = createSoldierSCData.Attack;
            soldierInfo.Defense = createSoldierSCData.Defence;
            soldierInfo.Blood = createSoldierSCData.Blood;
            soldierInfo.LivingId = createSoldierSCData.LivingId;

            BattleScenes.Instance.AddGuard(guardInfo, soldierInfo);

            BattleCamp battleCamp = ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(createSoldierSCData.Team);
            // Gold is charged only to the local player, since the opponent's gold is not tracked
            // here.
            if (battleCamp == BattleCamp.Self)
            {
                // Cost is applied as a negative amount, so a CostGold of 50 adds -50 gold.
                int subMoney =  (-1) * DataManager.Instance.GetSoldierUpgradeInfoById(createSoldierSCData.Id).CostGold;
                ScenesManager.Instance.ScenesData.AddGoldNum(subMoney);                
                GUIManager.Instance.BattleUI.SetGoldNumText();
            }

        }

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
