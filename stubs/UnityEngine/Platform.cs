// Stand-in for Unity's UnityEngine: Application, Input, Screen and Debug on a portrait Android phone.
using System;

namespace UnityEngine
{
    public enum SystemLanguage { Belarusian, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Ukrainian, Unknown }

    public static partial class Application
    {
        // EngineHost.Reset sets it.
        public static string persistentDataPath { get; internal set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }

        // As Android ends an app: its activity is paused, then destroyed.
        public static void Quit() { EngineHost.Pause(true); EngineHost.Quit(); EngineHost.QuitRequested = true; }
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
