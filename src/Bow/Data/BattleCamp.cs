namespace Bow.Data
{
    /// <summary>
    /// The side a castle, soldier or player stands on in a battle. Self and Enemy are the camps
    /// that hold castles (every camp below None); None means "no camp" and makes lookups fall back
    /// to the team.
    /// </summary>
    public enum BattleCamp
    {
        /// <summary>
        /// The local player's camp. Declared first among its names, so its name is "Self" (the
        /// castle object of this camp is "CastleSelf").
        /// </summary>
        Self = 0,

        /// <summary>
        /// The local player's camp under the name the soldier code uses: the same value as Self.
        /// </summary>
        Mine = Self,

        /// <summary>
        /// The opponent's camp (castle object "CastleEnemy").
        /// </summary>
        Enemy = 1,

        /// <summary>
        /// No camp; also the count of camps that hold a castle.
        /// </summary>
        None = 2,
    }
}
