/*
 * Wraps the AdColony SDK for a single zone. Initialization installs the reward handler, copies the
 * app and zone ids from AdConfig, configures the SDK, and then tracks availability changes in
 * IsVideoAvailable. PerformButtonPressLogic shows a V4VC video when the SDK reports the zone ready
 * and logs the start to Flurry and Answers. Otherwise it invokes the registered finished delegate
 * with false, so the waiting caller can continue. A successful reward adds gold to the player and
 * shows a localized popup. The Sign methods assign, not add, to the SDK's delegate slots, so the
 * last caller replaces any earlier handler.
 */
using System.Collections.Generic;
using Analytics;
using Fabric.Answers;

public static class AdColonyController
{
	private static string _appId;
	private static string _zoneId;
	private static string _appVersion = "1.0";

	public static bool IsVideoAvailable { get; set; }

	public static void InitializeAdColony()
	{
		AdColonyController.SignV4VCResultEventOnDelegate(new AdColony.V4VCResultDelegate(AdColonyController.V4VCResultEventHandler));
		// Must run before Configure, which reads _appId and _zoneId; without it both would still
		// be null when passed to the SDK.
		AdColonyController.SetAdConfiguration();
		AdColony.Configure(AdColonyController._appVersion, AdColonyController._appId, new string[]
		{
			AdColonyController._zoneId
		});
		// Assigned after Configure, so IsVideoAvailable stays at its default false until the SDK
		// sends its first notice.
		AdColony.OnAdAvailabilityChange = new AdColony.AdAvailabilityChangeDelegate(AdColonyController.OnAdAvailabilityChange);
	}

	private static void SetAdConfiguration()
	{
		AdColonyController._appId = AdConfig.AdColony.AppId;
		AdColonyController._zoneId = AdConfig.AdColony.ZoneId;
	}

	/// <summary>
	/// Any notice for another zone clears the flag, even one saying that zone is available; only
	/// available=true for _zoneId sets it true.
	/// </summary>
	private static void OnAdAvailabilityChange(bool available, string zoneIdChanged)
	{
		if (available && AdColonyController._zoneId == zoneIdChanged)
		{
			AdColonyController.IsVideoAvailable = true;
		}
		else
		{
			AdColonyController.IsVideoAvailable = false;
		}
	}

	/// <summary>
	/// Plain assignment drops whatever delegate was set before, including one set by another
	/// caller.
	/// </summary>
	public static void SignVideoStartedOnDelegate(AdColony.VideoStartedDelegate videoStartedDelegate)
	{
		AdColony.OnVideoStarted = videoStartedDelegate;
	}

	public static void SignV4VCResultEventOnDelegate(AdColony.V4VCResultDelegate v4VcResultDelegate)
	{
		AdColony.OnV4VCResult = v4VcResultDelegate;
	}

	public static void SignFinishedVideoEventOnDelegate(AdColony.VideoFinishedDelegate videoFinishedDelegate)
	{
		AdColony.OnVideoFinished = videoFinishedDelegate;
	}

	public static void PerformButtonPressLogic()
	{
		// Asks the SDK directly instead of trusting the cached IsVideoAvailable flag.
		if (AdColony.IsVideoAvailable(AdColonyController._zoneId))
		{
			MainController.NeedUpdateRunCount = false;
			GameLogger.Log("AdColony video V4VC is available. Start showing.");
			MonoSingleton<Flurry>.Instance.LogEvent("AdColonyStart");
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("AdType", "AdColony");
			Answers.LogCustom("AdStart", customAttributes);
			AdColony.ShowV4VC(false, AdColonyController._zoneId);
		}
		else
		{
			GameLogger.Log("AdColony video is not available. Nothing to show.");
			// Reports the video as not shown so a waiting listener, such as AdsManager's
			// completion path, still runs.
			if (AdColony.OnVideoFinished != null)
			{
				AdColony.OnVideoFinished(false);
			}
		}
	}

	public static string GetV4VCName()
	{
		return AdColony.GetV4VCName(AdColonyController._zoneId);
	}

	public static int GetV4VCAmount()
	{
		return AdColony.GetV4VCAmount(AdColonyController._zoneId);
	}

	/// <summary>
	/// A failed result is only logged; no gold, analytics or popup.
	/// </summary>
	private static void V4VCResultEventHandler(bool success, string currencyName, int currencyAwarded)
	{
		GameLogger.Log(string.Format("AdColony result handler. success:{0}, currencyName:{1}, currencyAwarded:{2}", success, currencyName, currencyAwarded));
		if (success)
		{
			MainController.GameData.Player.UpdateGoldBy(currencyAwarded);
			MonoSingleton<Flurry>.Instance.LogEvent("AdColonyReward");
			Dictionary<string, object> customAttributes = new Dictionary<string, object>();
			customAttributes.Add("AdType", "AdColony");
			Answers.LogCustom("AdReward", customAttributes);
			// The localized text is used as a prefix, and the amount and currency name are
			// appended, e.g. prefix + "50 Gold" for 50 awarded in a currency named Gold.
			string message = string.Format(LocalizationManager.Instance.GetLocalizedStringForKey(LocalizationManager.MBPopupMessage) + "{0} {1}", currencyAwarded, currencyName);
			MessageBox.Create(LocalizationManager.Instance.GetLocalizedStringForKey(LocalizationManager.MBPopupTitle), message);
		}
	}
}
