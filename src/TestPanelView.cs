/*
 * A debug panel that lets a tester edit saved player progress, effect-audio settings, achievements
 * and test-scenario choice, and trigger ad and crash calls, through buttons, inputs and popups.
 * Create builds the prefab and calls Init to fill the level, level-up-on-win and tutorial labels.
 * OnEnable fills the audio and achievement popups and subscribes to popup changes, and Start binds
 * each button to its handler and builds the scenario list. Most handlers write through
 * MainController.GameData.Player or a singleton manager. OnDisable saves game data and removes the
 * popup subscriptions, so closing the panel with Done keeps every change.
 */
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using UnityEngine;

public class TestPanelView : MonoBehaviour
{
    [SerializeField] private UIEventListener _setLevelButton;
    [SerializeField] private UIEventListener _levelUpOnWinButton;
    [SerializeField] private UIEventListener _tutorialWonButton;
    [SerializeField] private UIEventListener _unlockAchievementButton;
    [SerializeField] private UIEventListener _setRank20Button;
    [SerializeField] private UIEventListener _ownAllCardsButton;
    [SerializeField] private UIEventListener _doneButton;
    [SerializeField] private UIEventListener _addAThousandGoldButton;
    [SerializeField] private UIEventListener _getAdsStatusButton;
    [SerializeField] private UIEventListener _ShowAdColonyButton;
    [SerializeField] private UIEventListener _ShowMbrxViewsLButton;
    [SerializeField] private UIEventListener _ShowMbrxRewardsButton;
    [SerializeField] private UIEventListener _ShowTJOfferWallButton;
    [SerializeField] private UIEventListener _ShowTJVideoWallButton;
    [SerializeField] private UIEventListener _GetLegacyProfileButton;
    [SerializeField] private UIEventListener _winCurrentGameButton;
    [SerializeField] private UIEventListener _CrashButton;
    [SerializeField] private UIInput _levelInputField;
    [SerializeField] private UILabel _levelUpStateLabel;
    [SerializeField] private UILabel _currentLevelNumberLabel;
    [SerializeField] private UILabel _selectedScenario;
    [SerializeField] private UILabel _tutorialWonLabel;
    [SerializeField] private UIGrid _testScenariosGrid;
    [SerializeField] private UIInput _storyIdInput;
    [SerializeField] private UIInput _campaignIdInput;
    [SerializeField] private UIInput _battleNumbetInput;
    [SerializeField] private UIInput _starsCountInput;
    [SerializeField] private UIInput _storyIdInputField_2;
    [SerializeField] private UIInput _campaignIdInputField_2;
    [SerializeField] private UIInput _achProgressInputField;
    [SerializeField] private UIEventListener _winBattleButton;
    [SerializeField] private UIEventListener _winAllBattlesButton;
    [SerializeField] private UIEventListener _resetAllBattlesButton;
    [SerializeField] private UIEventListener _resetCutScenesButton;
    [SerializeField] private UIPopupList _audioFileExtPopup;
    [SerializeField] private UIPopupList _audioTypePopup;
    [SerializeField] private UIPopupList _achievSelectPopup;

    /// <summary>
    /// A cached copy of the level-up-on-win flag. Each toggle reads it again from MainController,
    /// so it only holds the value from the last read.
    /// </summary>
    private bool _levelUpState = false;
    private bool _isTutorialWon = false;

    /// <summary>
    /// Each popup handler changes only one of these two fields but sends both to AudioController,
    /// so both must be seeded in OnEnable before any change event arrives.
    /// </summary>
    private string _selectedAudioFileExt;
    private AudioType _selectedAudioType;

    #region MonoBehaviour

    private void OnEnable()
    {
        // Seeding from the current settings means changing one popup resends the real value of the
        // other one, not a default.
        _selectedAudioFileExt = AudioController.Instance.EffectAudioExtension;
        _selectedAudioType = AudioController.Instance.EffectAudioType;

        List<string> audioExtensions = new List<string> { "mp3", "wav" };
        // The popup shows the enum names, and OnAudioTypeChanged turns the picked name back into
        // an AudioType with Enum.Parse.
        List<string> audioTypes = System.Enum.GetNames(typeof(AudioType)).ToList();
        _audioFileExtPopup.items = audioExtensions;
        _audioTypePopup.items = audioTypes;
        // These subscriptions are paired with the Remove calls in OnDisable.
        EventDelegate.Add(_audioFileExtPopup.onChange, OnAudioFileExtChanged);
        EventDelegate.Add(_audioTypePopup.onChange, OnAudioTypeChanged);

        // Setting the value may raise onChange. The handlers would then just resend the settings
        // that were read above, so nothing changes.
        _audioFileExtPopup.value = _selectedAudioFileExt;
        _audioTypePopup.value = _selectedAudioType.ToString();

        _achievSelectPopup.items = new List<string>
        {
            GameManager.Instance.Go_Power_Rangers, GameManager.Instance.Go_Go_Power_Rangers,
            GameManager.Instance.Hi_Tech, GameManager.Instance.Mega_Force_100,
        };

        // The win-current-game button is shown only while MainController reports a started game.
        NGUITools.SetActive(_winCurrentGameButton.gameObject, MainController.IsGameStarted);
    }

