/*
 * Reacts to a break in the fight connection. The packet is parsed in the same shape as a battle
 * result, then the scene work is handed to Loom.QueueOnMainThread as one action. In a battle
 * scene, the timer stops, units of both camps go idle and ReconnectLoadGame runs. If the game is
 * already in the main scene, the pickup UI stops and GameManager is re-initialised. The fight
 * socket is disconnected in both cases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bow.Data;
using Bow.Scene;
using Bow.Solider;
using Bow.UI;
using LuaFramework;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;
using UnityEngine;

namespace Bow.Network
{
    /// <summary>
    /// 战斗断线
    /// </summary>
    public class FightBreakAttribute : PackageTypeAttribute
    {
        public FightBreakAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            BattleResultSCData battleResultSCData = TransferLuaTableToSCData(luaTable);
            Loom.QueueOnMainThread(()=>
            {
                // Any scene other than MainScene is treated as a battle in progress.
                if (ScenesManager.Instance.CurrentScenes != ScenesType.MainScene)
                {
                    GUIManager.Instance.BattleUI.StopFightTime();
                    BattleScenes.Instance.HideCastleAlert();
                    List<SoldierContext> listEnemy = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1,BattleCamp.Enemy);
                    if (listEnemy!=null)
                    {
                        for (int i = 0; i < listEnemy.Count; i++)
                        {
                            listEnemy[i].Idle();
                        }
                    }
                    List<SoldierContext> listSelf = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1,BattleCamp.Self);
                    if (listSelf!=null)
                    {
                        for (int i = 0; i < listSelf.Count; i++)
                        {
                            listSelf[i].Idle();
                        }
                    }
                    Task task = new Task(ReconnectLoadGame(), true);
                }
                else
                {
                    ScenesManager.Instance.PlayCloud(CloudTag.Open);
                    GUIManager.Instance.PickupUI.StopPickup();
                    GameManager.Instance.Init();
                }
                // The disconnect runs after either branch, as part of the same queued action.
                SocketManager.Instance.DisFightConnect();
            });
        }
        
        /// <summary>
        /// Covers the scene switch with the cloud: close it, wait 1.5 s, switch to MainScene, wait
        /// 1 s, call Lua's ReconnectInFight with the stored account name and password, wait 0.5 s,
        /// then open it again. That is about 3 s of scaled time in all.
        /// </summary>
        IEnumerator ReconnectLoadGame()
        {
            ScenesManager.Instance.PlayCloud(CloudTag.Closure);

            
            yield return new WaitForSeconds(1.5f);
            
            ScenesManager.Instance.SwitchScene(ScenesType.MainScene);
            yield return new WaitForSeconds(1.0f);

            LuaToCS.LuaToCSFunction.CallToLuaFunction("ReconnectInFight", new object[]
            {
                ConfigManager.Instance.AccountName,
                ConfigManager.Instance.Password
            });
            yield return new WaitForSeconds(0.5f);
            ScenesManager.Instance.PlayCloud(CloudTag.Open);
        }

        /// <summary>
        /// Same parsing as the battle-result handler: null fields become 0 or false, DieSoldierList
        /// and BoxList must be Lua tables, and a repeated ID in either list throws.
        /// </summary>
        private BattleResultSCData TransferLuaTableToSCData(LuaTable luaTable)
        {
            BattleResultSCData battleResultSCData = new BattleResultSCData();
            
            battleResultSCData.IsWin = Convert.ToBoolean(luaTable["IsWin"]);
            battleResultSCData.StarCount = Convert.ToInt32(luaTable["StarCount"]);
            battleResultSCData.CupCount = Convert.ToInt32(luaTable["CupCount"]);
            battleResultSCData.BoxCount = Convert.ToInt32(luaTable["BoxCount"]);
            battleResultSCData.IronCount = Convert.ToInt32(luaTable["IronCount"]);
            battleResultSCData.StoneCount = Convert.ToInt32(luaTable["StoneCount"]);
            battleResultSCData.WoodCount = Convert.ToInt32(luaTable["WoodCount"]);
            battleResultSCData.FoodCount = Convert.ToInt32(luaTable["FoodCount"]);
            battleResultSCData.TimeOverFlag = Convert.ToBoolean(luaTable["TimeOverFlag"]);
            battleResultSCData.DieSoldierList = new Dictionary<int, int>();
            object[] dieSoldierTables = (luaTable["DieSoldierList"] as LuaTable).ToArray();
            for (int i = 0; i < dieSoldierTables.Length; i++)
            {
                LuaTable table = dieSoldierTables[i] as LuaTable;
                battleResultSCData.DieSoldierList.Add(Convert.ToInt32(table["ID"]), Convert.ToInt32(table["Count"]));
            }
            battleResultSCData.BoxList = new Dictionary<int, int>();
            object[] boxTables = (luaTable["BoxList"] as LuaTable).ToArray();
            for (int i = 0; i < boxTables.Length; i++)
            {
                LuaTable table = boxTables[i] as LuaTable;
                battleResultSCData.BoxList.Add(Convert.ToInt32(table["ID"]), Convert.ToInt32(table["Count"]));
            }
            
            return battleResultSCData;
        }
    }
}
