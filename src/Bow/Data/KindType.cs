namespace Bow.Data
{
    /// <summary>
    /// Kind of a land soldier (troops table "KindType"). The number is also the key of the kind's
    /// creation limit and the id that restrain rows of id type 1 name.
    /// </summary>
    public enum KindType
    {
        /// <summary>
        /// Foot soldier.
        /// </summary>
        Infantry = 1,

        /// <summary>
        /// Ranged soldier (shoots bullets).
        /// </summary>
        Remote = 2,

        /// <summary>
        /// Mounted soldier.
        /// </summary>
        Cavalry = 3,

        /// <summary>
        /// Siege engine.
        /// </summary>
        Siege = 4,
    }
}