    private void Start()
    {
        // The background width follows the game field width. The cast drops any fraction, so 767.9
        // becomes 767.
        transform.FindChild("BG").GetComponent<UIWidget>().width = (int)MainController.GameFieldSize.x;

        // Integer validation limits what can be typed, so the int.Parse calls in the handlers get
        // digits. The handlers still check for empty text.
        _levelInputField.validation = UIInput.Validation.Integer;
        _setLevelButton.onClick = OnSetLevelButtonClicked;

        _levelUpOnWinButton.onClick = OnLevelUpOnWinButtonClicked;
        _tutorialWonButton.onClick = OnTutorialWonButtonClicked;
        _winBattleButton.onClick = OnBattleWinButtonClick;
        _winAllBattlesButton.onClick = OnWinAllBattleButtonClick;
        _resetAllBattlesButton.onClick = OnResetAllBattlesButtonClick;
        _resetCutScenesButton.onClick = OnResetCutScenesButtonClick;
        _unlockAchievementButton.onClick = OnUnlockAchievementClick;
        _setRank20Button.onClick = OnSetRank20Click;
        _ownAllCardsButton.onClick = OnOwnAllCardsButtonClick;
        _doneButton.onClick = OnDoneButtonClicked;
        _addAThousandGoldButton.onClick = OnAddAThousandGoldButtonClick;

        _storyIdInput.validation = UIInput.Validation.Integer;
        _campaignIdInput.validation = UIInput.Validation.Integer;
        _battleNumbetInput.validation = UIInput.Validation.Integer;
        _starsCountInput.validation = UIInput.Validation.Integer;

        _storyIdInputField_2.validation = UIInput.Validation.Integer;
        _campaignIdInputField_2.validation = UIInput.Validation.Integer;

        _getAdsStatusButton.onClick = OnGetAdsStatus;
        _ShowAdColonyButton.onClick = showAdColony;
        _ShowMbrxViewsLButton.onClick = showMbrxViews;
        _ShowMbrxRewardsButton.onClick = showMbrxRewards;
        _ShowTJOfferWallButton.onClick = showTJOfferwall;
        _ShowTJVideoWallButton.onClick = showTJVideo;
        _GetLegacyProfileButton.onClick = OnGetLegacyProfile;
        _winCurrentGameButton.onClick = WinCurrentGameButtonOnClick;
        _CrashButton.onClick = CrashButtonOnClick;

        ShowTestScenarios();
    }

    private void OnDisable()
    {
        // Changes made through the panel are written here, when the panel is disabled or
        // destroyed.
        MainController.GameData.Save(true);

        EventDelegate.Remove(_audioFileExtPopup.onChange, OnAudioFileExtChanged);
        EventDelegate.Remove(_audioTypePopup.onChange, OnAudioTypeChanged);
    }

    #endregion

    #region Create

    public static TestPanelView Create(GameObject parent)
    {
        TestPanelView panel = UIHelper.Instance.CreatePrefab<TestPanelView>(PrefabName.TestPanel, parent);
        // Init runs right after the prefab is created, so the labels show the player's current
        // state.
        panel.Init();
        return panel;
    }

    #endregion
    private void Init()
    {
        _levelUpState = MainController.Instance.GetLevelUpOnWinState();
        _levelUpStateLabel.text = (_levelUpState == false) ? "Off" : "On";

        _currentLevelNumberLabel.text = MainController.GameData.Player.PlayerLevel.ToString();

        _isTutorialWon = MainController.GameData.Player.IsTutorialWon;
        _tutorialWonLabel.text = (_isTutorialWon == false) ? "Off" : "On";
    }

