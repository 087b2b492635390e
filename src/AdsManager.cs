/*
 * Lazy singleton that picks an ad network by walking ParseData.AdsPriority in order and using the
 * first partner whose ad is ready for the current won or lost outcome. ShowAd stores the outcome
 * and a completion callback, and GetPartner with CheckAvailable chooses the partner. Each
 * network's close event leads to OnAdClosed, which runs the stored callback. When the player's age
 * blocks ads or no partner is ready, the callback runs at once instead. IsAdAvailable makes the
 * same walk without showing anything.
 */
using System;

public class AdsManager
{
	private const string TalmevelName = "TalmeVel";

	private const string TapJoyName = "Tapjoy";

	private const string AdColonyName = "AdColony";

	private static AdsManager _instance;

	/// <summary>
	/// Overwritten by every ShowAd that passes the age check; only the latest callback is run on
	/// close.
	/// </summary>
	private Action _actionAfterShowing;

	/// <summary>
	/// Read by CheckAvailable and ShowAdForPartner to choose between win and lose placements; false
	/// until the first ShowAd.
	/// </summary>
	private bool _isWon;

	/// <summary>
	/// Created on first access and kept for the rest of the process.
	/// </summary>
	public static AdsManager Instance
	{
		get
		{
			if (AdsManager._instance == null)
			{
				AdsManager._instance = new AdsManager();
			}
			return AdsManager._instance;
		}
	}

	/// <summary>
	/// CheckAvailable reads _isWon, so this answer reflects the outcome of the most recent ShowAd
	/// call, or a loss before any call.
	/// </summary>
	public bool IsAdAvailable
	{
		get
		{
			if (!MainController.IsInternetAvailable)
			{
				return false;
			}
			if (!AdConfig.Enabled)
			{
				return false;
			}
			GameLogger.Log(string.Format("IsAdAvailable: StoredPlayer = {0}, AgeRecorded = {1}, AllowUnder13 = {2}", MainController.GameData.Player, (MainController.GameData.Player == null) ? "null" : MainController.GameData.Player.AgeRecorded.ToString(), ParseData.AllowUnder13Ads));
			// The age check applies only when a player exists; e.g. AgeRecorded 12 with
			// AllowUnder13Ads false returns false, while a null player passes.
			if (MainController.GameData.Player != null && !ParseData.AllowUnder13Ads && MainController.GameData.Player.AgeRecorded < 13)
			{
				GameLogger.Log("Ads is not allowed for users under 13 years.");
				return false;
			}
			// A null or empty priority list falls through to false.
			if (ParseData.AdsPriority != null && ParseData.AdsPriority.Count > 0)
			{
				foreach (string partner in ParseData.AdsPriority)
				{
					if (this.CheckAvailable(partner))
					{
						return true;
					}
					GameLogger.Log("Ad is not awailable for partner " + partner);
				}
			}
			GameLogger.Log("Ads is not available for any of partners");
			return false;
		}
	}

	public void ShowAd(bool isWon, Action actionAfterShowing)
	{
		if (MainController.GameData.Player != null && !ParseData.AllowUnder13Ads && MainController.GameData.Player.AgeRecorded < 13)
		{
			GameLogger.Log("Ad is not allowed. Ignore.");
			if (actionAfterShowing != null)
			{
				actionAfterShowing();
			}
			return;
		}
		// Set before GetPartner because CheckAvailable depends on _isWon to pick the placement.
		this._actionAfterShowing = actionAfterShowing;
		this._isWon = isWon;
		string partner = this.GetPartner();
		// An empty string from GetPartner means no partner in the list was ready.
		if (string.IsNullOrEmpty(partner))
		{
			GameLogger.Log("AdsManager: partner == NULL");
			if (actionAfterShowing != null)
			{
				actionAfterShowing();
			}
		}
		else
		{
			this.ShowAdForPartner(partner);
		}
	}

