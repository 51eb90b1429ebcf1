// Stand-in for UnityEngine.Application (engine host, not rebuilt): the persistent data folder and
// Quit, which ends the player loop after OnApplicationQuit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isPlaying => true;
        public static string companyName => "DefaultCompany";
        public static string productName => "Streamer";

        /// <summary>PERSISTENT_DATA_PATH when set, else the folder Unity uses on Linux.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }
}
