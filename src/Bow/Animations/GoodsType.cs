namespace Bow.Animations
{
    /// <summary>
    /// A reward dropped by a dead enemy; "Battle_" plus the name is its sprite.
    /// </summary>
    public enum GoodsType
    {
        /// <summary>
        /// Battle gold (counted on the gold label).
        /// </summary>
        Gold = 0,

        /// <summary>
        /// Resource box (counted on the award label).
        /// </summary>
        Database = 1,
    }
}
