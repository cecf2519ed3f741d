// Stand-in for Unity's UnityEngine.Application, RuntimePlatform and Screen (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Platform the player runs on.</summary>
    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11 }

    /// <summary>Application settings and level loading.</summary>
    public static class Application
    {
        /// <summary>Writable data folder (set by the host).</summary>
        public static string persistentDataPath { get; set; } = "";
        /// <summary>Shipped app content folder (set by the host).</summary>
        public static string streamingAssetsPath { get; set; } = "";
        /// <summary>Always a desktop player, so Android-only branches are skipped.</summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>Set by Quit(); the host stops its loop.</summary>
        public static bool IsQuitRequested { get; set; }

        /// <summary>At the end of this frame destroys the scene objects not kept by DontDestroyOnLoad, then asks EngineHost.SceneLoader to build the level.</summary>
        public static void LoadLevel(string name) => EngineHost.RequestLevel(name);

        public static void Quit() { Debug.Log("Application.Quit"); IsQuitRequested = true; }
    }

    /// <summary>Screen size and settings (settable by the host).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }
}
