/*
 * Gathers the game's sound and music names as string constants, so every caller passes one
 * spelling; each value matches its constant's name, e.g. FightBgMusic holds "FightBgMusic".
 */
namespace Bow.Audio
{
    /// <summary>
    /// Names of the game's sounds and music, as AudioManager plays them.
    /// </summary>
    public static class AudioName
    {
        public const string MainBgMusic = "MainBgMusic";
        public const string FightBgMusic = "FightBgMusic";
        public const string AttackCastle = "AttackCastle";
        public const string DragonAppear = "DragonAppear";
        public const string EnergyFull = "EnergyFull";
        public const string GetEnergy = "GetEnergy";
        public const string FireSkill = "FireSkill";
        public const string IceSkill = "IceSkill";
        public const string SoldierCheer = "SoldierCheer";
        public const string SoldierCooling = "SoldierCooling";
    }
}