	private void ShowAdForPartner(string partner)
	{
		switch (partner)
		{
		case TalmevelName:
			GameLogger.Log("Trying to show Talmevel Ad...");
			// Subscribed before showing so the close is caught; the handler unsubscribes itself.
			TalmeVelManager.Instance.OnAdClosedEvent += new Action(this.OnMediarixAdClosed);
			if (this._isWon)
			{
				TalmeVelManager.Instance.ShowWonAd();
			}
			else
			{
				TalmeVelManager.Instance.ShowLoseAd();
			}
			break;
		case TapJoyName:
			GameLogger.Log("Trying to show TapJoy Ad...");
			TapJoyManager.Instance.OnClosed += new Action(this.OnTapjoyClosed);
			if (this._isWon)
			{
				TapJoyManager.Instance.ShowWinAd();
			}
			else
			{
				TapJoyManager.Instance.ShowLoseAd();
			}
			break;
		case AdColonyName:
			GameLogger.Log("Trying to show AdColony Ad...");
			// If no video turns out to be available, PerformButtonPressLogic calls this delegate
			// with false, which still runs the completion callback.
			AdColonyController.SignFinishedVideoEventOnDelegate(new AdColony.VideoFinishedDelegate(this.OnAdColonyClosed));
			AdColonyController.PerformButtonPressLogic();
			break;
		}
	}

	private string GetPartner()
	{
		GameLogger.Log("AdsManager: partners list = " + ParseData.AdsPriority.ToPrintString<string>());
		foreach (string partner in ParseData.AdsPriority)
		{
			if (this.CheckAvailable(partner))
			{
				return partner;
			}
		}
		GameLogger.Log("Ad is not available for any of partners.");
		return string.Empty;
	}

	private bool CheckAvailable(string partner)
	{
		switch (partner)
		{
		case TalmevelName:
			GameLogger.Log(string.Format("Talmevel check: enabled={0}, serviceAvailable={1}, wonAvailable={2}, loseAvailable={3}", new object[]
			{
				ParseData.MediarixEnabled,
				TalmeVelManager.Instance.IsServiceAvailable,
				TalmeVelManager.Instance.IsWonAdAvailable,
				TalmeVelManager.Instance.IsLoseAdAvailable
			}));
			// The outcome picks the placement: when _isWon is false, only IsLoseAdAvailable
			// counts, even if a won ad is ready.
			return ParseData.MediarixEnabled && TalmeVelManager.Instance.IsServiceAvailable && ((this._isWon && TalmeVelManager.Instance.IsWonAdAvailable) || (!this._isWon && TalmeVelManager.Instance.IsLoseAdAvailable));
		case TapJoyName:
			GameLogger.Log(string.Format("Tapjoy check: enabled={0}, isConnected={1}, launchAvailable={2}, winAvailable={3}, loseAvailable={4}", new object[]
			{
				ParseData.TapjoyEnabled,
				TapJoyManager.Instance.IsConnected,
				TapJoyManager.Instance.IsLaunchPlacementReady,
				TapJoyManager.Instance.IsWinPlacementReady,
				TapJoyManager.Instance.IsLosePlacementReady
			}));
			return ParseData.TapjoyEnabled && TapJoyManager.Instance.IsConnected && ((this._isWon && TapJoyManager.Instance.IsWinPlacementReady) || (!this._isWon && TapJoyManager.Instance.IsLosePlacementReady));
		case AdColonyName:
			GameLogger.Log(string.Format("AdColony check: enabled={0}, videoAvailable={1}", ParseData.AdColonyEnabled, AdColonyController.IsVideoAvailable));
			return ParseData.AdColonyEnabled && AdColonyController.IsVideoAvailable;
		}
		// Names that match none of the three constants are treated as unavailable.
		return false;
	}

	private void OnMediarixAdClosed()
	{
		// Removing a newly built delegate works because delegates compare equal by target and
		// method.
		TalmeVelManager.Instance.OnAdClosedEvent -= new Action(this.OnMediarixAdClosed);
		this.OnAdClosed();
	}

	private void OnAdClosed()
	{
		if (this._actionAfterShowing != null)
		{
			this._actionAfterShowing();
		}
	}

	/// <summary>
	/// ad_shown is only logged; the callback runs whether or not the video played.
	/// </summary>
	private void OnAdColonyClosed(bool ad_shown)
	{
		GameLogger.Log("AdColony ad shown = " + ad_shown);
		this.OnAdClosed();
	}

	private void OnTapjoyClosed()
	{
		TapJoyManager.Instance.OnClosed -= new Action(this.OnTapjoyClosed);
		this.OnAdClosed();
	}
}
