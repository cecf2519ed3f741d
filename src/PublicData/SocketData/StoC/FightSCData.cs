using System.Collections.Generic;
using PublicData.Player;

namespace PublicData.SocketData.StoC
{
    /// <summary>
    /// Answer to buying a soldier with gold.
    /// </summary>
    public class CostGoldSoldierSCData
    {
        /// <summary>Troops id.</summary>
        public int ID;
        /// <summary>False when the gold was not enough.</summary>
        public bool IsOK;
    }

    /// <summary>
    /// A guard was created (also one guard of a reconnect).
    /// </summary>
    public class CreateGuardSCData
    {
        /// <summary>Soldier type of the guard.</summary>
        public SoldierType Type;
        /// <summary>Troops id.</summary>
        public int Id;
        /// <summary>Living id.</summary>
        public int LivingId;
        /// <summary>Team.</summary>
        public int Team;
        /// <summary>Guard place index.</summary>
        public int PosIndex;
        /// <summary>Attack.</summary>
        public int Attack;
        /// <summary>Defence.</summary>
        public int Defence;
        /// <summary>Blood.</summary>
        public int Blood;
    }

    /// <summary>
    /// A soldier on the field (one soldier of a reconnect).
    /// </summary>
    public class CreateSoldierSCData
    {
        /// <summary>Soldier type.</summary>
        public SoldierType Type;
        /// <summary>Troops id.</summary>
        public int Id;
        /// <summary>Living id.</summary>
        public int LivingId;
        /// <summary>Team.</summary>
        public int Team;
        /// <summary>Attack.</summary>
        public int Attack;
        /// <summary>Defence.</summary>
        public int Defence;
        /// <summary>Full blood.</summary>
        public int Blood;
        /// <summary>Blood left.</summary>
        public int CurrentBlood;
    }

    /// <summary>
    /// A soldier starts attacking soldiers.
    /// </summary>
    public class SoldierBeginAttackSCData
    {
        /// <summary>Living id of the attacker.</summary>
        public int LivingID;
        /// <summary>Where the attacker stands.</summary>
        public double Place;
        /// <summary>The targets.</summary>
        public List<SoldierBeAttackSCData> HitIdList;
    }

    /// <summary>
    /// One target of an attack.
    /// </summary>
    public class SoldierBeAttackSCData
    {
        /// <summary>Living id of the target.</summary>
        public int LivingID;
        /// <summary>Where the target stands.</summary>
        public double Place;
    }

    /// <summary>
    /// A soldier starts attacking a castle.
    /// </summary>
    public class SoldierBeginAttackCastleSCData
    {
        /// <summary>Living id of the attacker.</summary>
        public int LivingID;
        /// <summary>Team whose castle is attacked.</summary>
        public int Team;
        /// <summary>Where the attacker stands.</summary>
        public double SoldierPlace;
        /// <summary>Whether the castle is hit.</summary>
        public bool IsHit;
    }

    /// <summary>
    /// A soldier died.
    /// </summary>
    public class DieSoldierSCData
    {
        /// <summary>Soldier type.</summary>
        public SoldierType Type;
        /// <summary>Troops id.</summary>
        public int Id;
        /// <summary>Team of the dead soldier.</summary>
        public int Team;
        /// <summary>Living id.</summary>
        public int LivingId;
        /// <summary>Gold for the killer.</summary>
        public int Gold;
        /// <summary>Anger for the loser.</summary>
        public int Power;
        /// <summary>Killed by a skill.</summary>
        public bool IsMagicKill;
        /// <summary>Boxes for the killer.</summary>
        public int Box;
    }

    /// <summary>
    /// A team buff is added or removed.
    /// </summary>
    public class SoldierEffectSCData
    {
        /// <summary>SoldierEffectSkillType value.</summary>
        public int EffectType;
        /// <summary>Buff value.</summary>
        public int ValueCount;
        /// <summary>Team.</summary>
        public int Team;
        /// <summary>True to add, false to remove.</summary>
        public bool IsAdd;
        /// <summary>How the value applies.</summary>
        public EffectAddValueType AddType;
    }

    /// <summary>
    /// A soldier walks or stops.
    /// </summary>
    public class SoldierWalkStopSCData
    {
        /// <summary>Living id.</summary>
        public int LivingId;
        /// <summary>Speed in 1/10000 units per physics step.</summary>
        public int Speed;
        /// <summary>Place of the soldier.</summary>
        public double OffX;
        /// <summary>Walk or stop.</summary>
        public SoldierWalkFlagType WalkFlag;
    }

    /// <summary>
    /// The battle state sent after a reconnect.
    /// </summary>
    public class ReconnectSCData
    {
        /// <summary>Soldiers on the field.</summary>
        public List<CreateSoldierSCData> SoldierList;
        /// <summary>Walk state of the soldiers.</summary>
        public List<SoldierWalkStopSCData> WalkSoldierList;
        /// <summary>Guards on the field.</summary>
        public List<CreateGuardSCData> GuardList;
        /// <summary>Team buffs.</summary>
        public List<SoldierEffectSCData> EffectList;
        /// <summary>The local player's creation queue.</summary>
        public SoldierWatingData WaitInfo;
        /// <summary>Soldiers used: troops id to count.</summary>
        public Dictionary<int, int> UseSoldierCountList;
        /// <summary>Own castle blood.</summary>
        public int Blood;
        /// <summary>Enemy castle blood.</summary>
        public int EnemyBlood;
        /// <summary>Gold.</summary>
        public int Gold;
        /// <summary>Anger.</summary>
        public int Power;
        /// <summary>Boxes won.</summary>
        public int BoxCount;
        /// <summary>Seconds of fight time left.</summary>
        public int GameRemainTime;
    }

    /// <summary>
    /// The creation queue of a reconnect.
    /// </summary>
    public class SoldierWatingData
    {
        /// <summary>Troops id being created, 0 for none.</summary>
        public int FirstID;
        /// <summary>Time left for it.</summary>
        public int WaitTime;
        /// <summary>Troops ids waiting after it.</summary>
        public List<int> WaitList;
    }
}
