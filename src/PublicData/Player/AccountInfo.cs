namespace PublicData.Player
{
    /// <summary>
    /// The logged-in account, as ConfigManager.AccountInfo keeps it.
    /// </summary>
    public class AccountInfo
    {
        /// <summary>Account id; sent as the packet client id and matched against FightPlayerInfo.PlayerID.</summary>
        public long Id;
        /// <summary>Login tick given by the main server; sent as packet Parameter2.</summary>
        public int LoginTick;
        /// <summary>Account type (1 is also saved on the Android side).</summary>
        public int AccountType;
        /// <summary>Account name.</summary>
        public string Account;
        /// <summary>Password.</summary>
        public string Password;
    }
}
