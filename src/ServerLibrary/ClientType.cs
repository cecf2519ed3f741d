namespace ServerLibrary
{
    /// <summary>
    /// The servers the game talks to. The value is the server id that Lua and
    /// GameSocketOut.SendSocketPkg use.
    /// </summary>
    public enum ClientType
    {
        /// <summary>Main (game) server.</summary>
        Main = 1,
        /// <summary>Building server; its packets always carry a sub-code byte.</summary>
        Build = 2,
        /// <summary>Fight server; packets of code 3 carry a sub-code byte.</summary>
        Fight = 3,
        /// <summary>Chat server.</summary>
        Chat = 4,
    }
}