    private void ShowTestScenarios()
    {
        var scenariosTransform = _testScenariosGrid.transform;
        var testScenarios = ConfigsReader.Instance.GetListOfTestScenarios();
        // The loop runs Count + 1 times. Child 0 is the "no test configuration" entry, and child i
        // shows scenario i - 1. For example, 3 scenarios fill children 0 to 3. Indexes past the
        // grid's child count are skipped, so scenarios without a matching child are not shown, and
        // children beyond Count + 1 are left as they are.
        for (var i = 0; i <= testScenarios.Count; i++)
        {
            if (i >= scenariosTransform.childCount)
                continue;

            var label = scenariosTransform.GetChild(i).GetComponent<UILabel>();
            label.text = i == 0 ? "Don't use a Test Configuration" : testScenarios[i - 1];
            NGUITools.SetActive(label.gameObject, true);
            label.ResizeCollider();

            var listener = label.GetComponent<UIEventListener>();
            if (i == 0)
                listener.onClick = OnDisableTestConfigClick;
            else
            {
                // The scenario name is kept on the listener, and OnTestScenarioClick reads it back
                // from the clicked object.
                listener.parameter = testScenarios[i - 1];
                listener.onClick = OnTestScenarioClick;
            }
        }

        // An empty or null selection means no scenario is in use. OnDisableTestConfigClick sets
        // this marker.
        if (string.IsNullOrEmpty(MainController.Instance.SelectedTestScenario))
        {
            _selectedScenario.text = "Not used";
        }
        else
        {
            _selectedScenario.text = MainController.Instance.SelectedTestScenario;
        }
    }

    #region Buttons handlers

    private void OnDisableTestConfigClick(GameObject go)
    {
        MainController.Instance.SelectedTestScenario = string.Empty;
        _selectedScenario.text = "Not used";
    }
    private void OnTestScenarioClick(GameObject go)
    {
        var scenarioName = (string)go.GetComponent<UIEventListener>().parameter;
        MainController.Instance.SelectedTestScenario = scenarioName;
        _selectedScenario.text = scenarioName;
    }

    private void OnSetLevelButtonClicked(GameObject go)
    {
        // With empty input the level is left unchanged, but the label is still refreshed from the
        // saved value.
        if (!string.IsNullOrEmpty(_levelInputField.value))
        {
            MainController.GameData.Player.PlayerLevel = int.Parse(_levelInputField.value);
        }
        _currentLevelNumberLabel.text = MainController.GameData.Player.PlayerLevel.ToString();
    }

    private void OnLevelUpOnWinButtonClicked(GameObject go)
    {
        // The state is read fresh from MainController, flipped, and then read back for the label,
        // so the label shows what was actually stored.
        _levelUpState = MainController.Instance.GetLevelUpOnWinState();
        MainController.Instance.SetLevelUpOnWinState(!_levelUpState);
        _levelUpStateLabel.text = (MainController.Instance.GetLevelUpOnWinState() == false) ? "Off" : "On";
    }

    private void OnTutorialWonButtonClicked(GameObject go)
    {
        _isTutorialWon = MainController.Instance.GetTutorialWonState();
        MainController.Instance.SetTutorialWonState(!_isTutorialWon);
        _tutorialWonLabel.text = (MainController.Instance.GetTutorialWonState() == false) ? "Off" : "On";
    }

