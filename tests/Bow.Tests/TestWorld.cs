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
        /// <summary>
        /// Destroys every object, clears the singletons and global events, and points the data
        /// path at a new temp folder. Returns that folder.
        /// </summary>
        public static string Reset()
        {
            EngineHost.Reset();
            vp_GlobalEventInternal.Callbacks.Clear();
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
    }
}
