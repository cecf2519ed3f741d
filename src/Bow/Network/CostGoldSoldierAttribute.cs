/*
 * Handles the server's reply to building a soldier with gold. On success it looks up the soldier's
 * SoldierInfo by ID and broadcasts it through the global AddSOLDIERBYTYPE event for listeners to
 * act on. A missing ID or a failed reply is only logged.
 */
using System;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;
using UnityEngine;
using PublicData.SocketData.StoC;
using PublicLibrary.EnumList;
using SoldierInfo = Bow.Data.SoldierInfo;

namespace Bow.Network
{
    /// <summary>
    /// 金币自动造兵返回
    /// </summary>
    public class CostGoldSoldierAttribute : PackageTypeAttribute
    {
        public CostGoldSoldierAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            CostGoldSoldierSCData costGoldSoldierSCData = TransferLuaTableToSCData(luaTable);
            if (costGoldSoldierSCData.IsOK)
            {
                // The lookup uses GetObjectWay.Find, unlike the Create used by the guard and
                // soldier creation handlers.
                SoldierInfo soldierInfo = Data.DataManager.Instance.GetSoldierInfoById(costGoldSoldierSCData.ID, Data.GetObjectWay.Find);
                if (soldierInfo != null)
                {
                    vp_GlobalEvent<SoldierInfo>.Send(Event.EventName.AddSOLDIERBYTYPE, soldierInfo);
                }
                else
                {
                    Debug.LogError("没找到要创建的这个兵!"+costGoldSoldierSCData.ID);
                }
            }
            else
            {
                Debug.Log("金币不足！");
            }
        }

        /// <summary>
        /// A null field converts to 0 or false, and a false IsOK is handled as a failed reply.
        /// </summary>
        private CostGoldSoldierSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            return new CostGoldSoldierSCData()
            {
                ID = Convert.ToInt32(luaTable["ID"]),
                IsOK = Convert.ToBoolean(luaTable["IsOK"])
            };
        }
    }
}
