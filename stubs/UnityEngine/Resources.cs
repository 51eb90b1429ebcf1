// Stand-in for UnityEngine.Resources (engine host, not rebuilt): each JSON file under Resources/
// next to the program is one ScriptableObject, its fields as JsonUtility writes them. The same path
// gives the same instance until the scene is reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static Resources()
        {
            EngineHost.OnReset += loaded.Clear;
        }

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue(path, out var cached)) return cached;
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) return null;
            var asset = ScriptableObject.CreateInstance(systemTypeInstance);
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            return asset;
        }

        /// <summary>Every asset directly in the folder, in file name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Folder, path);
            if (!Directory.Exists(folder)) return new T[0];
            var files = Directory.GetFiles(folder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            var assets = new List<T>();
            foreach (var file in files)
            {
                if (Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), typeof(T)) is T asset) assets.Add(asset);
            }
            return assets.ToArray();
        }

        internal static string PathOf(Object asset)
        {
            foreach (var pair in loaded)
            {
                if (ReferenceEquals(pair.Value, asset)) return pair.Key;
            }
            return null;
        }

        internal static Sprite PlaceholderSprite(string name) => new Sprite { name = name };
    }
}
