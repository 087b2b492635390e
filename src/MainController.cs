/*
 * Boots the game and switches between its screens. Awake records the single instance and reads
 * platform, version and screen details. Start then runs GPG sign-in, merges local and server
 * player data, loads card configs online or from offline data, builds the card database and the
 * menu, deck and store controllers, and starts analytics, purchases and ads. The interface methods
 * move between the main menu, single-player battles and multiplayer battles, and every battle ends
 * through DisposeGameControllers and a save of GameData. Static members read the shared _instance
 * and flags, so they only work after Awake, and GameData only after the sign-in step of Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Analytics;
using Fabric.Answers;
using Fabric.Crashlytics;
using Parse;
using UnityEngine;

public class MainController : MonoBehaviour, IMainController
{
    /// <summary>
    /// Starts with an empty delegate, so raising it with no subscribers does nothing. LateUpdate
    /// raises it with null when Escape is released, which is how Unity reports the Android back
    /// key.
    /// </summary>
    public static event Action<GameObject> OnHWBackButton = delegate { };

    /// <summary>
    /// Found by the "GameField" tag in Awake. GameFieldSize reads its width and height, so that
    /// property fails if read before Awake.
    /// </summary>
    private static UIWidget _gameField;

    /// <summary>
    /// Assigned in Awake. Every static accessor that reads instance data goes through it, so those
    /// accessors fail before Awake runs.
    /// </summary>
    private static MainController _instance;

    private MainMenuController _mainMenuController;
    private GameController _gameController;

    private MultiplayerGameController _multiplayerGameController;

    private DeckSelectionController _deckSelectionController;

    private StoreController _storeController;

    private CardDatabase _database;

    private GameData _gameData;

    private bool _isTwoPlayerGameStarted;

    /// <summary>
    /// Set by LogInToGPG when the chosen player data has AgeRecorded &lt;= 0. Start shows the age
    /// selection screen when it is true.
    /// </summary>
    private static bool _needShowAgeSelectionScreen = false;

    /// <summary>
    /// LogInToGPG clears this when it starts an authentication, so the next resume in
    /// OnApplicationPause skips its save. That method sets it back to true after every resume.
    /// </summary>
    private static bool _needUpdateRunCount = true;

    /// <summary>
    /// False while a GPG authentication is pending; GPGConnectCallback sets it back to true. It
    /// starts as true, so the polling loop in LogInToGPG exits at once when no authentication was
    /// started.
    /// </summary>
    private static bool _isGPGConnectFinished = true;

    /// <summary>
    /// Backing value of IsLoginToGPGEnabled, which mirrors the "LoginToGPG" PlayerPrefs key.
    /// </summary>
    private static bool _isLoginToGPGEnabled = true;

    /// <summary>
    /// Set by LoadAndCheckPlayerData only when local data has no identifier and no server data was
    /// loaded. Start then grants the configured starting coins.
    /// </summary>
    private static bool _firstInitLaunch = false;

    /// <summary>
    /// This field is responsible for level up for finished victory missions, true if on, false if off.
    /// To set use SetLevelUpOnWinState(); To get use GetLevelUpOnWinState().
    /// </summary>
    private bool _isLevelUpOnWinOn;

    /// <summary>
    /// Created in Awake. GameVersion reads its current.version.
    /// </summary>
    public TrackedBundleVersion BundleVersion { get; private set; }

    public static IMainController Instance
    {
        get
        {
            return _instance;
        }
    }

    string IMainController.SelectedTestScenario { get; set; }
	MainMenuController IMainController.MainMenuController { get { return _mainMenuController; } }
    Action IMainController.OnDeckDesignerClosed { get; set; }

    public static string PersistentDataPath { get; private set; }

    public static string GameVersion
    {
        get
        {
            // Goes through _instance, so it is only valid once Awake has created BundleVersion.
            return _instance.BundleVersion.current.version;
        }
    }

    public static string BuildNumber { get; private set; }
    public static string VersionAndBuild
    {
        // For example, a version of "1.2" and a build of "45" give "v1.2(45)".
        get { return string.Format("v{0}({1})", GameVersion, BuildNumber); }
    }

    public static string Arch { get; private set; }

    public static bool Isx86
    {
        get
        {
            // This is a substring test on the code set in Awake, so a code such as "x86" returns
            // true.
            return Arch.Contains("86");
        }
    }

    public static Vector2 GameFieldSize
    {
        get
        {
            return new Vector2(_gameField.width, _gameField.height);
        }
    }

    public static bool IsGameStarted { get; private set; }

    public static int CurrentStoryId { get; set; }
    public static int CurrentCampaignId { get; set; }
    public static int CurrentBattleNumber { get; set; }

    #region Level up on win state
    public static bool IsLevelUpOnWin
    {
        // False until SetLevelUpOnWinState is called. Start resets it to false on every launch, so
        // it is never persisted.
        get { return _instance._isLevelUpOnWinOn; }
    }
    #endregion

    public static bool IsNetworkGame { get; set; }

    public static bool IsInternetAvailable
    {
        get
        {
            // Reflects only the reachability type that Unity reports, not whether any server
            // actually answers.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    private static bool IsLoginToGPGEnabled
    {
        get
        {
            return _isLoginToGPGEnabled;
        }

        set
        {
            _isLoginToGPGEnabled = value;
            // The setter persists at once, with true as 1 and false as 0. This matches Awake
            // reading it back with "> 0".
            PlayerPrefs.SetInt("LoginToGPG", (!_isLoginToGPGEnabled) ? 0 : 1);
        }
    }

    public static bool NeedUpdateRunCount
    {
        get
        {
            return _needUpdateRunCount;
        }
        set
        {
            _needUpdateRunCount = value;
        }
    }

    public static GameData GameData
    {
        // Null until the data step of LogInToGPG has finished during Start.
        get { return _instance._gameData; }
    }

    #region IMainController implementation
	void IMainController.StartGame()
    {
        // Unity's int Range excludes its maximum, so the seed is in 0..99 and at most 100
        // different battles are possible.
        GameRandom.SetSeed(UnityEngine.Random.Range(0, 100));
        // Replaces the controller reference. Callers that may still have a battle running, such as
        // ReloadCurrentBattle, dispose the old controllers first.
        _gameController = new GameController(this);
        GameLogger.Log(string.Format("--------------START NEW BATTLE: Story {0}, Campaign {1}, Battle {2}----------------",
                                     CurrentStoryId, CurrentCampaignId, CurrentBattleNumber));
        var campaignKey = ConfigsReader.Instance.StoriesData.GetCampaignKey(CurrentStoryId, CurrentCampaignId);
        // The battle lookup is offset by one: with CurrentBattleNumber 0, GetBattleData receives
        // 1.
        _gameController.StartGameWithAi(CurrentStoryId, CurrentCampaignId,
                                        ConfigsReader.Instance.StoriesData.GetBattleData(CurrentStoryId, campaignKey, CurrentBattleNumber + 1),
										_gameData.Player.SelectedDeck);
        _gameController.Show();

        AudioController.Instance.PlayGameMusic(true);
        IsGameStarted = true;
    }

	void IMainController.PrepareMultiplayerGame()
	{
        // Only constructs the controller. StartMultiplayerGame shows it, so this call has to come
        // first or that Show call hits a null reference.
        _multiplayerGameController = new MultiplayerGameController(this, _gameData.Player.SelectedDeck);
    }

	void IMainController.StartMultiplayerGame()
    {
        // Hides and disposes any single-player controller before showing the multiplayer one. The
        // multiplayer controller itself is kept.
        StopGameController();
        AnimationController.Instance.StopAllAnimations();

        _multiplayerGameController.Show();
        AudioController.Instance.PlayGameMusic(true);
        IsGameStarted = true;
        IsNetworkGame = true;
    }

	void IMainController.ShowMainMenu()
    {
        _mainMenuController.Show();
        _mainMenuController.ShowButtons();
        IsGameStarted = false;
    }

	void IMainController.ShowDeckDesigner(bool isSelectMode)
    {
        _deckSelectionController.Show(isSelectMode);
    }

	void IMainController.ShowStore()
    {
        _storeController.Show();
    }

	void IMainController.HideAllViews()
    {
        // The deck and store controllers are only created late in Start, so either can still be
        // null here.
        if (_deckSelectionController != null)
        {
            _deckSelectionController.Hide();
        }

        if (_storeController != null)
        {
            _storeController.Hide();
        }

        UIHelper.Instance.HideAllActiveScreens();
    }

	void IMainController.SetLevelUpOnWinState(bool state)
    {
        _isLevelUpOnWinOn = state;
    }

	bool IMainController.GetLevelUpOnWinState()
    {
        return _isLevelUpOnWinOn;
    }

    bool IMainController.GetTutorialWonState()
    {
        return _gameData.Player.IsTutorialWon;
    }

    void IMainController.SetTutorialWonState(bool state)
    {
        // The tutorial's won flag is stored as the battle state of story 0, campaign 0, battle 0.
        _gameData.Player.SetBattleState(0, 0, 0, state, 3);
    }

    bool IMainController.GetMissionState(int campaignId, int battleId)
    {
        // The first argument is CurrentStoryId, and the campaignId parameter goes in the second
        // place.
        return _gameData.Player.GetBattleState(CurrentStoryId, campaignId, battleId);
    }

	void IMainController.WinCurrentGame()
    {
        if (_gameController != null)
        {
            _gameController.WinCurrentGame();
        }
    }

	void IMainController.StopGame(bool showMainMenu)
    {
        // DisposeGameControllers disconnects a network game while IsNetworkGame is still true, so
        // the flags below must be cleared only after it runs.
        DisposeGameControllers();
        AudioController.Instance.PlayTheme(true);
        _gameData.Save(true, false);
        if (showMainMenu)
        {
            _mainMenuController.Show();
            _mainMenuController.ShowButtons();
        }

        IsGameStarted = false;
        IsNetworkGame = false;
    }

	void IMainController.ReloadCurrentBattle()
    {
        // Restarts with the unchanged CurrentStoryId, CurrentCampaignId and CurrentBattleNumber.
        DisposeGameControllers();
        _gameData.Save(true, false);
        ((IMainController) this).StartGame();
    }

    void IMainController.NextBattle()
    {
        DisposeGameControllers();
        _gameData.Save(true, false);
        IsGameStarted = false;
        AudioController.Instance.PlayTheme(true);
        // Returns to the story view instead of the main menu. IsNetworkGame is left unchanged
        // here.
        StoryModeView.Create(_mainMenuController, true);
    }
    #endregion

    private void Awake()
    {
        // The default of 1 applies when the key is absent, so sign-in is enabled on the first run.
        IsLoginToGPGEnabled = PlayerPrefs.GetInt("LoginToGPG", 1) > 0;

        // Push
        ParsePush.ParsePushNotificationReceived += ParsePushNotificationReceived;


        // Set applicationID and dotnetKey from the behaviour.
        var parseBehaviour = gameObject.GetComponent<ParseInitializeBehaviour>();

        parseBehaviour.applicationID = "YOUR_PARSE_APPLICATION_ID";
        parseBehaviour.dotnetKey = "YOUR_PARSE_DOTNET_KEY";

        GameLogger.Log($"appID:{parseBehaviour.applicationID}");

        // From here the static accessors that use _instance work. Start and LogInToGPG depend on
        // this.
        _instance = this;
        Arch = PlatformDetect.GetPlatformCode();

        _gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<UIWidget>();
        // Keeps the screen from dimming or sleeping while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PersistentDataPath = Application.persistentDataPath;
        BundleVersion = new TrackedBundleVersion();
        BuildNumber = DataSaver.ReadBuildNumber();

        GameLogger.LogWarning("Game Version = " + VersionAndBuild);

        LogDeviceInfo();
    }

    private IEnumerator Start()
    {
        // Keeps the application id and Windows key of the current client configuration, changes
        // only the server, and then re-initialises the client with that configuration.
        var configuration = new ParseClient.Configuration
        {
            ApplicationId = ParseClient.CurrentConfiguration.ApplicationId,
            WindowsKey = ParseClient.CurrentConfiguration.WindowsKey,
            Server = "https://parseapi.back4app.com"
        };
        ParseClient.Initialize(configuration);

        // Loads the bundled configs with false first. The version check below reloads them with
        // true.
        ParseData.LoadConfigsFromStreamingAssets(false);

        StartCoroutine(ShowLaunchScreen());

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_STORE_ID");
        AppsFlyer.trackAppLaunch();

        _mainMenuController = new MainMenuController(this);
        _mainMenuController.Show();

        UIHelper.Instance.ShowPreloadPanel(true);
        
		IsNetworkGame = false;

        // The 3 s wait runs before sign-in. The preload panel stays up until the card data and
        // controllers are ready.
        yield return new WaitForSeconds(3f);
        // This step fills _gameData, and everything below that reads GameData depends on it.
        yield return StartCoroutine(LogInToGPG(true));

        // On the first run after a version change, ConfigVersion is reset to 0 before LoadData is
        // given it, and the bundled configs are reloaded with true.
        if (!GameData.GameVersion.Equals(GameVersion))
        {
            GameLogger.Log("NEW GAME VERSION. Reset ConfigVersion to zero");
            GameData.GameVersion = GameVersion;
            GameData.ConfigVersion = 0;
            ParseData.LoadConfigsFromStreamingAssets(true);
        }

        var cards = new List<CardDefinition>(); 
        var extraCards = new List<CardDefinition>();

        if (IsInternetAvailable)
        {
            // Passes the stored ConfigVersion. The callback stores the version and card list the
            // server returns.
            yield return StartCoroutine(ParseData.LoadData(GameData.ConfigVersion,
                (int ver, List<CardDefinition> list) =>
                {
					GameData.ConfigVersion = ver;
					cards = list;
                }));
        }
 
        // Fallback when no server data arrived, including when there is no internet. It uses
        // offline card data and sets ConfigVersion to 1.
        if (!ParseData.IsParseDataReceived)
		{
            ParseData.LoadOfflineCardData((List<CardDefinition> list) =>
			{
				GameData.ConfigVersion = 1; 
                 cards = list; 
        
            });
        }

        FlurryAndroid.SetLogEnabled(false);
        FlurryIOS.SetDebugLogEnabled(false);
        Crashlytics.SetDebugMode(false);
        FlurryAndroid.SetLogLevel(LogLevel.All);
        FlurryIOS.SetLogLevel(LogLevel.All);

        // The Android key depends on GameManager.Instance.IsAmazon. iOS always uses its own key.
        string flurryKey = (!GameManager.Instance.IsAmazon) ? "YOUR_FLURRY_ANDROID_KEY" : "YOUR_FLURRY_AMAZON_KEY";
        string iOSKey = "YOUR_FLURRY_IOS_KEY";
        MonoSingleton<Analytics.Flurry>.Instance.StartSession(iOSKey, flurryKey);

        MonoSingleton<Analytics.Flurry>.Instance.LogUserID(_gameData.Player.PlayerIdentifier);

        ConfigsReader.Instance.ReadConfigs();
        // The database is built only after the configs are read and a card list is chosen. The
        // counts then come from the player's own collection.
        _database = new CardDatabase(cards, extraCards);
        CardDatabase.UpdateCardsCount(_gameData.Player.CardCollection);
        
        _isLevelUpOnWinOn = false;

        DownloadAssetsController.Instance.Init(this);

        _deckSelectionController = new DeckSelectionController(this);
        _storeController = new StoreController(this);

        GameData.Player.UpdateRatingIfNeed();
        UIHelper.Instance.ShowPreloadPanel(false);
        GameData.Player.UpgradeToNewVersion();

        AudioController.Instance.PlayTheme(true);
        // This is true when the online store is disabled, or when it is enabled and internet is
        // available. It is false only for an enabled online store with no internet.
        if ((ConfigsReader.Instance.StoreData.EnabledOnlineStore && IsInternetAvailable) ||
            !ConfigsReader.Instance.StoreData.EnabledOnlineStore)
        {
            IAPManager.Init();
        }

        // Each ad service starts only with internet and only when its ParseData flag is set. The
        // launch ad is scheduled 3 s later, and only after the first two missions are done.
        if (MainController.IsInternetAvailable)
        {
            if (ParseData.MediarixEnabled)
            {
                TalmeVelManager.Instance.Init();
            }

            if (ParseData.AdColonyEnabled)
            {
                AdColonyController.InitializeAdColony();   
            }

            if (ParseData.TapjoyEnabled)
            {
                TapJoyManager.Instance.Init();
                if (GameData.Player.IsFirstTwoMissionsCompleted)
                {
                    StartCoroutine(ShowLaunchAdAfter(3f));
                }
            }
        }

        // Saves with the same arguments as a resume that counts a run.
        _instance._gameData.Save(true, true);

        // Connection changes update the persisted GPG login flag through IsLoginToGPGEnabled.
        GameManager.Instance.OnConnectionStateChanged += OnConnectionStateChanged;

        _mainMenuController.ShowButtons();

        // Push
        PushNotificationManager.Init();

        // _needShowAgeSelectionScreen is set during LogInToGPG, but the screen is created only
        // now, after the menu buttons exist.
        if (_needShowAgeSelectionScreen)
        {
            UIAgeSelection.Create();
        }

        // True only when LoadAndCheckPlayerData generated a fresh identifier, so the starting
        // coins are granted once per new player.
        if (_firstInitLaunch)
        {
            GameLogger.Log("Initial add player gold by " + ConfigsReader.Instance.StoreData.PlayerStartCoins);
            GameData.Player.UpdateGoldBy(ConfigsReader.Instance.StoreData.PlayerStartCoins);
        }
    }

    /// <summary>
    /// Forwards the raw payload through AndroidJavaClass to a Java helper, passing the current
    /// Unity activity. That API exists only on Android.
    /// </summary>
    private void ParsePushNotificationReceived(object sender, ParsePushNotificationEventArgs e)
    {
        var parsePushUnityHelper = new AndroidJavaClass("com.parse.ParsePushUnityHelper");
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        parsePushUnityHelper.CallStatic("handleParsePushNotificationReceived", activity, e.StringPayload);
        GameLogger.Log("PUSH: " + e.StringPayload);
    }

    private void LateUpdate()
    {
        // Escape is checked each frame after the regular updates. Each game controller below is
        // updated only while its reference is set.
        if (Input.GetKeyUp(KeyCode.Escape) && OnHWBackButton != null)
        {
            OnHWBackButton(null);
        }

        if (_gameController != null)
        {
            ((IUpdatable)_gameController).Update();
        }

        if (_multiplayerGameController != null)
        {
            ((IUpdatable)_multiplayerGameController).Update();
        }

        DownloadAssetsController.Updatable.Update();
    }

    /// <summary>
    /// Pausing always saves with false. Resuming saves only while _needUpdateRunCount is true and
    /// then sets it to true again. Both skip saving while _gameData is still null before sign-in.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        GameLogger.Log("OnApplicationPause : " + paused + ", NeedUpdateRunCount = " + _needUpdateRunCount);
        if (paused)
        {
            if (_gameData != null)
            {
                _gameData.Save(false);
            }
        }
        else
        {
            if (_gameData != null && _needUpdateRunCount)
            {
                _gameData.Save(true, _needUpdateRunCount);
            }

            _needUpdateRunCount = true;
        }
    }

    private void OnApplicationQuit()
    {
        if (_gameData != null)
        {
            _gameData.Save(false);
        }
    }

    private IEnumerator ShowLaunchAdAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        // AgeRecorded < 13 also covers an age that was never recorded (0 or below). When
        // AllowUnder13Ads is false, those players get no launch ad either.
        if (GameData.Player.AgeRecorded < 13 && !ParseData.AllowUnder13Ads)
        {
            GameLogger.Log("Cant show launch ad - don't allow under 13 year.");
            yield break;
        }

        if (TapJoyManager.Instance.IsConnected && TapJoyManager.Instance.IsLaunchPlacementReady)
        {
            GameLogger.Log("Show launch Ad");
            TapJoyManager.Instance.ShowLaunchAd();
        }
        else
        {
            GameLogger.Log(string.Format("Can't show launch ad - IsTJConnected={0}, IsLaunchAdReady={1}",
                TapJoyManager.Instance.IsConnected, TapJoyManager.Instance.IsLaunchPlacementReady));
        }
    }

    private void OnConnectionStateChanged(bool connected)
    {
        IsLoginToGPGEnabled = connected;
    }

    /// <summary>
    /// Runs as a coroutine. It optionally starts authentication, waits for GPGConnectCallback, logs
    /// the result, loads and merges player data, copies the GPG identity and flags the age screen.
    /// C# forbids yield inside a try block that has a catch clause, so the waits sit between the
    /// try blocks. Each failure is reported to Crashlytics, and the coroutine still reaches
    /// finishAction.
    /// </summary>
    public static IEnumerator LogInToGPG(bool useSavedLoginStatus, Action finishAction = null)
    {
        try
        {
            // With useSavedLoginStatus false, sign-in is always attempted. With true, it is
            // attempted only if the persisted flag is on.
            var useLogin = !useSavedLoginStatus || IsLoginToGPGEnabled;

            if (useLogin && Application.internetReachability != NetworkReachability.NotReachable)
            {
                _needUpdateRunCount = false;
                _isGPGConnectFinished = false;
                GameManager.Instance.Authenticate(_instance.GPGConnectCallback);
            }
        }
        catch (Exception unexpected)
        {
            Crashlytics.RecordCustomException(unexpected.Source, unexpected.Message, unexpected.StackTrace);
        }

        // Polls every 0.3 s until GPGConnectCallback sets the flag.
        while (!_isGPGConnectFinished)
        {
            yield return new WaitForSeconds(0.3f);
        }

		// Stays empty when not signed in, and LoadAndCheckPlayerData then skips the server load.
		string playerIdGPG = string.Empty;

		try
		{
			if (GameManager.Instance.IsSignedIn)
			{
                playerIdGPG = GameManager.Instance.PlayerId;
				GameLogger.Log("After GPG Connected");
				GameLogger.Log("PlayerId = " + GameManager.Instance.PlayerId + ", PlayerName = " + GameManager.Instance.PlayerName);
			}

            Answers.LogLogin("StoreService", GameManager.Instance.IsSignedIn, new Dictionary<string, object> {
                { "playerId", playerIdGPG }
            });
		}
		catch (Exception unexpected)
		{
			Crashlytics.RecordCustomException(unexpected.Source, unexpected.Message, unexpected.StackTrace);
		}

        // Data
        yield return _instance.StartCoroutine(_instance.LoadAndCheckPlayerData(playerIdGPG, 
            (GameData data) => { _instance._gameData = data; }));

        // Synchronize player data
        try
		{
			// When signed in, the GPG id and name overwrite those in whichever data was chosen.
			if (!string.IsNullOrEmpty(playerIdGPG))
			{
                _instance._gameData.Player.PlayerIdentifier = playerIdGPG;
                _instance._gameData.Player.PlayerName = GameManager.Instance.PlayerName;
			}

			if (_instance._gameData.Player.AgeRecorded <= 0)
			{
				_needShowAgeSelectionScreen = true;
			}
		}
		catch (Exception unexpected)
		{
			Crashlytics.RecordCustomException(unexpected.Source, unexpected.Message, unexpected.StackTrace);
		}

		if (finishAction != null)
		{
			finishAction();
		}
	}

    /// <summary>
    /// Chooses the player data. With no local identifier, server data wins if present, otherwise
    /// local data gets a new identifier. With differing identifiers, server data wins. With the
    /// same identifier, the newer LastSaveData wins and a tie keeps local data. Example: local and
    /// server both "A", server saved later, so server data is used.
    /// </summary>
    private IEnumerator LoadAndCheckPlayerData(string gpgPlayerId, Action<GameData> finishCallback)
    {
        GameData result = null;

        GameData dataFromParse = null;
        if (!string.IsNullOrEmpty(gpgPlayerId) &&
            Application.internetReachability != NetworkReachability.NotReachable)
        {
            yield return StartCoroutine(ParseData.LoadPlayerData(gpgPlayerId,
                (GameData data) => { dataFromParse = data; }));
            GameLogger.Log("After load data from Parse");
        }
        else
        {
            GameLogger.LogWarning(
                $"Parse data not loaded. Reason: GPG_ID={gpgPlayerId}, InternetRechability={Application.internetReachability}");
        }

        GameLogger.Log("DataFromParse: " + (dataFromParse != null
                           ? $"PlayerIdentifier = {dataFromParse.Player.PlayerIdentifier}, PlayerName = {dataFromParse.Player.PlayerName}, AgeRecorded = {dataFromParse.Player.AgeRecorded}"
                           : "null"));

        // Its Player is used without a null check, so LoadData has to return an object even when
        // nothing is saved.
        GameData localData = DataSaver.LoadData(gpgPlayerId);
        GameLogger.Log("LocalPlayerData: " +
            $"PlayerIdentifier = {localData.Player.PlayerIdentifier}, PlayerName = {localData.Player.PlayerName}, AgeRecorded = {localData.Player.AgeRecorded}");

        if (string.IsNullOrEmpty(localData.Player.PlayerIdentifier))
        {
            GameLogger.Log("It's First Launch");
            if (dataFromParse != null)
            {
                result = dataFromParse;
                result.ConfigVersion = -1;
                GameLogger.Log("Player data loaded from Parse");
            }
            else
            {
                result = localData;
                result.Player.GenerateUniquePlayerIdentifier();
                _firstInitLaunch = true;
                GameLogger.Log("The player is assigned a unique identifier.");
            }
        }
        else if (dataFromParse != null)
        {
            if (dataFromParse.Player.PlayerIdentifier != localData.Player.PlayerIdentifier)
            {
                result = dataFromParse;
            }
            else
            {
                // LastSaveData is read as a Windows file time, which counts 100 ns ticks since
                // 1601 UTC.
                var localSaveDate = DateTime.FromFileTimeUtc(localData.LastSaveData);
                var parseSaveDate = DateTime.FromFileTimeUtc(dataFromParse.LastSaveData);

                if (parseSaveDate > localSaveDate)
                {
                    result = dataFromParse;
                }
                else
                {
                    result = localData;
                }
            }
        }
        else
        {
            result = localData;
        }

        if (finishCallback != null)
        {
            finishCallback(result);
        }
    }

    /// <summary>
    /// Runs whatever connectResult is. The finished flag is set last, which releases the polling
    /// loop in LogInToGPG.
    /// </summary>
    private void GPGConnectCallback(bool connectResult)
    {
        GameLogger.Log(
                "In GPG Connect Callback! Connection result = " + connectResult);

        if (GameManager.Instance.IsSignedIn)
        {
            StartCoroutine(GameManager.Instance.LoadScores((Dictionary<string, int> scores) => { }));
        }

        _isGPGConnectFinished = true;
    }

    /// <summary>
    /// These helpers run on the instance, so StopAllRoutines and DisposeGameControllers also cancel
    /// anything started through them, including RunAfterSeconds timers.
    /// </summary>
    public static Coroutine StartPersonalCoroutine(IEnumerator coroutine)
    {
        return _instance.StartCoroutine(coroutine);
    }

    public static void RunAfterSeconds(float seconds, Action actionForRun)
    {
        StartPersonalCoroutine(_instance.WaitForSeconds(seconds, actionForRun));
    }

    public static void StopAllRoutines()
    {
        _instance.StopAllCoroutines();
    }

    private void LogDeviceInfo()
    {
        GameLogger.LogWarning("Architecture: " + Arch);
		GameLogger.LogWarning("DPI: " + Screen.dpi);
		GameLogger.LogWarning("Density: " + DisplayMetricsAndroid.Density);
		GameLogger.LogWarning("DensityDPI: " + DisplayMetricsAndroid.DensityDPI);
		GameLogger.LogWarning("HeightPixels: " + DisplayMetricsAndroid.HeightPixels);
		GameLogger.LogWarning("WidthPixels: " + DisplayMetricsAndroid.WidthPixels);
		GameLogger.LogWarning("ScaledDensity: " + DisplayMetricsAndroid.ScaledDensity);
		GameLogger.LogWarning("XDPI: " + DisplayMetricsAndroid.XDPI);
		GameLogger.LogWarning("YDPI: " + DisplayMetricsAndroid.YDPI);
        GameLogger.LogWarning(string.Format("Screen - width:{0}, height:{1}, aspect:{2}", Screen.width, Screen.height, (float)Screen.width / Screen.height));
        GameLogger.LogWarning(string.Format("Device Model: {0}", SystemInfo.deviceModel));
    }

    private void DisposeGameControllers()
    {
        // Coroutines and animations are stopped first. The controllers are then hidden and
        // disposed, and unused assets are unloaded only after those references are dropped.
        StopAllCoroutines();
        AnimationController.Instance.StopAllAnimations();

        if (IsNetworkGame)
        {
            MultiplayerManager.Instance.Disconnect();
        }

        StopGameController();
        StopMultiplayerGameController();

        Resources.UnloadUnusedAssets();
    }

    private void StopGameController()
    {
        if (_gameController != null)
        {
            _gameController.Hide();
            _gameController.Dispose();
            // Clearing the reference stops LateUpdate from updating a disposed controller.
            _gameController = null;
        }
    }

    private void StopMultiplayerGameController()
    {
        if (_multiplayerGameController != null)
        {
            _multiplayerGameController.Hide();
            _multiplayerGameController.Dispose();
            _multiplayerGameController = null;
        }
    }

    /// <summary>
    /// Creates the prefab and ends at once, so it completes inside the StartCoroutine call.
    /// </summary>
    private IEnumerator ShowLaunchScreen()
    {
        UIHelper.Instance.CreatePrefab<LaunchScreenView>(PrefabName.LaunchScreen);
        yield break;
    }

    private IEnumerator WaitForSeconds(float seconds, Action actionAfterWait)
    {
        yield return new WaitForSeconds(seconds);
        // A null action only waits.
        if (actionAfterWait != null)
        {
            actionAfterWait();
        }
    }
}
