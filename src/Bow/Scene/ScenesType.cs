namespace Bow.Scene
{
    /// <summary>
    /// The game's levels. The name is the level name that is loaded; a battle map's value is its
    /// FightMapId.
    /// </summary>
    public enum ScenesType
    {
        /// <summary>
        /// The main (home) scene.
        /// </summary>
        MainScene = 0,

        /// <summary>
        /// Battle map 1.
        /// </summary>
        Battle1 = 1,

        /// <summary>
        /// Battle map 2.
        /// </summary>
        Battle2 = 2,

        /// <summary>
        /// Battle map 3 (its castles use the second hit effect).
        /// </summary>
        Battle3 = 3,
    }
}