    private void OnBattleWinButtonClick(GameObject go)
    {
        var player = MainController.GameData.Player;

        // Empty fields default to story 0, campaign 0, battle 0 and 3 stars.
        int storyId = string.IsNullOrEmpty(_storyIdInput.value) ? 0 : int.Parse(_storyIdInput.value);
        int campaignId = string.IsNullOrEmpty(_campaignIdInput.value) ? 0 : int.Parse(_campaignIdInput.value);
        int battleNumber = string.IsNullOrEmpty(_battleNumbetInput.value) ? 0 : int.Parse(_battleNumbetInput.value);
        int starsCount = string.IsNullOrEmpty(_starsCountInput.value) ? 3 : int.Parse(_starsCountInput.value);

        // Indexes out of range end the handler before anything changes. The || order checks
        // storyId before Stories[storyId] is used, and campaignId before
        // CampaignsDatas[campaignId] is used.
        if (storyId < 0 || storyId >= ConfigsReader.Instance.StoriesData.Stories.Count ||
            campaignId < 0 || campaignId >= ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas.Count ||
            battleNumber < 0 || battleNumber >= ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas[campaignId].MissionsList.Count)
            return;

        // Set all battles state to false
        for (var s = 0; s < ConfigsReader.Instance.StoriesData.Stories.Count; s++)
        {
            for (var c = 0; c < ConfigsReader.Instance.StoriesData.Stories[s].CampaignsDatas.Count; c++)
            {
                // All battles in every campaign are first marked lost with 0 stars, so only the
                // range marked below ends up won.
                SetStateForAllBattles(s, c, false);
            }
        }
        // Set to true all battles from the first campaign until the battle written in the input fields
        for (var s = 0; s < ConfigsReader.Instance.StoriesData.Stories.Count; s++)
        {
            for (var c = 0; c < ConfigsReader.Instance.StoriesData.Stories[s].CampaignsDatas.Count; c++)
            {
                // Battles are marked won in story, campaign, battle order, and the three breaks
                // stop at the target. For example, story 1, campaign 0, battle 2 wins every battle
                // of story 0 and battles 0 to 2 of story 1, campaign 0. Every one of them gets
                // starsCount stars, not only the target.
                for (var b = 0;
                    b < ConfigsReader.Instance.StoriesData.Stories[s].CampaignsDatas[c].MissionsList.Count;
                    b++)
                {
                    player.SetBattleState(s, c, b, true, starsCount);
                    if (s == storyId && c == campaignId && b == battleNumber)
                        break;
                }

                if (s == storyId && c == campaignId)
                    break;
            }

            if (s == storyId)
                break;
        }

        // Story achievements are unlocked for the target story and campaign after the progress is
        // set.
        player.UnlockStoriesAchievements(storyId, campaignId);
    }

    private void OnWinAllBattleButtonClick(GameObject go)
    {
        SetAllBattlesState(true);
    }

    private void OnResetAllBattlesButtonClick(GameObject go)
    {
        SetAllBattlesState(false);
    }

    private void SetAllBattlesState(bool state)
    {
        // Uses the second pair of input fields, separate from the ones used by
        // OnBattleWinButtonClick. Empty fields mean index 0.
        int storyId = string.IsNullOrEmpty(_storyIdInputField_2.value) ? 0 : int.Parse(_storyIdInputField_2.value);
        int campaignId = string.IsNullOrEmpty(_campaignIdInputField_2.value) ? 0 : int.Parse(_campaignIdInputField_2.value);

        if (storyId < 0 || storyId >= ConfigsReader.Instance.StoriesData.Stories.Count ||
            campaignId < 0 || campaignId >= ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas.Count)
            return;

        // Applies the state to whole campaigns in story, then campaign, order up to and including
        // the target. For example, story 0, campaign 1 changes campaigns 0 and 1 of story 0, and
        // later campaigns are left as they are.
        for (var s = 0; s < ConfigsReader.Instance.StoriesData.Stories.Count; s++)
        {
            for (int c = 0; c < ConfigsReader.Instance.StoriesData.Stories[s].CampaignsDatas.Count; c++)
            {
                SetStateForAllBattles(s, c, state);
                if (s == storyId && c == campaignId)
                    break;
            }
            if (s == storyId)
                break;
        }

        // Achievements are unlocked only when winning. A reset does not take them back.
        if (state)
            MainController.GameData.Player.UnlockStoriesAchievements(storyId, campaignId);
    }

    private void OnResetCutScenesButtonClick(GameObject go)
    {
        MainController.GameData.Player.CutScenesProgress.ResetAll();
    }

    private void OnSetRank20Click(GameObject go)
    {
        GameManager.Instance.ReportPlayerRank(20);
    }

    private void OnUnlockAchievementClick(GameObject go)
    {
        int progress = 0;
        // When no achievement is selected, or the progress text is not an integer, the handler
        // falls back to unlocking Go_Power_Rangers outright.
        if (string.IsNullOrEmpty(_achievSelectPopup.value) || !int.TryParse(_achProgressInputField.value, out progress))
        {
            GameManager.Instance.UnlockAchievement(GameManager.Instance.Go_Power_Rangers);
        }
        else
        {
            var ach = _achievSelectPopup.value;
            // Dino_Charged is incremented against a maximum of 10 and every other achievement
            // against 100.
            var maxProgress = ach.Equals(GameManager.Instance.Dino_Charged) ? 10 : 100;
            GameManager.Instance.IncrementAchievement(ach, progress, maxProgress);
        }
    }

    private void OnOwnAllCardsButtonClick(GameObject go)
    {
        CardDatabase.OwnAllCards();
    }

