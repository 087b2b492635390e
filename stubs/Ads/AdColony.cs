// Stand-in for the AdColony plug-in (AdColony): no video is ever available, so none is shown and no callback fires.
using UnityEngine;

public static class AdColony
{
    public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);

    public delegate void V4VCResultDelegate(bool success, string currencyName, int currencyAwarded);

    public delegate void VideoStartedDelegate();

    public delegate void VideoFinishedDelegate(bool adShown);

    public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

    public static V4VCResultDelegate OnV4VCResult;

    public static VideoStartedDelegate OnVideoStarted;

    public static VideoFinishedDelegate OnVideoFinished;

    public static void Configure(string appVersion, string appId, string[] zoneIds)
    {
        Debug.Log("AdColony.Configure: " + appId + " (no ads here)");
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        // Always false in this stub, so no caller ever offers a video, whereas the AdColony
        // plug-in reports whether the zone has a video ready.
        return false;
    }

    public static bool ShowV4VC(bool popup, string zoneId)
    {
        Debug.Log("AdColony.ShowV4VC: no video available");
        return false;
    }

    public static string GetV4VCName(string zoneId)
    {
        return string.Empty;
    }

    public static int GetV4VCAmount(string zoneId)
    {
        return 0;
    }
}
