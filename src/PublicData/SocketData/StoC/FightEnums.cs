namespace PublicData.SocketData.StoC
{
    /// <summary>
    /// SoldierWalkStopSCData.WalkFlag.
    /// </summary>
    public enum SoldierWalkFlagType
    {
        /// <summary>The soldier walks at the given speed.</summary>
        Walk = 1,
        /// <summary>The soldier stops at the given place.</summary>
        Stop = 2,
    }

    /// <summary>
    /// How a buff value is applied (SoldierEffectSCData.AddType); any other value adds the value
    /// itself.
    /// </summary>
    public enum EffectAddValueType
    {
        /// <summary>The value is in parts per 10000 of the soldier's base value.</summary>
        BasePercent = 1,
    }

    /// <summary>
    /// Team buffs (SoldierEffectSCData.EffectType); the names are also the icon names in the
    /// buff grid prefab. The icon loop runs from 1 to Power.
    /// </summary>
    public enum SoldierEffectSkillType
    {
        /// <summary>More blood.</summary>
        Blood = 1,
        /// <summary>More attack.</summary>
        Attack = 2,
        /// <summary>More damage to buildings.</summary>
        BuildDamage = 3,
        /// <summary>Power icon only.</summary>
        Power = 4,
    }

    /// <summary>
    /// The land soldier types that take team buffs; values are SoldierType values.
    /// </summary>
    public enum SolderiType
    {
        /// <summary>SoldierType.Common.</summary>
        Pikeman = 1,
        /// <summary>SoldierType.SpecialUnit.</summary>
        Swordsman = 2,
    }
}
