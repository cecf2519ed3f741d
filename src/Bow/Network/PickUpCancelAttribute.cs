/*
 * Handles the reply to cancelling a pickup. When IsCancel is true, it drops the fight connection,
 * stops the pickup UI, opens the cloud transition and asks Lua to show the main panel. A false
 * reply changes nothing.
 */
using Bow.Scene;
using Bow.UI;
using PublicData.Player;
using PublicData.SocketData;
using UnityEngine;
using LuaInterface;
using PublicData.SocketData.StoC.Fight;
using PublicLibrary.EnumList;
using Type = System.Type;
using Convert = System.Convert;

namespace Bow.Network
{
    /// <summary>
    /// 掠夺取消
    /// </summary>
    public class PickUpCancelAttribute : PackageTypeAttribute
    {
        public PickUpCancelAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            PickUpCancelSCData pickUpCancelSCData = TransferLuaTableToSCData(luaTable);
            if (pickUpCancelSCData.IsCancel)
            {
                Debug.Log("取消成功");
                SocketManager.Instance.DisFightConnect();
                GUIManager.Instance.PickupUI.StopPickup();
                ScenesManager.Instance.PlayCloud(CloudTag.Open);
                LuaToCS.LuaToCSFunction.CallToCommonLuaFunctionWithNoParam("ShowMainPanel");
            }
            else
            {
                
            }
        }

        /// <summary>
        /// A null IsCancel converts to false, which the handler treats as not cancelled.
        /// </summary>
        private PickUpCancelSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            return new PickUpCancelSCData()
            {
                IsCancel = Convert.ToBoolean(luaTable["IsCancel"]),
            };
        }
    }
}