    private void OnDoneButtonClicked(GameObject go)
    {
        Hide();
    }

    private void OnAddAThousandGoldButtonClick(GameObject go)
    {
        MainController.GameData.Player.UpdateGoldBy(1000);
    }

    private void OnAudioTypeChanged()
    {
        // UIPopupList.current is the popup that raised onChange, so its value is one of the enum
        // names set in OnEnable.
        _selectedAudioType = (AudioType)System.Enum.Parse(typeof(AudioType), UIPopupList.current.value);
        AudioController.Instance.SetEffectsAudioParams(_selectedAudioFileExt, _selectedAudioType);
    }

    private void OnAudioFileExtChanged()
    {
        _selectedAudioFileExt = UIPopupList.current.value;
        AudioController.Instance.SetEffectsAudioParams(_selectedAudioFileExt, _selectedAudioType);
    }

    private void OnGetAdsStatus(GameObject go)
    {
        // Builds a multi-line status report from the ad managers, then writes it to the log and
        // shows it in a message box.
        string ads = string.Empty;
        ads += "Ads Availible:" + AdsManager.Instance.IsAdAvailable + "\n";
        ads += string.Format("TapJoy: connection :{0}\n" +
            "\tWinPlacementReady:{1}\n" +
            "\tLostPlacementReady:{2}\n" +
            "\tOfferPlacementReady:{3}\n" +
            "\tLaunchPlacementReady:{4}\n",
            TapJoyManager.Instance.IsConnected,
            TapJoyManager.Instance.IsWinPlacementReady,
            TapJoyManager.Instance.IsLosePlacementReady,
            TapJoyManager.Instance.IsOfferWallPlacementReady,
            TapJoyManager.Instance.IsLaunchPlacementReady);
        ads += "AdColony Availbe:" + AdColonyController.IsVideoAvailable + "\n";
        // The last value is the manager component's isActiveAndEnabled, not a service flag.
        ads += string.Format("TalmeVel Views:{0}\n" +
            "\tRewards:{1}\n" +
            "\tService :{2}\n" +
            "\tActive:{3}\n",
            TalmeVelManager.Instance.IsLoseAdAvailable,
            TalmeVelManager.Instance.IsWonAdAvailable,
            TalmeVelManager.Instance.IsServiceAvailable,
            TalmeVelManager.Instance.isActiveAndEnabled);
        GameLogger.Log(ads);
        MessageBox.Create("Ads Status", ads);
    }

    private void showMbrxViews(GameObject go)
    {
        TalmeVelManager.Instance.ShowLoseAd();
    }

    private void showMbrxRewards(GameObject go)
    {
        TalmeVelManager.Instance.ShowWonAd();
    }

    private void showAdColony(GameObject go)
    {
        AdColonyController.PerformButtonPressLogic();
    }

    private void showTJOfferwall(GameObject go)
    {
        TapJoyManager.Instance.ShowOffers();
    }

    private void showTJVideo(GameObject go)
    {
        TapJoyManager.Instance.ShowWinAd();
    }

    private void OnGetLegacyProfile(GameObject go)
    {
        if (MainController.GameData.LoadFromLegacyProfile())
            GameLogger.Log("Success Import legacy profile");
        else
            GameLogger.Log("failed To import legacy profile");
    }

    private void WinCurrentGameButtonOnClick(GameObject go)
    {
        MainController.Instance.WinCurrentGame();
    }

    private void CrashButtonOnClick(GameObject go)
    {
        // The log line is written before the Crashlytics call, so it comes before the crash report
        // in the log.
        GameLogger.Log("Crash the game");
        Crashlytics.ThrowNonFatal();
    }

    #endregion

    #region Helper Methods

    private void SetStateForAllBattles(int storyId, int campaignId, bool winState)
    {
        var player = MainController.GameData.Player;
        // A win gives 3 stars and a reset gives 0.
        var stars = winState == true ? 3 : 0;
        // No range check is done here. Callers must pass valid story and campaign indexes, as both
        // callers do.
        var battlesCount = ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas[campaignId].MissionsList.Count;
        for (var i = 0; i < battlesCount; i++)
        {
            player.SetBattleState(storyId, campaignId, i, winState, stars);
        }
    }

    private void Hide()
    {
        // Destroying the object disables it first, which runs OnDisable and so saves game data and
        // removes the popup handlers.
        Destroy(gameObject);
    }
    #endregion
}
