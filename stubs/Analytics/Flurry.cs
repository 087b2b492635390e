// Stand-in for Flurry analytics (Analytics.Flurry, FlurryAndroid, FlurryIOS): sessions and events are written to the log instead of being sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    /// <summary>
    /// In this stub, every call only writes to the Unity log, whereas Flurry starts a real session
    /// and sends events to its service.
    /// </summary>
    public class Flurry : MonoSingleton<Flurry>
    {
        public void StartSession(string apiKeyIOS, string apiKeyAndroid)
        {
            Debug.Log("Flurry.StartSession");
        }

        public void LogUserID(string userId)
        {
            Debug.Log("Flurry.LogUserID: " + userId);
        }

        public void LogEvent(string eventName)
        {
            Debug.Log("Flurry.LogEvent: " + eventName);
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry.LogEvent: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }

    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool enabled)
        {
            Debug.Log("FlurryAndroid.SetLogEnabled: " + enabled);
        }

        public static void SetLogLevel(LogLevel level)
        {
            Debug.Log("FlurryAndroid.SetLogLevel: " + level);
        }
    }

    public static class FlurryIOS
    {
        public static void SetDebugLogEnabled(bool enabled)
        {
            Debug.Log("FlurryIOS.SetDebugLogEnabled: " + enabled);
        }

        public static void SetLogLevel(LogLevel level)
        {
            Debug.Log("FlurryIOS.SetLogLevel: " + level);
        }
    }
}
