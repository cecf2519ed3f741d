/*
 * Removes a guard from the battle when the server reports it, first refunding gold and resetting
 * its button when the removal reason is ChangeGuard.
 */
using System;
using PublicData.SocketData;
using Bow.Data;
using Bow.Network;
using Bow.UI;
using Bow.Scene;
using Bow.Solider;
using PublicData.Player;
using LuaInterface;

namespace Bow.Network
{
    public class RemoveGuardAttribute : PackageTypeAttribute
    {
        public RemoveGuardAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            RemoveGuardSCData data = TransferLuaTableToSCData(luaTable);
            // Only ChangeGuard removals refund, and the amount is DelGold from the upgrade config
            // for GuardId; any other RemoveMode goes straight to removal.
            if (data.RemoveMode == (int)GuardRemoveReason.ChangeGuard)
            {
                GUIManager.Instance.BattleUI.ResetSoldierBtnId(data.GuardId, SoldierType.Guard);
                int gold = DataManager.Instance.GetSoldierUpgradeInfoById(data.GuardId).DelGold;
                ScenesManager.Instance.ScenesData.AddGoldNum(gold);
                GUIManager.Instance.BattleUI.SetGoldNumText();
            }
            // Removal runs for every mode: scene data drops the guard entry by guard id and
            // LivingId, then BattleScenes removes the unit through a DieData carrying only
            // LivingId.
            ScenesManager.Instance.ScenesData.RemoveGuardInfo(data.GuardId,data.LivingId);

            BattleScenes.Instance.RemoveSoldier(new DieData(data.LivingId));
        }

        private RemoveGuardSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            RemoveGuardSCData data = new RemoveGuardSCData();
            data.RemoveMode = Convert.ToInt32(luaTable["RemoveMode"]);
            data.GoldNum = Convert.ToInt32(luaTable["GoldNum"]);
            data.GuardId = Convert.ToInt32(luaTable["GuardId"]);
            data.LivingId = Convert.ToInt32(luaTable["LivingId"]);
            return data;
        }
    }
}
