namespace LuaFramework
{
    /// <summary>
    /// Start-up settings of the framework. They are plain static fields so that the host can set
    /// them (from its arguments) before the managers start; every address is a setting.
    /// </summary>
    public static class AppConst
    {
        /// <summary>
        /// True: GameManager checks <see cref="WebUrl"/> for a new version and downloads changed
        /// files before Lua starts. False: the local files are used as they are.
        /// </summary>
        public static bool UpdateMode = false;

        /// <summary>
        /// Folder URL (ending with "/") holding versions.txt, files.txt and the update files.
        /// </summary>
        public static string WebUrl = "http://127.0.0.1:8080/";

        /// <summary>
        /// URL prefix of the event log; ConfigManager appends "uuid|event|time".
        /// </summary>
        public static string LogUrl = "http://127.0.0.1:8080/log?";

        /// <summary>
        /// Address of the main game server.
        /// </summary>
        public static string SocketAddress = "127.0.0.1";

        /// <summary>
        /// Port of the main game server.
        /// </summary>
        public static int SocketPort = 9000;
    }
}
