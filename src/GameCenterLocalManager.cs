/*
 * Wraps player sign-in, leaderboard reporting and achievement calls behind a singleton that is
 * created on first use. Connect stores a callback, and the private authenticated and failed
 * handlers raise OnConnectionStateChanged, call that stored callback once and then clear it. On
 * success the handler also starts a score-loading coroutine through MainController and loads
 * friends. Each public report or UI method first checks IsSignedIn and returns early when it is
 * false; once signed in, the UI methods set MainController.NeedUpdateRunCount to false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCenterLocalManager
{
	public const string RankLeaderboardName = "Rank_ELO";

	public const string MissionStarsLeaderboardName = "MissionStars";

	public const string MarketLink = "https://itunes.apple.com/us/app/power-rangers-unite/idYOUR_APP_ID?ls=1&mt=8";

	private static GameCenterLocalManager _instance;

	/// <summary>
	/// Callback from Connect, kept until an authentication handler calls it and sets it to null, so
	/// it runs at most once per Connect.
	/// </summary>
	private Action<bool> _successConnectAction;

	public Action<List<string>> OnRoomCreatedWithPlayers;

	public Action<string> OnPhotonRoomNameReceived;

	public Action<bool> OnConnectionStateChanged;

	private bool _waitForLoadScores;

	private Dictionary<string, int> _loadScoresResult = new Dictionary<string, int>();

	public GameCenterLocalManager()
	{
	}

	/// <summary>
	/// Created on first read and returned on every later read.
	/// </summary>
	public static GameCenterLocalManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameCenterLocalManager();
			}
			return _instance;
		}
	}

	public bool IsSignedIn
	{
		get
		{
			return false;
		}
	}

	public string PlayerId
	{
		get
		{
			return null;
		}
	}

	public string PlayerName
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// The callback is stored before the sign-in check so that a later authentication handler can
	/// still report the result; while IsSignedIn returns false it is not called here.
	/// </summary>
	public void Connect(Action<bool> successAuthAction)
	{
		_successConnectAction = successAuthAction;
		if (IsSignedIn)
		{
			successAuthAction(true);
			return;
		}
	}

	private void PlayerAuthenticatedEvent()
	{
		GameLogger.Log("GameCenter connect success!");
		if (OnConnectionStateChanged != null)
		{
			OnConnectionStateChanged(true);
		}
		GameLogger.Log("GameCenter connect state changed!");
		GameLogger.Log("Welcome " + PlayerName + "(" + PlayerId + ")");
		// The empty lambda discards the loaded scores. The coroutine is started through
		// MainController because this class is not a MonoBehaviour and cannot start coroutines
		// itself.
		MainController.StartPersonalCoroutine(LoadScores(scores => { }));
		if (_successConnectAction != null)
		{
			_successConnectAction(true);
			// Cleared after the call so that a later authentication event does not report to the
			// same caller again.
			_successConnectAction = null;
		}
		LoadFriends();
	}

	private void PlayerFailedToAuthenticateEvent(string result)
	{
		GameLogger.Log("GameCenter connect failed: " + result);
		if (OnConnectionStateChanged != null)
		{
			OnConnectionStateChanged(false);
		}
		if (_successConnectAction != null)
		{
			_successConnectAction(false);
			_successConnectAction = null;
		}
	}

	/// <summary>
	/// Logging out only reports false through OnConnectionStateChanged and leaves any stored
	/// Connect callback as it is.
	/// </summary>
	private void PlayerLoggedOutEvent()
	{
		GameLogger.Log("GameCenter Logged out");
		if (OnConnectionStateChanged != null)
		{
			OnConnectionStateChanged(false);
		}
	}

	public void LoadFriends()
	{
	}

	private void loadPlayerDataFailedEvent(string result)
	{
		GameLogger.Log("Game Center loadPlayerDataFailedEvent : " + result);
	}

	/// <summary>
	/// Ends on its first step, so the callback passed in is not invoked.
	/// </summary>
	public IEnumerator LoadScores(Action<Dictionary<string, int>> callback)
	{
		yield break;
	}

	public void ShowLeaderboardsUI()
	{
		if (!IsSignedIn)
		{
			return;
		}
		MainController.NeedUpdateRunCount = false;
	}

	public void ReportMissionStars(int missionStars)
	{
		if (!IsSignedIn)
		{
			return;
		}
		GameLogger.Log("Player MissionStars reported by " + missionStars + " value");
	}

	public void ReportPlayerRank(int rank, bool resetPrevValue = true)
	{
		if (!IsSignedIn)
		{
			return;
		}
		GameLogger.Log("Player Rank reported by " + rank + " value");
	}

	public void ShowAchievementsUI()
	{
		if (!IsSignedIn)
		{
			return;
		}
		MainController.NeedUpdateRunCount = false;
	}

	public void UnlockAchievement(string achName, float precent = 100f)
	{
		if (!IsSignedIn)
		{
			return;
		}
	}

	private void loadPlayerDataFailed(string error)
	{
		Debug.Log("loadPlayerDataFailedEvent: " + error);
	}

	private void playerAuthenticationRequiredEvent()
	{
		Debug.Log("playerAuthenticationRequiredEvent");
	}

	private void profilePhotoLoaded(string path)
	{
		Debug.Log("profilePhotoLoadedEvent: " + path);
	}

	private void profilePhotoFailed(string error)
	{
		Debug.Log("profilePhotoFailedEvent: " + error);
	}

	/// <summary>
	/// Logs the signature dictionary's contents through a utility logger.
	/// </summary>
	private void generateIdentityVerificationSignatureSucceededEvent(Dictionary<string, string> dictionary)
	{
		Debug.Log("generateIdentityVerificationSignatureSucceededEvent");
		Prime31.Utils.logObject(dictionary);
	}

	private void generateIdentityVerificationSignatureFailedEvent(string error)
	{
		Debug.Log("generateIdentityVerificationSignatureFailedEvent");
	}
}
