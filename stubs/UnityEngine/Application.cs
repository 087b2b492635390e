// Stand-in for the Unity engine (UnityEngine.Application): data paths from the settings (GAME_DATA_DIR,
// GAME_PERSISTENT_DIR), internet reachability (GAME_INTERNET=1), Quit, OpenURL, log
// callbacks; and the enums that go with it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static readonly List<LogCallback> _logCallbacks = new List<LogCallback>();

        // GAME_DATA_DIR: the folder holding StreamingAssets/ and Resources/ (default: beside the program).
        internal static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory.TrimEnd('/', '\\') : Path.GetFullPath(dir);
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(DataDir, "StreamingAssets"); } }

        // GAME_PERSISTENT_DIR, or a folder under the user's local application data; made if missing.
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CardGame");
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// In this stub, reachability comes from the GAME_INTERNET setting and not from the
        /// device's connection, as it does in Unity; only "1" counts as reachable, and then always
        /// as the local network.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("GAME_INTERNET") == "1"
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        /// <summary>
        /// Always English here, unlike Unity, which gives the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// Only writes the address to the log, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit() { EngineHost.QuitRequested = true; }

        /// <summary>
        /// The level argument is ignored and no level is loaded, unlike Unity.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index) { return new AsyncOperation(); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return new AsyncOperation(); }

        public static void RegisterLogCallbackThreaded(LogCallback handler) { Register(handler); }

        static void Register(LogCallback handler)
        {
            lock (_logCallbacks)
            {
                _logCallbacks.Clear();
                if (handler != null) _logCallbacks.Add(handler);
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback[] handlers;
            lock (_logCallbacks) handlers = _logCallbacks.ToArray();
            foreach (var h in handlers)
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("Exception in log callback: " + e.Message); }
            }
        }

        internal static void ResetState()
        {
            lock (_logCallbacks) _logCallbacks.Clear();
        }
    }
}
