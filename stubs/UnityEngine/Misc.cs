// Stand-in for the Unity engine (small types): attributes, Time, Debug, Input, KeyCode, Screen,
// SystemInfo, enums, UnityException, AndroidJavaClass/AndroidJavaObject (do nothing here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // The virtual clock: EngineHost.Frame advances it by a fixed step.
    public static class Time
    {
        internal static double s_time, s_unscaled;
        static float _timeScale = 1f;
        static float _deltaTime = EngineHost.FrameStep;

        internal static void Advance(float step)
        {
            frameCount++;
            _deltaTime = step * _timeScale;
            s_time += _deltaTime;
            s_unscaled += step;
        }
        internal static void ResetClock()
        {
            s_time = 0; s_unscaled = 0; frameCount = 0; _timeScale = 1f; _deltaTime = EngineHost.FrameStep;
        }

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameStep; } }
        public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
        public static int frameCount { get; private set; }
    }

    public static class Debug
    {
        static readonly object _lock = new object();

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        // One line to stderr (unless GAME_LOG=0), then the registered log callbacks.
        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Environment.GetEnvironmentVariable("GAME_LOG") != "0")
            {
                string line = type + ": " + text.Replace("\r\n", " | ").Replace('\n', ' ').Replace('\r', ' ');
                if (type == LogType.Exception && stackTrace.Length > 0)
                    line += " | " + stackTrace.Replace("\r\n", " | ").Replace('\n', ' ');
                lock (_lock) Console.Error.WriteLine(line);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return EngineHost.KeysUp.Contains(key); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        static string _deviceModel;

        // The machine's product name where the system tells it.
        public static string deviceModel
        {
            get
            {
                if (_deviceModel != null) return _deviceModel;
                string model = null;
                try
                {
                    if (File.Exists("/sys/class/dmi/id/product_name")) model = File.ReadAllText("/sys/class/dmi/id/product_name").Trim();
                }
                catch (Exception) { }
                if (string.IsNullOrEmpty(model)) model = Environment.MachineName;
                return _deviceModel = model;
            }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
