// Stand-in for the AppsFlyer plug-in (AppsFlyer): the launch report is written to the log instead of being sent.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer.setAppsFlyerKey");
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer.setAppID: " + appId);
    }

    public static void trackAppLaunch()
    {
        Debug.Log("AppsFlyer.trackAppLaunch");
    }
}
