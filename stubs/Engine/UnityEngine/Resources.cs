// Stand-in for Unity's UnityEngine.Resources, TextAsset and AssetBundle (engine stand-in; not the real engine), written for this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A text or binary file asset.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
        public byte[] bytes => m_Bytes;
    }

    /// <summary>An asset bundle (none are loaded off the real engine).</summary>
    public class AssetBundle : Object { }

    /// <summary>Loads assets from EngineHost.ResourcesPath: prefab JSON trees and text assets.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>Loads "&lt;path&gt;.json" (a prefab asset or a TextAsset), else "&lt;path&gt;.txt"/".bytes" as a TextAsset; null when missing.</summary>
        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out Object cached)) return cached;
            string basePath = Path.Combine(EngineHost.ResourcesPath, path);
            Object asset = null;
            string name = Path.GetFileName(path);
            if (File.Exists(basePath + ".json"))
            {
                byte[] bytes = File.ReadAllBytes(basePath + ".json");
                using (JsonDocument doc = JsonDocument.Parse(bytes))
                    asset = Prefab.IsPrefab(doc.RootElement) ? Prefab.Build(doc.RootElement, name) : new TextAsset(name, bytes);
            }
            else if (File.Exists(basePath + ".txt")) asset = new TextAsset(name, File.ReadAllBytes(basePath + ".txt"));
            else if (File.Exists(basePath + ".bytes")) asset = new TextAsset(name, File.ReadAllBytes(basePath + ".bytes"));
            if (asset != null) s_Cache[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>No-op: nothing to unload.</summary>
        public static void UnloadUnusedAssets() { }

        internal static void Clear() => s_Cache.Clear();
    }
}
