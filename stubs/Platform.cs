// Stand-in for the Unity engine's platform layer: PlayerPrefs (kept in a file), Application,
// Screen, Debug (writes to the console), Input (keys that the host sets) and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (ints == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    ints = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return ints;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Each SetInt writes the file at once; Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Application
    {
        /// <summary>The environment variable PERSISTENT_DATA_PATH points it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Path.GetTempPath(), "waterslide-park");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here, unlike Unity, where width and height report the real window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Debug
    {
        /// <summary>Every line logged in this run.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Quiet;

        public static void Log(object message) => Write(message?.ToString());
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);

        static void Write(string line)
        {
            Lines.Add(line);
            if (!Quiet) Console.WriteLine(line);
        }
    }

    public enum KeyCode { None, Space }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host presses a key; GetKeyDown sees it for the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void EndFrame() => down.Clear();
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so the maximum is practically never returned here, while
        /// Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}
