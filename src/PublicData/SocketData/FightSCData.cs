using System.Collections.Generic;

namespace PublicData.SocketData
{
    /// <summary>
    /// Why a guard was removed (RemoveGuardSCData.RemoveMode).
    /// </summary>
    public enum GuardRemoveReason
    {
        /// <summary>Removed at the player's request (refunds the guard's DelGold).</summary>
        ChangeGuard = 1,
    }

    /// <summary>
    /// Battle result (also the payload of a fight break).
    /// </summary>
    public class BattleResultSCData
    {
        /// <summary>True when the local player won.</summary>
        public bool IsWin;
        /// <summary>Stars won.</summary>
        public int StarCount;
        /// <summary>Cups won or lost.</summary>
        public int CupCount;
        /// <summary>Boxes won.</summary>
        public int BoxCount;
        /// <summary>Iron won.</summary>
        public int IronCount;
        /// <summary>Stone won.</summary>
        public int StoneCount;
        /// <summary>Wood won.</summary>
        public int WoodCount;
        /// <summary>Food won.</summary>
        public int FoodCount;
        /// <summary>True when the fight time ran out.</summary>
        public bool TimeOverFlag;
        /// <summary>Dead soldiers: troops id to count.</summary>
        public Dictionary<int, int> DieSoldierList;
        /// <summary>Boxes: box id to count.</summary>
        public Dictionary<int, int> BoxList;
    }

    /// <summary>
    /// A guard was removed.
    /// </summary>
    public class RemoveGuardSCData
    {
        /// <summary>GuardRemoveReason value.</summary>
        public int RemoveMode;
        /// <summary>Gold given back by the server.</summary>
        public int GoldNum;
        /// <summary>Troops id of the guard.</summary>
        public int GuardId;
        /// <summary>Living id of the guard.</summary>
        public int LivingId;
    }

    /// <summary>
    /// A skill cast starts.
    /// </summary>
    public class StartUseMagicSCData
    {
        /// <summary>Casting team.</summary>
        public int Team;
        /// <summary>Skill id.</summary>
        public int SkillID;
    }

    /// <summary>
    /// Answer to a guard upgrade.
    /// </summary>
    public class UpGuardSCData
    {
        /// <summary>False when the upgrade was refused.</summary>
        public bool UpgradeSuccess;
        /// <summary>Living id of the guard.</summary>
        public int LivingId;
        /// <summary>Troops id of the upgraded guard.</summary>
        public int GuardId;
        /// <summary>Team of the guard.</summary>
        public int Team;
    }

    /// <summary>
    /// A skill ball or the damage of a cast.
    /// </summary>
    public class UseMagicSCData
    {
        /// <summary>Casting team.</summary>
        public int Team;
        /// <summary>Skill id.</summary>
        public int SkillID;
        /// <summary>Id of this ball within the cast.</summary>
        public int ElementID;
        /// <summary>False: show the ball; true: apply the damage.</summary>
        public bool IsEffect;
        /// <summary>Where the ball falls, in the caster's coordinates.</summary>
        public double Place;
        /// <summary>Units hit.</summary>
        public List<MagicEffectLivingSCData> LivingIdList;
    }

    /// <summary>
    /// One unit hit by a skill.
    /// </summary>
    public class MagicEffectLivingSCData
    {
        /// <summary>Damage to this unit.</summary>
        public int Attack;
        /// <summary>Living id of the unit.</summary>
        public int LivingID;
    }
}
