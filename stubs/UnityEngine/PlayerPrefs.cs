// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): kept in playerprefs.json in
// Application.persistentDataPath, written on every change, read again when that folder changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object _lock = new object();
        static string _file;
        static Dictionary<string, object> _values;

        static Dictionary<string, object> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
            if (_values != null && file == _file) return _values;
            _file = file;
            _values = new Dictionary<string, object>();
            if (File.Exists(file))
            {
                try
                {
                    var root = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
                    foreach (var pair in root)
                    {
                        var v = pair.Value.AsValue();
                        if (v.TryGetValue(out string s)) _values[pair.Key] = s;
                        else
                        {
                            var el = v.GetValue<JsonElement>();
                            if (el.TryGetInt32(out int i)) _values[pair.Key] = i; else _values[pair.Key] = el.GetSingle();
                        }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + file + ": " + e.Message); }
            }
            return _values;
        }

        // Floats are written with a decimal point so they read back as floats.
        static void Write()
        {
            var root = new JsonObject();
            foreach (var pair in _values)
            {
                if (pair.Value is float f)
                {
                    var text = f.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                    if (!text.Contains('.') && !text.Contains('E')) text += ".0";
                    root[pair.Key] = JsonNode.Parse(text);
                }
                else if (pair.Value is int i) root[pair.Key] = i;
                else root[pair.Key] = (string)pair.Value;
            }
            string tmp = _file + ".tmp";
            File.WriteAllText(tmp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, _file, true);
        }

        static void Set(string key, object value) { lock (_lock) { Values()[key] = value; Write(); } }
        static T Get<T>(string key, T defaultValue)
        {
            lock (_lock) return Values().TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { lock (_lock) return Values().ContainsKey(key); }
        public static void Save() { lock (_lock) { Values(); Write(); } }

        // Forget what was read, so the next call reads the file again (EngineHost.Reset).
        internal static void Unload() { lock (_lock) { _values = null; _file = null; } }
    }
}
