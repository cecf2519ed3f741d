namespace Bow.UI
{
    /// <summary>
    /// What the alert's confirm button does.
    /// </summary>
    public enum AlertType
    {
        /// <summary>
        /// Connects to the main server again.
        /// </summary>
        ConnectServerFail = 0,

        /// <summary>
        /// The server is under maintenance: exits the game.
        /// </summary>
        ServerMaintenance = 1,

        /// <summary>
        /// Connects to the fight server again and asks to rejoin the fight.
        /// </summary>
        ReconnectFight = 2,

        /// <summary>
        /// A new client is out: opens the store page (Android only).
        /// </summary>
        GoToShopUpdateAPP = 3,
    }
}
