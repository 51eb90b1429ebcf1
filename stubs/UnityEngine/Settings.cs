// Stand-in for the engine's settings and audio mixer (engine host and audio device, not rebuilt):
// values kept as set. PlayerPrefs are kept in a JSON file in Application.persistentDataPath,
// written on each change and read again for each new scene.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        static PlayerPrefs()
        {
            EngineHost.OnReset += () => values = null;
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, object>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var value) && value is long number ? (int)number : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var value) && value is double number ? (float)number : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;

        public static void SetInt(string key, int value) => Set(key, (long)value);

        public static void SetFloat(string key, float value) => Set(key, (double)value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));

        /// <summary>
        /// Each set writes the file at once in this stub; Unity writes PlayerPrefs to disk on Save
        /// or when the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Always true here, for any name; Unity returns false when no exposed parameter has that
        /// name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
