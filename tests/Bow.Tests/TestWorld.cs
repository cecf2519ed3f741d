using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Bow.Tests
{
    /// <summary>
    /// Gives each test a clean world: no objects, no game singletons, no event listeners, and a
    /// fresh data folder.
    /// </summary>
    internal static class TestWorld
    {
        private static readonly string s_webUrl = LuaFramework.AppConst.WebUrl;
        private static readonly string s_logUrl = LuaFramework.AppConst.LogUrl;
        private static readonly string s_socketAddress = LuaFramework.AppConst.SocketAddress;
        private static readonly int s_socketPort = LuaFramework.AppConst.SocketPort;

        /// <summary>
        /// Destroys every object, clears the singletons and global events, puts the settings back,
        /// and points the data path at a new temp folder. Returns that folder.
        /// </summary>
        public static string Reset()
        {
            EngineHost.Reset();
            LuaFramework.AppConst.UpdateMode = false;
            LuaFramework.AppConst.WebUrl = s_webUrl;
            LuaFramework.AppConst.LogUrl = s_logUrl;
            LuaFramework.AppConst.SocketAddress = s_socketAddress;
            LuaFramework.AppConst.SocketPort = s_socketPort;
            vp_GlobalEventInternal.Callbacks.Clear();
            // Main-thread actions queued by an earlier test's sockets must not run in this one.
            ((System.Collections.IList)typeof(Loom).GetField("m_actions", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            Bow.Util.AppConfig.UIRoot = null;
            Bow.Util.AppConfig.EffectRoot = null;
            Bow.Util.AppConfig.GameCamera = null;
            Bow.Util.AppConfig.EffectCamera = null;
            foreach (Type type in typeof(Bow.GameStart).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // A singleton is a static field holding an instance of its own class.
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType == type && !type.IsEnum)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            string dataPath = Path.Combine(Path.GetTempPath(), "bow-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
            return dataPath;
        }

        /// <summary>
        /// A GameStart (disabled, so the framework start-up does not run) with its NewPlayer flag,
        /// and a started ConfigManager. Returns ConfigManager.Instance.
        /// </summary>
        public static Bow.Data.ConfigManager StartConfig(bool newPlayer)
        {
            GameObject go = new GameObject("GameStart");
            Bow.GameStart start = go.AddComponent<Bow.GameStart>();
            start.enabled = false;
            start.NewPlayer = newPlayer;
            go.AddComponent<Bow.Data.ConfigManager>();
            EngineHost.Step(0.01f);
            return Bow.Data.ConfigManager.Instance;
        }

        /// <summary>
        /// Runs frames of deltaTime until done() holds or seconds of game time pass; returns done().
        /// </summary>
        public static bool RunUntil(Func<bool> done, float seconds = 10f, float deltaTime = 0.05f)
        {
            for (float t = 0; t < seconds && !done(); t += deltaTime)
            {
                EngineHost.Step(deltaTime);
            }
            return done();
        }

        /// <summary>
        /// Sends the log (Console.Out) to a new writer from now on and returns the writer, so a
        /// test can look for lines such as "[Error] " (exceptions in messages are logged there).
        /// </summary>
        public static StringWriter CaptureLog()
        {
            StringWriter log = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(log));
            return log;
        }

        /// <summary>
        /// A loopback port that is free now.
        /// </summary>
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Like RunUntil, but each frame also takes deltaTime of real time, so answers from other
        /// threads (sockets, a server's timers) arrive while the frames run.
        /// </summary>
        public static bool RunUntilReal(Func<bool> done, float seconds = 10f, float deltaTime = 0.05f)
        {
            for (float t = 0; t < seconds && !done(); t += deltaTime)
            {
                EngineHost.Step(deltaTime);
                System.Threading.Thread.Sleep((int)(deltaTime * 1000));
            }
            return done();
        }
    }
}
