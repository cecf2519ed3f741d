/*
 * Starts a skill cast from a server packet: the cast effect plays for either team, and only the
 * player's own camp pays the skill's power cost.
 */
using System;
using Bow.Skill;
using Bow.UI;
using Bow.Scene;
using Bow.Data;
using PublicData.SocketData;
using PublicData.Player;
using LuaInterface;

namespace Bow.Network
{
    public class StartUseMagicAttribute : PackageTypeAttribute
    {
        public StartUseMagicAttribute()
        {

        }

        public override void HandleFightPkgFromLua(int secondCode,LuaTable luaTable)
        {
            StartUseMagicSCData startUseMagicData = new StartUseMagicSCData();
            startUseMagicData.Team = Convert.ToInt32(luaTable["Team"]); ;
            startUseMagicData.SkillID = Convert.ToInt32(luaTable["SkillID"]); ;

            // 播放技能释放动画
            BattleScenes.Instance.StartPlaySkillEffect(startUseMagicData);

            // The cost is CostPower from the SkillInfo held for this team and skill id, which must
            // exist, and it is passed with -1 where the kill reward passes 1.
            if (ScenesManager.Instance.ScenesData.GetPlayerCampByTeam(startUseMagicData.Team) == BattleCamp.Self)
            {
                SkillInfo info = ScenesManager.Instance.ScenesData.GetSkillByTeamAndId(startUseMagicData.Team, startUseMagicData.SkillID);
                GUIManager.Instance.BattleUI.UpdateAnger(info.CostPower, -1);
            }
        }
    }
}
