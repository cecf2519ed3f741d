namespace Bow.Data
{
    /// <summary>
    /// How DataManager hands out a table object.
    /// </summary>
    public enum GetObjectWay
    {
        /// <summary>
        /// The table's own object (shared; changes are seen by every later lookup).
        /// </summary>
        Find = 0,

        /// <summary>
        /// A new copy of the table object for the caller.
        /// </summary>
        Create = 1,
    }
}
