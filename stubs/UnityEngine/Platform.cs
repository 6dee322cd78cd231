// Stand-in for Unity's UnityEngine: Application, PlayerPrefs, Input, Screen and Debug on a portrait Android phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage { Belarusian, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Ukrainian, Unknown }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor }

    public static partial class Application
    {
        // EngineHost.Reset sets it.
        public static string persistentDataPath { get; internal set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }

        // As Android ends an app: its activity is paused, then destroyed.
        public static void Quit() { EngineHost.Pause(true); EngineHost.Quit(); EngineHost.QuitRequested = true; }
    }

    // Kept in playerprefs.txt (JSON, type-tagged values) in Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static PlayerPrefs() { EngineHost.Resetting += () => _values = null; }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return _values;
            }
        }

        static string Read(string key, char type)
        {
            string value;
            return Values.TryGetValue(key, out value) && value[0] == type ? value.Substring(2) : null;
        }

        static void Write(string key, char type, string value)
        {
            Values[key] = type + ":" + value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Read(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static float GetFloat(string key, float defaultValue = 0) { string v = Read(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Read(key, 's') ?? defaultValue; }
        public static void SetInt(string key, int value) { Write(key, 'i', value.ToString()); }
        public static void SetFloat(string key, float value) { Write(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Write(key, 's', value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public enum KeyCode { None, Escape, Menu }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; }

        // Only the Android back key (Escape) is ever pressed, through EngineHost.PressBackKey.
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && EngineHost.BackKeyDown; }
    }

    // The size of tk2dCamera's native resolution, so a screen pixel is a world unit under it.
    public static class Screen
    {
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
        public static float dpi { get { return 320; } }
    }

    public static class Debug
    {
        static void Write(string kind, object message) { Console.Error.WriteLine(kind + message); }

        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
