// Stand-in for Unity's Application, Time, Debug, PlayerPrefs, Resources and TextAsset, plus the engine enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        /// <summary>Where PlayerPrefs and the game's files are kept; set by the host and by tests.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        /// <summary>
        /// Always Android, unlike Unity, which reports the platform actually running; isEditor is
        /// likewise fixed to false.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; } = -1;

        /// <summary>True once the game has called Quit.</summary>
        public static bool hasQuit { get; internal set; }

        public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }
        public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index), null); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(name, op);
            return op;
        }

        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        /// <summary>
        /// The program keeps running after this call in this stub, unlike a Unity player, which
        /// ends.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Quit]");
            Engine.Broadcast("OnApplicationQuit");
            hasQuit = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>Turns the log lines off, as a release player's quiet console.</summary>
        public static bool enabled = true;
        public static void Log(object message) { if (enabled) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (enabled) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { if (enabled) Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { if (enabled) Console.WriteLine("Exception: " + exception); }
    }

    /// <summary>Keys kept in one file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Writes the file on every change, unlike Unity, which writes to disk on Save or when
            // the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's', out string v) ? v : defaultValue; }

        static bool Get(string key, char type, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out string stored) || stored.Length == 0 || stored[0] != type) return false;
            value = stored.Substring(1);
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        /// <summary>
        /// Encodes the text as UTF-8 again, unlike Unity, which gives the file's raw bytes, so data
        /// that is not text may not come back unchanged.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    /// <summary>The game's Resources folder: text files as TextAsset, window views under Windows/ as prefabs.</summary>
    public static class Resources
    {
        /// <summary>The folder that holds the game's resources; by default Resources/ beside the program.</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(root + path, out Object cached) && cached) return cached;
            string file = new[] { ".json", ".txt", ".bytes" }.Select(ext => Path.Combine(root, path + ext)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            Object asset = path.StartsWith("Windows/") ? View.Build(Path.GetFileName(path), text) : new TextAsset { text = text, name = Path.GetFileName(path) };
            loaded[root + path] = asset;
            return asset;
        }

        /// <summary>
        /// Unloads nothing and is done at once, unlike Unity, which frees unreferenced assets
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
