/*
 * Starts a fight from the server's fight-info packet. It marks the game as being in a fight scene,
 * then rebuilds the nested Lua table into a FightBothSidesData with one FightPlayerInfo per
 * player. Each player holds skills, soldiers and two ID-to-count limit dictionaries. The result is
 * stored in ScenesData.FightData, where the battle-result handler later reads GameType. The
 * handler then hides the main scene through Lua, stops the pickup UI, loads the fight map and
 * opens the cloud transition.
 */
using LuaFramework;
using PublicData;
using System;
using System.Collections.Generic;
using Bow.Data;
using Bow.Scene;
using Bow.UI;
using LuaInterface;
using PublicData.Player;
using PublicData.SocketData;

namespace Bow.Network
{
    /// <summary>
    /// 战斗信息
    /// </summary>
    public class FightInfoAttribute : PackageTypeAttribute
    {
        public FightInfoAttribute()
        { }

        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            GameManager.Instance.GameInfo.SceneType = SceneType.Fight;
            
            FightBothSidesData fightBothSidesData = new FightBothSidesData();
            fightBothSidesData.GameType = Convert.ToInt32(luaTable["GameType"]);
            fightBothSidesData.GameID = Convert.ToInt32(luaTable["GameID"]);
            fightBothSidesData.FightMapId = Convert.ToInt32(luaTable["FightMapId"]);
            fightBothSidesData.FightList = new List<FightPlayerInfo>();
            // FightList and each player's SkillList, FightSoldierList, TroopsLimitCountDic and
            // DragonKnightLimitCountDic must all be Lua tables. An absent one leaves the as-cast
            // null, and ToArray then throws.
            object[] playerTables = (luaTable["FightList"] as LuaTable).ToArray();
            for (int i = 0; i < playerTables.Length; i++)
            {
                LuaTable playerTable = playerTables[i] as LuaTable;
                FightPlayerInfo fightPlayerInfo = new FightPlayerInfo();
                // PlayerID is read as a 64-bit value, unlike the other numeric fields, which are
                // 32-bit.
                fightPlayerInfo.PlayerID = Convert.ToInt64(playerTable["PlayerID"]);
                fightPlayerInfo.Blood = Convert.ToInt32(playerTable["Blood"]);
                fightPlayerInfo.Team = Convert.ToInt32(playerTable["Team"]);
                fightPlayerInfo.HostLevel = Convert.ToInt32(playerTable["HostLevel"]);
                fightPlayerInfo.GuardPosCount = Convert.ToInt32(playerTable["GuardPosCount"]);
                fightPlayerInfo.HeadId = Convert.ToInt32(playerTable["HeadId"]);
                fightPlayerInfo.CupCount = Convert.ToInt32(playerTable["CupCount"]);
                fightPlayerInfo.AddGoldNum = Convert.ToInt32(playerTable["AddGoldNum"]);
                // String fields use a direct cast, so a non-string value throws
                // InvalidCastException while null stays null.
                fightPlayerInfo.PlayerName = (string)playerTable["PlayerName"];
                fightPlayerInfo.SkillList = new List<SkillInfo>();
                object[] skillTables = (playerTable["SkillList"] as LuaTable).ToArray();
                for (int j = 0; j < skillTables.Length; j++)
                {
                    LuaTable skillTable = skillTables[j] as LuaTable;
                    SkillInfo skill = new SkillInfo();
                    skill.ID = Convert.ToInt32(skillTable["ID"]);
                    skill.CostPower = Convert.ToInt32(skillTable["CostPower"]);
                    skill.Name = (string)skillTable["Name"];
                    skill.IconName = (string)skillTable["IconName"]; 
                    skill.AnimationName = (string)skillTable["AnimationName"];
                    skill.HeadSkillEffectName = (string)skillTable["HeadSkillEffectName"];
                    fightPlayerInfo.SkillList.Add(skill);
                }
                fightPlayerInfo.FightSoldierList = new List<FightSoldierInfo>();
                object[] soldierTables = (playerTable["FightSoldierList"] as LuaTable).ToArray();
                for (int k = 0; k < soldierTables.Length; k++)
                {
                    LuaTable soldierTable = soldierTables[k] as LuaTable;
                    FightSoldierInfo soldierInfo = new FightSoldierInfo();
                    soldierInfo.ID = Convert.ToInt32(soldierTable["ID"]);
                    soldierInfo.Count = Convert.ToInt32(soldierTable["Count"]);
                    soldierInfo.DisplayOrder = Convert.ToInt32(soldierTable["DisplayOrder"]);
                    fightPlayerInfo.FightSoldierList.Add(soldierInfo);
                }
                // Each entry is an {ID, Count} table. An ID repeated within one dictionary makes
                // Add throw.
                fightPlayerInfo.TroopsLimitCountDic = new Dictionary<int, int>();
                object[] troopsLimitTables = (playerTable["TroopsLimitCountDic"] as LuaTable).ToArray();
                for (int l = 0; l < troopsLimitTables.Length; l++)
                {
                    LuaTable troopsLimitTable = troopsLimitTables[l] as LuaTable;
                    fightPlayerInfo.TroopsLimitCountDic.Add(Convert.ToInt32(troopsLimitTable["ID"]), Convert.ToInt32(troopsLimitTable["Count"]));
                }
                fightPlayerInfo.DragonKnightLimitCountDic = new Dictionary<int, int>();
                object[] dragonKnightLimitTables = (playerTable["DragonKnightLimitCountDic"] as LuaTable).ToArray();
                for (int m = 0; m < dragonKnightLimitTables.Length; m++)
                {
                    LuaTable dragonKnightLimitTable = dragonKnightLimitTables[m] as LuaTable;
                    fightPlayerInfo.DragonKnightLimitCountDic.Add(Convert.ToInt32(dragonKnightLimitTable["ID"]), Convert.ToInt32(dragonKnightLimitTable["Count"]));
                }
                fightBothSidesData.FightList.Add(fightPlayerInfo);
            }
            // FightData is assigned before the scene switch, so it is already in place when the
            // fight scene starts loading.
            ScenesManager.Instance.ScenesData.FightData = fightBothSidesData;
            LuaToCS.LuaToCSFunction.CallToCommonLuaFunctionWithNoParam("HideMainScenesOnPickUp");
            GUIManager.Instance.PickupUI.StopPickup();
            // FightMapId is cast straight to ScenesType, so map ids share their values with the
            // scene enum.
            ScenesManager.Instance.SwitchScene(((ScenesType)fightBothSidesData.FightMapId));
            ScenesManager.Instance.PlayCloud(CloudTag.Open);
            
        }

    }
}
