using Bow.Network;

namespace PublicData.SocketData
{
    /// <summary>
    /// First codes of the fight server's packets. AbstractEnumList reads the handler attribute of
    /// each member; SocketManager registers the fight client with this enum.
    /// </summary>
    public enum FightPackageTypeEnum
    {
        /// <summary>Pick-up (matchmaking): request with PickUpData, answer with the battle data.</summary>
        [FightInfo]
        FightInfo = 2,
        /// <summary>Battle packets; a sub-code byte (FightTwoPackageTypeEnum) follows.</summary>
        [Fight]
        Fight = 3,
        /// <summary>Pick-up cancel: request without payload, answer with PickUpCancelSCData.</summary>
        [PickUpCancel]
        PickUpCancel = 5,
    }

    /// <summary>
    /// Sub-codes of fight packets (first code 3). A request sent with a sub-code is answered
    /// with the same sub-code; the other members are messages the server sends by itself.
    /// </summary>
    public enum FightTwoPackageTypeEnum
    {
        /// <summary>Create soldier (request CreateSoldierCSData).</summary>
        [CreateSoldier]
        CreateSoldier = 1,
        /// <summary>A soldier walks or stops.</summary>
        [SoldierWalkStop]
        SoldierWalkStop = 2,
        /// <summary>A soldier starts attacking soldiers.</summary>
        [SoldierAttack]
        SoldierAttack = 3,
        /// <summary>Remove guard (request DelGuardCSData).</summary>
        [RemoveGuard]
        RemoveGuard = 4,
        /// <summary>Upgrade guard (request UpGuardCSData).</summary>
        [UpGuard]
        UpGuard = 5,
        /// <summary>Cast a skill (request UseMagicCSData); the answer carries the balls and damage.</summary>
        [UseMagic]
        UseMagic = 6,
        /// <summary>A soldier starts attacking a castle.</summary>
        [SoldierAttackCastle]
        SoldierAttackCastle = 7,
        /// <summary>A soldier died.</summary>
        [SoldierDied]
        SoldierDied = 8,
        /// <summary>A skill cast starts.</summary>
        [StartUseMagic]
        StartUseMagic = 9,
        /// <summary>The battle is over.</summary>
        [BattleResult]
        BattleResult = 10,
        /// <summary>Create guard (request CreateGuardCSData).</summary>
        [CreateGuard]
        CreateGuard = 11,
        /// <summary>A team buff is added or removed.</summary>
        [SoldierEffectSkill]
        SoldierEffectSkill = 12,
        /// <summary>Soldier position update (ignored by the client).</summary>
        [UpdateSoldierPos]
        UpdateSoldierPos = 13,
        /// <summary>The battle broke off.</summary>
        [FightBreak]
        FightBreak = 14,
        /// <summary>Buy a soldier with gold (request CostGoldSoldierCSData).</summary>
        [CostGoldSoldier]
        CostGoldSoldier = 15,
        /// <summary>Reconnect (request ReconnectFightCSData); the answer rebuilds the battle.</summary>
        [ReconnectInfo]
        ReconnectInfo = 16,
    }
}
