namespace Bow.Data
{
    /// <summary>
    /// The battle HUD tab a soldier's buy button goes in (troops table "TabOrder"). The name plus
    /// "View" is the tab's child of "TabView" in the battle view.
    /// </summary>
    public enum TabOrder
    {
        /// <summary>
        /// Land soldiers ("TroopView").
        /// </summary>
        Troop = 1,

        /// <summary>
        /// Guards ("GuardView").
        /// </summary>
        Guard = 2,

        /// <summary>
        /// Dragons and air soldiers ("DragonKnightView").
        /// </summary>
        DragonKnight = 3,
    }
}
