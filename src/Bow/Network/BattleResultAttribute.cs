/*
 * Ends a battle when the result packet arrives from Lua. It converts the table to a
 * BattleResultSCData, clears the battle UI's fight flag, drops the fight connection and the
 * reconnect flag, then settles the scene. Losing units are removed or set idle, and winning units
 * cheer. The result panel shows after a delay, or at once if the winning camp has no soldier list.
 * Finally the outcome goes to the Lua function FightMainQuest, and each dead-soldier entry is
 * passed to Lua one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Bow.Audio;
using Bow.Data;
using Bow.Scene;
using Bow.Solider;
using Bow.UI;
using LuaFramework;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;
using UnityEngine;

using System;
using PublicData.SocketData.StoC;
using PublicLibrary.EnumList;

namespace Bow.Network
{
    /// <summary>
    /// 战斗结束数据包
    /// </summary>
    public class BattleResultAttribute : PackageTypeAttribute
    {
        public BattleResultAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            BattleResultSCData battleResultSCData = TransferLuaTableToSCData(luaTable);
            
            GUIManager.Instance.BattleUI.uiModel.FightFlag = false;
            
            SocketManager.Instance.DisFightConnect();
            
            ConfigManager.Instance.ReconnectFlag = false;

            // When the battle did not end by timeout, the timer is stopped and the loser's castle
            // blood is cleared: the Enemy camp when IsWin is true, otherwise Self. On a timeout
            // both are left as they are.
            if (battleResultSCData.TimeOverFlag == false)
            {
                GUIManager.Instance.BattleUI.StopFightTime();
                BattleScenes.Instance.ClearCastleBlood((battleResultSCData.IsWin ? BattleCamp.Enemy : BattleCamp.Self));
            }

            BattleScenes.Instance.HideCastleAlert();

            // The result data is set before either path below can show the result panel, so the
            // panel always holds this battle's data.
            GUIManager.Instance.ResultUI.uiModel.Data = battleResultSCData;

            BattleCamp losingCamp = (battleResultSCData.IsWin ? BattleCamp.Enemy : BattleCamp.Self);
            List<SoldierContext> losingSoldiers = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1, losingCamp);
            if (losingSoldiers!=null)
            {
                for (int i = 0; i < losingSoldiers.Count; i++)
                {
                    // The loser's crew units are removed only when the battle did not time out;
                    // every other losing unit, and crew after a timeout, goes idle.
                    if (losingSoldiers[i].Info.SoldierType == (int)SoldierType.Crew && battleResultSCData.TimeOverFlag == false)
                    {
                        losingSoldiers[i].RemoveSoldier();
                    }
                    else
                    {
                        losingSoldiers[i].Idle();
                    }
                }
            }

            BattleCamp winningCamp = (battleResultSCData.IsWin ? BattleCamp.Self : BattleCamp.Enemy);
            List<SoldierContext> winningSoldiers = ScenesManager.Instance.ScenesData.GetSoldierContextByCamp(-1, winningCamp);
            if (winningSoldiers!=null)
            {
                for (int i = 0; i < winningSoldiers.Count; i++)
                {
                    winningSoldiers[i].Cheer();
                }
                // The cheer sound and the delayed panel run inside ShowResultTask. If the winning
                // camp has no soldier list, the panel is shown immediately instead.
                Task task = new Task(ShowResultTask(), true);
            }
            else
            {
                GUIManager.Instance.ResultUI.Show();
            }
            
            LuaManager luaManager = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
            luaManager.DoFile("CSToLuaFunction.lua");
            // The arguments are 1 or 0 for the win, the cup count, and the GameType stored in
            // FightData by the fight-info handler. For example, a win with 30 cups sends (1, 30,
            // GameType).
            luaManager.CallFunction("FightMainQuest", new object[]
            {
                (battleResultSCData.IsWin ? 1 : 0),
                battleResultSCData.CupCount,
                ScenesManager.Instance.ScenesData.FightData.GameType
            });
            
            if (battleResultSCData.DieSoldierList != null)
            {
                foreach (var item in battleResultSCData.DieSoldierList.Keys)
                {
                    LuaToCS.LuaToCSFunction.SoldierDieHandlerToLua(item, battleResultSCData.DieSoldierList[item]);
                }
            }
        }

        /// <summary>
        /// Copies the result table field by field, and a null field value converts to 0 or false.
        /// DieSoldierList and BoxList must be Lua tables of {ID, Count} entries. Each ID may appear
        /// only once per list, because Dictionary.Add throws on a repeated key.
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

        /// <summary>
        /// Plays the soldier cheer sound, waits three seconds of scaled game time, then shows the
        /// result panel.
        /// </summary>
        IEnumerator ShowResultTask()
        {
            AudioManager.Instance.Play(AudioName.SoldierCheer, true);
            yield return new WaitForSeconds(3);
            GUIManager.Instance.ResultUI.Show();
        }
        
    }
}
