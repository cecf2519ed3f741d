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

        /// <summary>
        /// Builds both sides' battle data from the server table, stores it, then leaves matchmaking
        /// and loads the battle map.
        /// </summary>
        public override void HandleFightPkgFromLua(int secondCode, LuaTable luaTable)
        {
            // Set before parsing, so it is already Fight if parsing throws part way.
            GameManager.Instance.GameInfo.SceneType = SceneType.Fight;
            
            FightBothSidesData fightBothSidesData = new FightBothSidesData();
            fightBothSidesData.GameType = Convert.ToInt32(luaTable["GameType"]);
            fightBothSidesData.GameID = Convert.ToInt32(luaTable["GameID"]);
            fightBothSidesData.FightMapId = Convert.ToInt32(luaTable["FightMapId"]);
            fightBothSidesData.FightList = new List<FightPlayerInfo>();
            // Each entry is one player. Missing nested tables throw on ToArray, and duplicate IDs
            // in the limit lists throw on Add.
            object[] source = (luaTable["FightList"] as LuaTable).ToArray();
            for (int i = 0; i < source.Length; i++)
            {
                LuaTable table = source[i] as LuaTable;
                FightPlayerInfo fightPlayerInfo = new FightPlayerInfo();
                fightPlayerInfo.PlayerID = Convert.ToInt64(table["PlayerID"]);
                fightPlayerInfo.Blood = Convert.ToInt32(table["Blood"]);
                fightPlayerInfo.Team = Convert.ToInt32(table["Team"]);
                fightPlayerInfo.HostLevel = Convert.ToInt32(table["HostLevel"]);
                fightPlayerInfo.GuardPosCount = Convert.ToInt32(table["GuardPosCount"]);
                fightPlayerInfo.HeadId = Convert.ToInt32(table["HeadId"]);
                fightPlayerInfo.CupCount = Convert.ToInt32(table["CupCount"]);
                fightPlayerInfo.AddGoldNum = Convert.ToInt32(table["AddGoldNum"]);
                fightPlayerInfo.PlayerName = (string)table["PlayerName"];
                fightPlayerInfo.SkillList = new List<SkillInfo>();
                object[] items = (table["SkillList"] as LuaTable).ToArray();
                for (int j = 0; j < items.Length; j++)
                {
                    LuaTable table2 = items[j] as LuaTable;
                    SkillInfo s = new SkillInfo();
                    s.ID = Convert.ToInt32(table2["ID"]);
                    s.CostPower = Convert.ToInt32(table2["CostPower"]);
                    s.Name = (string)table2["Name"];
                    s.IconName = (string)table2["IconName"]; 
                    s.AnimationName = (string)table2["AnimationName"];
                    s.HeadSkillEffectName = (string)table2["HeadSkillEffectName"];
                    fightPlayerInfo.SkillList.Add(s);
                }
                fightPlayerInfo.FightSoldierList = new List<FightSoldierInfo>();
                object[] objArray3 = (table["FightSoldierList"] as LuaTable).ToArray();
                for (int k = 0; k < objArray3.Length; k++)
                {
                    LuaTable table3 = objArray3[k] as LuaTable;
                    FightSoldierInfo info3 = new FightSoldierInfo();
                    info3.ID = Convert.ToInt32(table3["ID"]);
                    info3.Count = Convert.ToInt32(table3["Count"]);
                    info3.DisplayOrder = Convert.ToInt32(table3["DisplayOrder"]);
                    fightPlayerInfo.FightSoldierList.Add(info3);
                }
                fightPlayerInfo.TroopsLimitCountDic = new Dictionary<int, int>();
                object[] objArray4 = (table["TroopsLimitCountDic"] as LuaTable).ToArray();
                for (int l = 0; l < objArray4.Length; l++)
                {
                    LuaTable table4 = objArray4[l] as LuaTable;
                    fightPlayerInfo.TroopsLimitCountDic.Add(Convert.ToInt32(table4["ID"]), Convert.ToInt32(table4["Count"]));
                }
                fightPlayerInfo.DragonKnightLimitCountDic = new Dictionary<int, int>();
                object[] objArray5 = (table["DragonKnightLimitCountDic"] as LuaTable).ToArray();
                for (int m = 0; m < objArray5.Length; m++)
                {
                    LuaTable table5 = objArray5[m] as LuaTable;
                    fightPlayerInfo.DragonKnightLimitCountDic.Add(Convert.ToInt32(table5["ID"]), Convert.ToInt32(table5["Count"]));
                }
                fightBothSidesData.FightList.Add(fightPlayerInfo);
            }
            // The data must be stored before the scene switch, so the battle scene can read it
            // while loading.
            ScenesManager.Instance.ScenesData.FightData = fightBothSidesData;
            LuaToCS.LuaToCSFunction.CallToCommonLuaFunctionWithNoParam("HideMainScenesOnPickUp");
            GUIManager.Instance.PickupUI.StopPickup();
            // The map ID is used directly as a ScenesType value, so map IDs must match that enum.
            ScenesManager.Instance.SwitchScene(((ScenesType)fightBothSidesData.FightMapId));
            ScenesManager.Instance.PlayCloud(CloudTag.Open);
            
        }

    }
}
