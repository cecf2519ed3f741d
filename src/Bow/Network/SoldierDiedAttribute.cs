/*
 * Handles a soldier death packet: it parses the table, gives the matching reward in the UI
 * according to the camp of the packet's Team, and removes the dead unit through BattleScenes with
 * the reward values attached.
 */
using System;
using Bow.Network;
using PublicData.SocketData.StoC.Fight;
using PublicData.SocketData.StoC;
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using LuaInterface;
using PublicData.SocketData;
using PublicData.Player;
using Bow.Solider;
using PublicData.SocketData.CtoS;

namespace Bow.Network
{
    public class SoldierDiedAttribute : PackageTypeAttribute
    {
        public SoldierDiedAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            DieSoldierSCData data = TransferLuaTableToSCData(luaTable);

            // Each packet takes exactly one reward path: Self camp updates anger from Power, and
            // any other camp shows Box as the award count and adds Gold to the battle gold.
            if (ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(data.Team) == BattleCamp.Self)      //杀死敌人，能量奖励
            {
                GUIManager.Instance.BattleUI.UpdateAnger(data.Power, 1);
            }
            else
            {
                GUIManager.Instance.BattleUI.uiView.SetAwardNumText(data.Box);
                ScenesManager.Instance.ScenesData.AddGoldNum(data.Gold);
                GUIManager.Instance.BattleUI.SetGoldNumText();
            }
            
            // DieData carries Power, Gold and Box whichever branch ran above.
            DieData dieData = new DieData(data.LivingId);
            dieData.Anger = data.Power;
            dieData.Gold = data.Gold;
            dieData.Box = data.Box;
            BattleScenes.Instance.RemoveSoldier(dieData);
        }

        private DieSoldierSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            DieSoldierSCData data = new DieSoldierSCData();
            data.Type = (SoldierType)Convert.ToInt32(luaTable["Type"]);
            data.Id = Convert.ToInt32(luaTable["Id"]);
            data.Team = Convert.ToInt32(luaTable["Team"]);
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            data.Gold = Convert.ToInt32(luaTable["Gold"]);
            data.Power = Convert.ToInt32(luaTable["Power"]);
            // Convert.ToBoolean turns a missing IsMagicKill into false instead of throwing.
            data.IsMagicKill = Convert.ToBoolean(luaTable["IsMagicKill"]);
            data.Box = Convert.ToInt32(luaTable["Box"]);
            return data;
        }
    }
}
