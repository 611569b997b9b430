// Stand-in for Unity's platform services: PlayerPrefs (a file under persistentDataPath, written on
// each change), Application (paths from settings, the version the host sets, OpenURL through the
// desktop's xdg-open), Resources (PNG files beside the program), Debug (to the console, with its level) and Screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// A value saved by SetString whose text is an integer is read back as that number here,
        /// while Unity keeps the types apart and returns the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }
    }

    public static class Application
    {
        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else a GalraVo folder in the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GalraVo"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>UNITY_STREAMING_ASSETS_PATH, else StreamingAssets beside the program.</summary>
        public static string streamingAssetsPath => Setting("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));

        /// <summary>Set by the host from its own assembly version.</summary>
        public static string version { get; set; } = "";

        /// <summary>
        /// Blocks until xdg-open exits, whereas Unity's call returns at once.
        /// </summary>
        public static void OpenURL(string url) => Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false })?.WaitForExit();
    }

    public static class Resources
    {
        /// <summary>Resources/&lt;path&gt;.png beside the program as a Texture2D; null when absent.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            // Any type other than Texture2D gives null here, unlike Unity, which loads the asset
            // of whatever type is asked for.
            if (typeof(T) != typeof(Texture2D) || !File.Exists(file)) return null;
            var texture = new Texture2D(2, 2) { name = path };
            texture.LoadImage(File.ReadAllBytes(file));
            return texture as T;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    public enum ScreenOrientation
    {
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
    }
}
