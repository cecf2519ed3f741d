using System.Collections.Generic;

namespace PublicData.Player
{
    /// <summary>
    /// Both sides of one battle, as the FightInfo answer gives them.
    /// </summary>
    public class FightBothSidesData
    {
        /// <summary>GameType value of this battle.</summary>
        public int GameType;
        /// <summary>Battle id.</summary>
        public int GameID;
        /// <summary>Battle map; its value is a ScenesType member.</summary>
        public int FightMapId;
        /// <summary>One entry per player.</summary>
        public List<FightPlayerInfo> FightList;
    }

    /// <summary>
    /// One player of a battle.
    /// </summary>
    public class FightPlayerInfo
    {
        /// <summary>Account id of the player.</summary>
        public long PlayerID;
        /// <summary>Castle blood.</summary>
        public int Blood;
        /// <summary>Team number used by every battle message.</summary>
        public int Team;
        /// <summary>Castle level.</summary>
        public int HostLevel;
        /// <summary>Number of guard places.</summary>
        public int GuardPosCount;
        /// <summary>Head picture id.</summary>
        public int HeadId;
        /// <summary>Cups of the player.</summary>
        public int CupCount;
        /// <summary>Gold added per tick.</summary>
        public int AddGoldNum;
        /// <summary>Shown name.</summary>
        public string PlayerName;
        /// <summary>Skills the player can cast.</summary>
        public List<SkillInfo> SkillList;
        /// <summary>Soldiers the player can buy.</summary>
        public List<FightSoldierInfo> FightSoldierList;
        /// <summary>Creation limit per KindType value of the land soldiers.</summary>
        public Dictionary<int, int> TroopsLimitCountDic;
        /// <summary>Creation limit per SoldierType value of the flying tab (DragonKnight, AIR_SOLDIER).</summary>
        public Dictionary<int, int> DragonKnightLimitCountDic;
    }

    /// <summary>
    /// A soldier a player can buy in a battle.
    /// </summary>
    public class FightSoldierInfo
    {
        /// <summary>Troops table id.</summary>
        public int ID;
        /// <summary>How many may be bought.</summary>
        public int Count;
        /// <summary>Button order.</summary>
        public int DisplayOrder;
    }

    /// <summary>
    /// A skill a player can cast in a battle.
    /// </summary>
    public class SkillInfo
    {
        /// <summary>Skill id.</summary>
        public int ID;
        /// <summary>Anger the cast costs.</summary>
        public int CostPower;
        /// <summary>Skill name.</summary>
        public string Name;
        /// <summary>Button sprite.</summary>
        public string IconName;
        /// <summary>Effect prefab under Effect/ (its ball is this name plus "Ball").</summary>
        public string AnimationName;
        /// <summary>Effect shown over the caster's head.</summary>
        public string HeadSkillEffectName;
    }
}
