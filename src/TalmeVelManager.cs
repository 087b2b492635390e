/*
 * Wraps the ad API in one lazily created component that survives scene loads. Init registers the
 * callbacks and starts the service, and both zones are loaded only once the service reports it has
 * started. A zone's availability flag is set to true only by the ad-ready callback. Showing,
 * closing or an unavailable report clears it. A closed zone is loaded again and OnAdClosedEvent is
 * raised.
 */
using System;
using UnityEngine;
using WelroBex;

/// <summary>
/// Front for the Talmevel ad API: sets the API's delegates, loads the won and lose zones once the
/// service has started, and reports each zone available only after the API says it is ready.
/// </summary>
public class TalmeVelManager : MonoBehaviour, TalmeVelAdEvents
{
	private const string WonZone = "rewards";

	private const string LoseZone = "views";

	private static TalmeVelManager _instance;

	public event Action OnAdClosedEvent;

	public static TalmeVelManager Instance
	{
		get
		{
			// The first access builds the component on a new GameObject, and DontDestroyOnLoad
			// keeps that object across scene loads.
			if (TalmeVelManager._instance == null)
			{
				GameObject go = new GameObject("TalmeVelManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				TalmeVelManager._instance = go.AddComponent<TalmeVelManager>();
			}
			return TalmeVelManager._instance;
		}
	}

	public bool IsServiceAvailable { get; private set; }

	public bool IsWonAdAvailable { get; private set; }

	public bool IsLoseAdAvailable { get; private set; }

	public void Init()
	{
		GameLogger.Log("TalmeVelManager: Init");
		TalmevelAPI.SetOnStartedDelegate(new TalmevelAPI.OnStarted(this.OnStarted));
		TalmevelAPI.SetOnAdReadyDelegate(new TalmevelAPI.OnAdReady(this.OnAdReady));
		TalmevelAPI.SetOnAdUnavailableDelegate(new TalmevelAPI.OnAdUnavailable(this.OnAdUnavailable));
		TalmevelAPI.SetOnAdRewardConfirmationDelegate(new TalmevelAPI.OnAdRewardConfirmation(this.OnAdRewardConfirmation));
		TalmevelAPI.SetOnAdClosedDelegate(new TalmevelAPI.OnAdClosed(this.OnAdClosed));
		// The delegates are set before Initialize so that the started callback can reach
		// OnStarted.
		TalmevelAPI.Initialize(AdConfig.Talmevel.BaseUrl, AdConfig.Talmevel.AppId);
	}

	public void ShowWonAd()
	{
		this.ShowZone(WonZone);
	}

	public void ShowLoseAd()
	{
		this.ShowZone(LoseZone);
	}

	private void ShowZone(string zone)
	{
		GameLogger.Log("TalmeVelManager: show " + zone);
		// The flag is cleared before Show, so the zone is not offered again until a new ready
		// callback arrives.
		this.SetZoneAvailable(zone, false);
		TalmevelAPI.Show(zone);
	}

	private void SetZoneAvailable(string zone, bool available)
	{
		// A zone name other than the two constants changes neither flag.
		if (zone == WonZone)
		{
			this.IsWonAdAvailable = available;
		}
		else if (zone == LoseZone)
		{
			this.IsLoseAdAvailable = available;
		}
	}

	private void OnAdUnavailable(string zone, string reason)
	{
		GameLogger.Log(string.Format("TalmeVelManager: {0} unavailable, reason = {1}", zone, reason));
		// This calls the one-argument overload, which clears the zone's flag.
		this.OnAdUnavailable(zone);
	}

	#region TalmeVelAdEvents
	public void OnStarted(string statusText)
	{
		GameLogger.Log("TalmeVelManager: started, status = " + statusText);
		this.IsServiceAvailable = true;
		TalmevelAPI.Load(WonZone, null);
		TalmevelAPI.Load(LoseZone, null);
	}

	public void OnAdRewardConfirmation(string zone)
	{
		GameLogger.Log("TalmeVelManager: reward confirmed for " + zone);
	}

	public void OnAdUnavailable(string zone)
	{
		this.SetZoneAvailable(zone, false);
	}

	public void OnAdClosed(string zone)
	{
		GameLogger.Log("TalmeVelManager: closed " + zone);
		this.SetZoneAvailable(zone, false);
		// The closed zone is reloaded, so its flag can turn true again on the next ready callback.
		TalmevelAPI.Load(zone, null);
		if (this.OnAdClosedEvent != null)
		{
			this.OnAdClosedEvent();
		}
	}

	public void OnAdReady(string zone)
	{
		GameLogger.Log("TalmeVelManager: ready " + zone);
		this.SetZoneAvailable(zone, true);
	}

	public void OnAdShown(string zone)
	{
		this.SetZoneAvailable(zone, false);
	}
	#endregion
}
