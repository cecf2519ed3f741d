namespace PublicData.Player
{
    /// <summary>
    /// The soldier type column of the troops table (SoldierInfo.SoldierType). The code names each
    /// type under several names (table kind, HUD counter key, rarity, role); names of one thing
    /// share a value. Bought units of an online battle must be of type 1 to 4, since the HUD keeps
    /// counters only for the melee, guard and flying tabs (the aircraft type counts as flying).
    /// </summary>
    public enum SoldierType
    {
        /// <summary>Common land soldiers (troop tab, limits per KindType).</summary>
        Troops = 1,
        /// <summary>Same as Troops.</summary>
        Common = 1,
        /// <summary>Same as Troops (rarity name).</summary>
        SR = 1,
        /// <summary>Same as Troops (HUD name).</summary>
        LAND_SOLDIER = 1,
        /// <summary>Same as Troops (HUD tab key).</summary>
        Enum_Melee = 1,

        /// <summary>Special land units (placed on the ground, counted on the flying tab).</summary>
        Knight = 2,
        /// <summary>Same as Knight.</summary>
        SpecialUnit = 2,
        /// <summary>Same as Knight (rarity name).</summary>
        SSR = 2,
        /// <summary>Same as Knight (HUD name; folded into the DragonKnight counter).</summary>
        AIR_SOLDIER = 2,
        /// <summary>Same as Knight (HUD tab key).</summary>
        Enum_Aircraft = 2,

        /// <summary>Guards (defence towers) standing at the castle.</summary>
        Guard = 3,
        /// <summary>Same as Guard (table name).</summary>
        Turret = 3,
        /// <summary>Same as Guard (HUD name).</summary>
        GUARD_SOLDIER = 3,
        /// <summary>Same as Guard (HUD tab key).</summary>
        Enum_Guard = 3,

        /// <summary>Dragons: placed in the air, fight only castles.</summary>
        Dragon = 4,
        /// <summary>Same as Dragon (attack-loop name).</summary>
        Build = 4,
        /// <summary>Same as Dragon (HUD name).</summary>
        DragonKnight = 4,
        /// <summary>Same as Dragon (HUD tab key).</summary>
        Enum_Fly = 4,

        /// <summary>Castle heroes: archers on the castle, never bought.</summary>
        Hero = 5,
        /// <summary>Same as Hero (ranged, attacks from where it stands).</summary>
        Archer = 5,
        /// <summary>Same as Hero (the castle's crew, removed when the castle falls).</summary>
        Crew = 5,
    }
}
