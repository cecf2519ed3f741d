namespace Bow.Event
{
    /// <summary>
    /// Names of the events sent through vp_GlobalEvent and vp_TargetEvent; each value is its name.
    /// </summary>
    public static class EventName
    {
        /// <summary>
        /// Start-up is over: files extracted or updated, resources ready, Lua started.
        /// </summary>
        public const string DOWNLOAD_FILE_OVER = "DOWNLOAD_FILE_OVER";

        /// <summary>
        /// A soldier was bought (argument: its SoldierInfo).
        /// </summary>
        public const string AddSOLDIERBYTYPE = "AddSOLDIERBYTYPE";

        /// <summary>
        /// A skill is cast (argument: the skill id).
        /// </summary>
        public const string PlaySkill = "PlaySkill";

        /// <summary>
        /// A soldier's buy button is to be removed (target event; argument: its SoldierInfo).
        /// </summary>
        public const string RemoveSoldierBtn = "RemoveSoldierBtn";
    }
}
