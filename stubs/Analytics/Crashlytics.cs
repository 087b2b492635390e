// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): reports are written to the log instead of being sent.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetDebugMode(bool debugMode)
        {
            Debug.Log("Crashlytics.SetDebugMode: " + debugMode);
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Debug.Log(string.Format("Crashlytics.RecordCustomException: {0}: {1}\n{2}", name, reason, stackTraceString));
        }

        public static void ThrowNonFatal()
        {
            Debug.Log("Crashlytics.ThrowNonFatal: a test non-fatal report");
        }
    }
}
