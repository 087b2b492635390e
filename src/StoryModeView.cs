/*
 * Drives a four-level story mode menu: a story carousel, a campaign carousel for the chosen story,
 * a scrollable battle map for the chosen campaign, and a mission start screen. Create fetches the
 * screen and runs Init, which fills titles and lock states from ConfigsReader's story data and the
 * player's battle states, wires the buttons, and sets flags. Update reads those flags on later
 * frames to switch screens, auto-scroll the battle map or center a carousel after a short delay.
 * The chosen story and campaign live in MainController's static CurrentStoryId and
 * CurrentCampaignId, so the carousel callbacks, back navigation and battle building all read the
 * same pair. _activeScreen names the screen that is shown, and screen transitions hide it before
 * reassigning it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryModeView : MonoBehaviour
{
 #region consts
    /// <summary>
    /// Height in map units that mission Y positions are measured against. CreateBattles divides Y
    /// by it and CreateBattlesContainer divides MapWidth by it, so a 2048-wide map yields an aspect
    /// ratio of 2.
    /// </summary>
    float NodeMapHeight = 1024;
    /// <summary>
    /// Fraction of the game field width used as carousel cell width; a 1000-wide field gives cells
    /// 840 wide.
    /// </summary>
    const float GridAspectToScreen = 0.84f;
    /// <summary>
    /// Fraction of the game field width used as story and campaign icon width; a 1000-wide field
    /// gives 590 after the cast to int.
    /// </summary>
    const float StoryIconAspectToScreen = 0.59f;
 #endregion
 #region vars
    [SerializeField] UI2DSprite _storySelectionScreen;
    [SerializeField] UI2DSprite _campaignSelectionScreen;
    [SerializeField] UI2DSprite _battleSelectionScreen;
    [SerializeField] UI2DSprite _missionStartBattleScreen;
    [SerializeField] UIEventListener _backButton;
    [SerializeField] UIEventListener _deckButton;
    [SerializeField] UILabel _coinsCountLabel;
    [SerializeField] UIEventListener _nextStoryButton;
    [SerializeField] UIEventListener _prevStoryButton;
    [SerializeField] UIGrid _storiesGrid;
    [SerializeField] UIEventListener _nextCampaignButton;
    [SerializeField] UIEventListener _previousCampaignButton;
    [SerializeField] UIGrid _campaignsGrid;
    /// <summary>
    /// Width-to-height ratio of the current campaign's map, recomputed each time the battles
    /// container is built.
    /// </summary>
    float _nodeMapAspectRatio;
    /// <summary>
    /// Centering and scroll components of the two carousels. Init takes them from each grid and
    /// from the grid's parent, so they stay null until Create has run.
    /// </summary>
    UICenterOnChild _storyCenterOnChild;
    UIScrollView _storyScrollView;
    UICenterOnChild _campaignCenterOnChild;
    UIScrollView _campaignScrollView;
    IMainController _mainController;
    IMainMenuListener _mainMenuListener;
    /// <summary>
    /// The screen currently shown among the four. HideCurrentScreen toggles whatever this names, so
    /// it has to be updated right after each switch.
    /// </summary>
    GameObject _activeScreen;
    /// <summary>
    /// Listeners wired by SubscribeButtonsOnEvents, kept so OnDisable can clear their click
    /// handlers.
    /// </summary>
    List<UIEventListener> _storyButtons = new List<UIEventListener>();
    List<UIEventListener> _campaignButtons = new List<UIEventListener>();
    /// <summary>
    /// One-shot flags that Update consumes on a later frame: the battle map auto-scroll, the move
    /// to the next campaign after a last battle, and the delayed centering of each carousel.
    /// </summary>
    bool _isCanMoveToCurrentBattle;
    bool _isLastBattle;
    bool _needCenterOnLastStory;
    bool _needCenterOnLastCampaign;
    #endregion

    /// <summary>
    /// Reads and writes MainController's static current story id, so the selection outlives this
    /// view and is shared with other code using that value.
    /// </summary>
    int StoryId
    {
        get { return MainController.CurrentStoryId; }
        set { MainController.CurrentStoryId = value; }
    }

    /// <summary>
    /// Same as StoryId, backed by MainController's static current campaign id.
    /// </summary>
    int CampaignId
    {
        get { return MainController.CurrentCampaignId; }
        set { MainController.CurrentCampaignId = value; }
    }

    /// <summary>
    /// The hardware back button is hooked here and unhooked in OnDisable, so it acts only while the
    /// view is active and is never subscribed twice.
    /// </summary>
    void OnEnable()
    {
        MainController.OnHWBackButton += OnBackButtonClicked;
    }

    /// <summary>
    /// Start runs once per object lifetime, so grid and icon sizes are set on first activation
    /// only, while Init runs on every Create.
    /// </summary>
    void Start()
    {
        SetSwitchCampaignButtonsVisibility();
        SetGridCellSize();
        SetStoryAndCampaignIconSize();
    }

    void Update()
    {
        if (_isCanMoveToCurrentBattle)
        {
            // The auto-scroll starts a frame after ShowBattleScreen built the battle buttons; a
            // drag on the battle scroll view stops it through StopAllCoroutines.
            StartCoroutine(SetScrollBarOnCurrentBattle(StoryId, CampaignId));
            _isCanMoveToCurrentBattle = false;
        }

        // Set by Init when the stored battle was a campaign's last. ShowCampaignsScreen runs while
        // this flag is still true, so it does not queue the last-campaign centering, and
        // CenterOnNextCampaign centers on the CampaignId that Init advanced.
        if (_isLastBattle)
        {
            ShowCampaignsScreen();
            CenterOnNextCampaign();
            _isLastBattle = false;
        }

        if (_needCenterOnLastStory)
        {
            // The flag is cleared before queuing so only one delayed centering starts; the target
            // is the last story in progress as reported by StoriesProgress.
            _needCenterOnLastStory = false;
            StartCoroutine(ExecuteAfter(() => { CenterOnStory(MainController.GameData.Player.StoriesProgress.GetLastStoryIdInProgress()); }, 0.2f));
        }

        if (_needCenterOnLastCampaign)
        {
            // ShowCampaignsScreen sets this flag; the target is the last campaign in progress
            // within the current story.
            _needCenterOnLastCampaign = false;
            StartCoroutine(ExecuteAfter(() => { CenterOnCampaign(MainController.GameData.Player.StoriesProgress.GetLastCampaignIdInProgress(StoryId)); }, 0.2f));
        }
    }

    void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClicked;
        // Button delegates are assigned only by SubscribeButtonsOnEvents inside Init, so after
        // this the view needs Init again, through Create, before its buttons respond.
        UnsubscribeButtonsFromEvents();
    }

    /// <summary>
    /// With isNextBattleClicked the battle map of the stored campaign opens directly, unless the
    /// stored battle was the campaign's last, in which case Update opens the campaign screen.
    /// </summary>
    public static StoryModeView Create(IMainMenuListener mainMenuListener, bool isNextBattleClicked = false)
    {
        StoryModeView storyModeView = UIHelper.Instance.GetScreen<StoryModeView>(PrefabName.StoryModeScreen);
        storyModeView.Init(mainMenuListener, isNextBattleClicked);
        return storyModeView;
    }

    void Init(IMainMenuListener mainMenuListener, bool isNextBattleClicked = false)
    {
        // This also sets _activeScreen, which is replaced with the story screen a few steps below.
        SetInitMenusVisiblity();
        _mainMenuListener = mainMenuListener;
        _storyCenterOnChild = _storiesGrid.GetComponent<UICenterOnChild>();
        _storyScrollView = _storiesGrid.transform.parent.GetComponent<UIScrollView>();
        _campaignCenterOnChild = _campaignsGrid.GetComponent<UICenterOnChild>();
        _campaignScrollView = _campaignsGrid.transform.parent.GetComponent<UIScrollView>();
		_mainController = mainMenuListener.GetMainController();
        _activeScreen = _storySelectionScreen.gameObject;
        // The coin count is read once here and not refreshed while the view stays open.
        _coinsCountLabel.text = MainController.GameData.Player.Gold.ToString();

        SetStoriesParameters();

        // If the stored battle is the campaign's last one (5 missions give index 4), the view
        // moves to the next campaign at battle 0; after the story's last campaign it stays on
        // that campaign.
        int campaignLastBattleIndex = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].MissionsList.Count - 1;
        bool isLastBattle = false;
        if (MainController.CurrentBattleNumber == campaignLastBattleIndex)
        {
            if (CampaignId < ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas.Count - 1)
                CampaignId++;
            MainController.CurrentBattleNumber = 0;
            isLastBattle = true;
        }
        _isLastBattle = isLastBattle;
        SetDeckButtonAccess();

        // Each story whose unlock cut scene list is not empty and whose unlock battle reports true
        // from GetBattleState gets an unlock cut scene created with its index, so several stories
        // can each create one in the same call.
        List<StoryData> storiesData = ConfigsReader.Instance.StoriesData.Stories;
        for (int storyIndex = 0; storyIndex < storiesData.Count; storyIndex++)
        {
            if (storiesData[storyIndex].UnlockCutScenesList.Count > 0 &&
                MainController.GameData.Player.GetBattleState(storiesData[storyIndex].StoryToUnlock,
                                                               storiesData[storyIndex].CampaignToUnlock,
                                                               storiesData[storyIndex].BattleToUnlock))
            {
                CutScenesManager.Create(CutScenePhase.UnlockStoryCutScene, storyIndex);
            }
        }
        SubscribeButtonsOnEvents();

        // With isNextBattleClicked and a last battle, the battle map is skipped here and Update
        // shows the campaign screen instead.
        if (isNextBattleClicked && !_isLastBattle)
        {
            OnNextBattleButtonClick();
        }

        // Story centering is queued only when the view is not opened straight onto a battle.
        if (!isNextBattleClicked)
        {
            _needCenterOnLastStory = true;
        }
    }

    /// <summary>
    /// Steps one level up. The story branch is a separate if, but it leaves _activeScreen
    /// unchanged, so the else-if chain below does not also match.
    /// </summary>
    void OnBackButtonClicked(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        if (_activeScreen == _storySelectionScreen.gameObject)
        {
            // From the story screen the whole view is hidden and the main menu with its buttons
            // comes back.
            Hide();
            _mainController.MainMenuController.Show();
            _mainController.MainMenuController.ShowButtons();
            ShowHiddenButtons();
        }

        if (_activeScreen == _campaignSelectionScreen.gameObject)
        {
            HideCurrentScreen();
            ShowScreen(_storySelectionScreen.gameObject);
            _activeScreen = _storySelectionScreen.gameObject;
            ShowHiddenButtons();
            SetStoriesNewIconVisiblity();
        }
        else if (_activeScreen == _battleSelectionScreen.gameObject)
        {
            HideCurrentScreen();
            ShowScreen(_campaignSelectionScreen.gameObject);
            _activeScreen = _campaignSelectionScreen.gameObject;
            ShowHiddenButtons();
            // Removes the battle buttons built by ShowBattleScreen so the next visit starts from
            // an empty container.
            ResetBattleScreenState();
            SetCampaignsNewIconVisibility();
        }
        else if (_activeScreen == _missionStartBattleScreen.gameObject)
        {
            // From the mission start screen, ShowBattleScreen hides it, rebuilds the battle map
            // and restarts the auto-scroll.
            ShowBattleScreen();
            ShowHiddenButtons();
        }
    }

    void OnDeckButtonClicked(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        _mainMenuListener.DeckDesigner(true);
        // Assignment drops any handlers left on OnDeckDesignerClosed by earlier clicks before
        // ShowHiddenButtons is added. Because HideCurrentScreen toggles, the call below hides the
        // active screen and the call on close shows it again.
        _mainController.OnDeckDesignerClosed = HideCurrentScreen;
        _mainController.OnDeckDesignerClosed += ShowHiddenButtons;
        HideCurrentScreen();
        // All three top elements stay hidden while the deck designer is open.
        SetButtonsVisibility(false, false, false);
    }

    void OnStoryButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        // The parameter is the child index stored by SubscribeButtonsOnEvents.
        StoryId = Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        if (StoryId >= 0 && ConfigsReader.Instance.StoriesData.Stories[StoryId].StoryCutScenesList.Count > 0)
        {
            // The campaign screen opens only after the cut scene image has loaded; the handler
            // removes itself so it fires once per click.
            CutScenesManager.OnCutSceneImageLoaded += OnStoryCutSceneImageLoaded;
            CutScenesManager.Create(CutScenePhase.StoryCutScene, StoryId);
        }
        else
        {
            ShowCampaignsScreen();
        }
    }

    void OnStoryCutSceneImageLoaded()
    {
        CutScenesManager.OnCutSceneImageLoaded -= OnStoryCutSceneImageLoaded;
        ShowCampaignsScreen();
    }

    void OnCampaignButtonClicked(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        CampaignId = Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        // A campaign cut scene plays only when the dictionary is not empty and its entry for
        // CampaignId has items; otherwise the battle map opens at once.
        if (CampaignId >= 0 && ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].CampaignDetailsCutSceneDic.Count > 0 && 
            ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].CampaignDetailsCutSceneDic[CampaignId].Count > 0)
        {
            CutScenesManager.OnCutSceneImageLoaded += OnCutSceneImageLoaded;
            CutScenesManager.Create(CutScenePhase.CampaignCutScene, StoryId, CampaignId);
        }
        else
        {
            ShowBattleScreen();
        }
    }

    void OnCutSceneImageLoaded()
    {
        // Removing itself first keeps a later image load from reopening the battle screen.
        CutScenesManager.OnCutSceneImageLoaded -= OnCutSceneImageLoaded;
        ShowBattleScreen();
    }

    void OnNextBattleButtonClick()
    {
        ShowBattleScreen();
    }

    /// <summary>
    /// Handed to each BattleButtonView. It switches to the mission start screen, shows only the
    /// back button, destroys the battle map buttons, and returns the mission start screen object.
    /// </summary>
    GameObject OnBattleButtonClick()
    {
        HideCurrentScreen();
        _activeScreen = _missionStartBattleScreen.gameObject;
        ShowScreen(_missionStartBattleScreen.gameObject);
        SetButtonsVisibility(true, false, false);
        ResetBattleScreenState();
        return _activeScreen;
    }

    /// <summary>
    /// Also handed to BattleButtonView. Unlike ShowBattleScreen, it neither rebuilds battle buttons
    /// nor starts the auto-scroll.
    /// </summary>
    void OnBackToBattleScreenClicked()
    {
        HideCurrentScreen();
        _activeScreen = _battleSelectionScreen.gameObject;
        ShowScreen(_battleSelectionScreen.gameObject);
        ShowHiddenButtons();
    }

    /// <summary>
    /// There is no bounds check here. The index stays in range because
    /// SetSwitchStoriesButtonsVisiblity hides this arrow at index 0 and the next arrow at the last
    /// index. The arrows stay hidden until the centering callbacks restore them.
    /// </summary>
    void OnPrevStoryButtonClicked(GameObject go)
    {
        StoryId -= 1;
        _storyCenterOnChild.CenterOn(_storiesGrid.GetChild(StoryId));
        ShowSwitchStoriesButtons(false);
    }

    void OnNextStoryButtonClicked(GameObject go)
    {
        StoryId += 1;
        _storyCenterOnChild.CenterOn(_storiesGrid.GetChild(StoryId));
        ShowSwitchStoriesButtons(false);
    }

    /// <summary>
    /// Relies on SetSwitchCampaignButtonsVisibility hiding this arrow on the last campaign, the
    /// same way the story arrows are limited.
    /// </summary>
    void OnNextCampaignButtonClicked(GameObject go)
    {
        CampaignId += 1;
        _campaignCenterOnChild.CenterOn(_campaignsGrid.GetChild(CampaignId));
        ShowSwitchCampaignButtons(false);
    }

    void OnPreviousCampaignButtonClicked(GameObject go)
    {
        CampaignId -= 1;
        _campaignCenterOnChild.CenterOn(_campaignsGrid.GetChild(CampaignId));
        ShowSwitchCampaignButtons(false);
    }

    /// <summary>
    /// Called by UICenterOnChild whenever a story is centered, by arrow or by drag. It adopts that
    /// child's index, shows both arrows, then hides any arrow pointing past an end; with three
    /// stories, centering index 2 leaves only the previous arrow.
    /// </summary>
    void CenterOnStoryHandler(GameObject go)
    {
        StoryId = Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        ShowSwitchStoriesButtons(true);
        SetSwitchStoriesButtonsVisiblity();
    }

    /// <summary>
    /// Campaign counterpart of CenterOnStoryHandler; the end checks use the current story's
    /// campaign count.
    /// </summary>
    void CenterOnCampaignHandler(GameObject go)
    {
        CampaignId = Convert.ToInt32(go.GetComponent<UIEventListener>().parameter);
        ShowSwitchCampaignButtons(true);
        SetSwitchCampaignButtonsVisibility();
    }

    /// <summary>
    /// Both arrows return when a drag ends, and the centering callbacks then hide one at either
    /// end.
    /// </summary>
    void OnStoryScrollViewDragFinished()
    {
        ShowSwitchStoriesButtons(true);
    }

    void OnStoryScrollViewDragStarted()
    {
        ShowSwitchStoriesButtons(false);
    }

    void OnCampaignScrollViewDragStarted()
    {
        ShowSwitchCampaignButtons(false);
    }

    void OnCampaignScrollViewDragFinished()
    {
        ShowSwitchCampaignButtons(true);
    }

    void SetInitMenusVisiblity()
    {
        // Only the story screen starts active.
        _storySelectionScreen.gameObject.SetActive(true);
        _campaignSelectionScreen.gameObject.SetActive(false);
        _battleSelectionScreen.gameObject.SetActive(false);
        _missionStartBattleScreen.gameObject.SetActive(false);

        _activeScreen = _campaignSelectionScreen.gameObject;
    }

    void SetBackgroundForBattleScreen()
    {
        // The background is replaced whenever the load completes; a null sprite leaves the
        // previous background in place.
        DownloadAssetsController.Instance.LoadStoryBackgroundAsync(StoryId, CampaignId, (sprite) =>
        {
            if (sprite != null)
            {
                _battleSelectionScreen.sprite2D = sprite;
            }
        });
    }

    void SetDeckButtonAccess()
    {
        // The deck designer button is enabled only when the tutorial is won and GetBattleState(0,
        // 0, 1) is true, meaning battle index 1 of story 0's first campaign.
        bool isLearnCompleted = MainController.GameData.Player.IsTutorialWon;
        bool isSecondBattleCompleted = MainController.GameData.Player.GetBattleState(0, 0, 1);
        bool isDeckDesignerUnlocked = isLearnCompleted && isSecondBattleCompleted;

        UIButton deckButton = _deckButton.GetComponent<UIButton>();
        deckButton.isEnabled = isDeckDesignerUnlocked;
    }

    /// <summary>
    /// Each listener's parameter is its child index, which the click and center handlers convert
    /// back into StoryId or CampaignId. The lists are cleared first so repeated Init calls do not
    /// pile up entries, and handlers are assigned rather than added, so each delegate holds a
    /// single handler.
    /// </summary>
    void SubscribeButtonsOnEvents()
    {
        _storyButtons.Clear();
        for (int i = 0; i < _storiesGrid.GetChildList().Count; i++)
        {
            UIEventListener storyListener = _storiesGrid.GetChild(i).GetComponent<UIEventListener>();
            storyListener.parameter = i;
            storyListener.onClick = OnStoryButtonClick;
            _storyButtons.Add(storyListener);
        }

        _campaignButtons.Clear();
        for (int i = 0; i < _campaignsGrid.GetChildList().Count; i++)
        {
            UIEventListener campaignListener = _campaignsGrid.GetChild(i).GetComponent<UIEventListener>();
            campaignListener.parameter = i;
            campaignListener.onClick = OnCampaignButtonClicked;
            _campaignButtons.Add(campaignListener);
        }

        _nextStoryButton.onClick = OnNextStoryButtonClicked;
        _prevStoryButton.onClick = OnPrevStoryButtonClicked;
        _nextCampaignButton.onClick = OnNextCampaignButtonClicked;
        _previousCampaignButton.onClick = OnPreviousCampaignButtonClicked;
        _storyCenterOnChild.onFinished = SetSwitchStoriesButtonsVisiblity;
        _storyCenterOnChild.onCenter = CenterOnStoryHandler;
        _campaignCenterOnChild.onFinished = SetSwitchCampaignButtonsVisibility;
        _campaignCenterOnChild.onCenter = CenterOnCampaignHandler;
        _storyScrollView.onDragStarted = OnStoryScrollViewDragStarted;
        _storyScrollView.onDragFinished = OnStoryScrollViewDragFinished;
        _campaignScrollView.onDragStarted = OnCampaignScrollViewDragStarted;
        _campaignScrollView.onDragFinished = OnCampaignScrollViewDragFinished;
        _backButton.onClick = OnBackButtonClicked;
        _deckButton.onClick = OnDeckButtonClicked;
    }

    void UnsubscribeButtonsFromEvents()
    {
        for (int i = 0; i < _storyButtons.Count; i++)
        {
            _storyButtons[i].onClick = null;
        }

        for (int i = 0; i < _campaignButtons.Count; i++)
        {
            _campaignButtons[i].onClick = null;
        }
        _storyButtons.Clear();
        _campaignButtons.Clear();

        _nextStoryButton.onClick = null;
        _prevStoryButton.onClick = null;

        _nextCampaignButton.onClick = null;
        _previousCampaignButton.onClick = null;

        _storyCenterOnChild.onFinished = null;
        _storyCenterOnChild.onCenter = null;

        _campaignCenterOnChild.onFinished = null;
        _campaignCenterOnChild.onCenter = null;

        _storyScrollView.onDragStarted = null;
        _storyScrollView.onDragFinished = null;

        _campaignScrollView.onDragStarted = null;
        _campaignScrollView.onDragFinished = null;

        _backButton.onClick = null;
        _deckButton.onClick = null;
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    void HideCurrentScreen()
    {
        // NGUITools.SetActive is given the inverse of activeSelf, so this toggles: an already
        // hidden screen would be shown. Callers rely on the active screen being visible at this
        // point.
        NGUITools.SetActive(_activeScreen, !_activeScreen.activeSelf);
    }

    void ShowHiddenButtons()
    {
        SetButtonsVisibility(true, true, true);
    }

    void ShowScreen(GameObject nextScreen)
    {
        // The same toggle: nextScreen is shown only if it is currently inactive.
        NGUITools.SetActive(nextScreen, !nextScreen.activeSelf);
    }

    void SetButtonsVisibility(bool backButtonState, bool coinsLabelState, bool deckButtonState)
    {
        _backButton.gameObject.SetActive(backButtonState);
        // The label's parent is toggled, so the widget around the coin count hides with it.
        _coinsCountLabel.transform.parent.gameObject.SetActive(coinsLabelState);
        _deckButton.gameObject.SetActive(deckButtonState);
    }

    void SetSwitchStoriesButtonsVisiblity()
    {
        _prevStoryButton.gameObject.SetActive(StoryId != 0);
        // With a single story both arrows are hidden, because index 0 is both the first and the
        // last.
        int storyLastIndex = ConfigsReader.Instance.StoriesData.Stories.Count - 1;
        _nextStoryButton.gameObject.SetActive(StoryId != storyLastIndex);
    }

    void SetSwitchCampaignButtonsVisibility()
    {
        _previousCampaignButton.gameObject.SetActive(CampaignId != 0);
        // Uses the current story's campaign count, so changing StoryId changes which campaign
        // counts as last.
        int campaignLastIndex = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas.Count - 1;
        _nextCampaignButton.gameObject.SetActive(CampaignId != campaignLastIndex);
    }

    void ShowSwitchStoriesButtons(bool visibleState)
    {
        _prevStoryButton.gameObject.SetActive(visibleState);
        _nextStoryButton.gameObject.SetActive(visibleState);
    }

    void ShowSwitchCampaignButtons(bool visibleState)
    {
        _previousCampaignButton.gameObject.SetActive(visibleState);
        _nextCampaignButton.gameObject.SetActive(visibleState);
    }

    void SetGridCellSize()
    {
        _storiesGrid.cellWidth = MainController.GameFieldSize.x * GridAspectToScreen;
        // Both carousels use the same cell width so their items are spaced alike.
        _campaignsGrid.cellWidth = _storiesGrid.cellWidth;
    }

    void SetStoryAndCampaignIconSize()
    {
        int iconSize = (int)(MainController.GameFieldSize.x * StoryIconAspectToScreen);
        for (int i = 0; i < _campaignsGrid.GetChildList().Count; i++)
        {
            _campaignsGrid.GetChild(i).GetComponent<UI2DSprite>().width = iconSize;
        }
        for (int i = 0; i < _storiesGrid.GetChildList().Count; i++)
        {
            _storiesGrid.GetChild(i).GetComponent<UI2DSprite>().width = iconSize;
        }
    }

    /// <summary>
    /// Titles read as the index plus 1, a colon, and the uppercase title, so story 0 shows "1:"
    /// before its title. The grid needs at least one child per story.
    /// </summary>
    void SetStoriesParameters()
    {
        List<StoryData> storiesData = ConfigsReader.Instance.StoriesData.Stories;
        for (int storyIndex = 0; storyIndex < storiesData.Count; storyIndex++)
        {
            Transform storyButton = _storiesGrid.GetChild(storyIndex);
            storyButton.GetComponent<SelectionButton>().Title.text = (storyIndex + 1) + ":" + storiesData[storyIndex].StoryTitle.ToUpper();
        }
        CheckStoriesStates();
    }

    /// <summary>
    /// The loop starts at 1, so story 0's icons keep their prefab state. Each later story is shown
    /// enabled when its unlock battle reports true, and otherwise shows its disabled icon, if any,
    /// and its swipe button.
    /// </summary>
    void CheckStoriesStates()
    {
        List<Transform> storyButtons = _storiesGrid.GetChildList();
        List<StoryData> storyData = ConfigsReader.Instance.StoriesData.Stories;

        SetStoriesNewIconVisiblity();
        for (int storyIndex = 1; storyIndex < storyData.Count; storyIndex++)
        { 
            SelectionButton curStoryButton = storyButtons[storyIndex].GetComponent<SelectionButton>();
            Transform swipeButton = storyButtons[storyIndex].FindChild("SwipeButton");
            bool isStoryButtonEnabled = MainController.GameData.Player.GetBattleState(storyData[storyIndex].StoryToUnlock, storyData[storyIndex].CampaignToUnlock, storyData[storyIndex].BattleToUnlock);
            if (curStoryButton.IconDisabled != null)
            {
                curStoryButton.IconDisabled.gameObject.SetActive(!isStoryButtonEnabled);
            }
            curStoryButton.IconEnabled.gameObject.SetActive(isStoryButtonEnabled);

            if (swipeButton != null)
            {
                swipeButton.gameObject.SetActive(!isStoryButtonEnabled);
            }
        }
    }

    void SetStoriesNewIconVisiblity()
    {
        // The counter follows grid children, not stories, so each child queries
        // GetBattleState(storyId, 0, 0) and shows its NEW icon while that is false.
        int storyId = 0;     
        foreach (Transform storyTransform in _storiesGrid.GetChildList())
        {
            SelectionButton currStory = storyTransform.GetComponent<SelectionButton>();
            bool isStoryCompleted = MainController.GameData.Player.GetBattleState(storyId, 0, 0);
            currStory.NewIcon.SetActive(!isStoryCompleted);
            storyId++;
        }
    }

    /// <summary>
    /// Hides every campaign button, then re-enables one per campaign of the current story; five
    /// children and three campaigns leave children 3 and 4 hidden.
    /// </summary>
    void SetCampaignParameters()
    {
        foreach (Transform campaign in _campaignsGrid.GetChildList())
        {
            campaign.gameObject.SetActive(false);
        }

        List<CampaignData> CampaignDatas = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas;
        for (int campaignIndex = 0; campaignIndex < CampaignDatas.Count; campaignIndex++)
        {
            Transform campaignButton = _campaignsGrid.GetChild(campaignIndex);

            campaignButton.GetComponent<SelectionButton>().Title.text = (campaignIndex + 1) + ":" + CampaignDatas[campaignIndex].CampaignTitle.ToUpper();
            campaignButton.gameObject.SetActive(true);
        }
        CheckCampaignsStates();
    }

    /// <summary>
    /// Campaign 0 is always open. Campaign i opens when the last mission of campaign i - 1 reports
    /// true; for a previous campaign of five missions, battle index 4 is checked.
    /// </summary>
    void CheckCampaignsStates()
    {
        List<Transform> campaignButtons = _campaignsGrid.GetChildList();
        List<CampaignData> campaignData = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas;
        SetCampaignsNewIconVisibility();
        for (int campaignIndex = 0; campaignIndex < campaignData.Count; campaignIndex++)
        {
            bool isCampaignBattlesOpened;
            if (campaignIndex == 0)
                isCampaignBattlesOpened = true;
            else
            {
                int prevCampaignBattleIndex = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[campaignIndex - 1].MissionsList.Count - 1;
                isCampaignBattlesOpened = MainController.GameData.Player.GetBattleState(StoryId, campaignIndex - 1, prevCampaignBattleIndex);
            }

            SelectionButton campaignButton = campaignButtons[campaignIndex].GetComponent<SelectionButton>();
            Transform swipeButton = campaignButtons[campaignIndex].FindChild("SwipeButton");
            
            // The disabled icon fades over 0.1 seconds to full alpha for open campaigns and 0.7
            // for locked ones.
            float btnTargetAlpha = (isCampaignBattlesOpened) ? 1 : 0.7f;
            float btnAlphaTweenTimeDelay = 0.1f;
            if (isCampaignBattlesOpened)
            {              
                // Open campaigns load the enabled image and locked ones the disabled image. The
                // sprite is set whenever the load completes, which may be after this method
                // returns, and a null result keeps the existing sprite.
                DownloadAssetsController.Instance.LoadCampaignImageAsync(StoryId, campaignIndex, true, (sprite) =>
                {
                    if (sprite != null)
                    {
                        campaignButton.IconEnabled.sprite2D = sprite;
                    }
                });
            }

            if (campaignButton.IconDisabled != null)
            {
                if (!isCampaignBattlesOpened)
                {
                    DownloadAssetsController.Instance.LoadCampaignImageAsync(StoryId, campaignIndex, false, (sprite) =>
                    {
                        if (sprite != null)
                        {
                            campaignButton.IconDisabled.sprite2D = sprite;
                        }
                    });
                }
                campaignButton.IconDisabled.gameObject.SetActive(!isCampaignBattlesOpened);
                TweenAlpha.Begin(campaignButton.IconDisabled.gameObject, btnAlphaTweenTimeDelay, btnTargetAlpha);
            }
            campaignButton.IconEnabled.gameObject.SetActive(isCampaignBattlesOpened);

            if (swipeButton != null)
            {
                swipeButton.gameObject.SetActive(!isCampaignBattlesOpened);
            }
            // Turning off the collider keeps locked campaigns from receiving clicks.
            campaignButton.GetComponent<BoxCollider>().enabled = isCampaignBattlesOpened;
        }
    }

    /// <summary>
    /// Each campaign of the current story shows its NEW icon while its battle 0 reports false from
    /// GetBattleState.
    /// </summary>
    void SetCampaignsNewIconVisibility()
    {
        List<CampaignData> campaignData = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas;
        List<Transform> campaignButtons = _campaignsGrid.GetChildList();

        for (int campaignIndex = 0; campaignIndex < campaignData.Count; campaignIndex++)
        {
            SelectionButton campaignButton = campaignButtons[campaignIndex].GetComponent<SelectionButton>();
            bool isFirstBattleCompleted = MainController.GameData.Player.GetBattleState(StoryId, campaignIndex, 0);
            campaignButton.NewIcon.SetActive(!isFirstBattleCompleted);
        }
    }

    /// <summary>
    /// The container's height is the game field height, and its aspect ratio is MapWidth divided by
    /// NodeMapHeight; a 2048-wide map gives a ratio of 2.
    /// </summary>
    void CreateBattlesContainer()
    {
        CampaignData currentCampaignData = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId];
        _nodeMapAspectRatio = currentCampaignData.MapWidth / NodeMapHeight;

        UIWidget battlesContainer = UIHelper.Instance.CreatePrefab<UIWidget>(PrefabName.BattlesContainer);
        battlesContainer.transform.SetParent(_battleSelectionScreen.transform.GetChild(0));
        battlesContainer.aspectRatio = _nodeMapAspectRatio;
        battlesContainer.height = (int)MainController.GameFieldSize.y;
        // The container's first child is moved to the top-left corner of a field-sized area, so
        // positions measured from the map's top-left land there with Y growing downward.
        battlesContainer.transform.GetChild(0).localPosition = new Vector3(-(MainController.GameFieldSize.x / 2f), MainController.GameFieldSize.y / 2f);
        CreateBattles(battlesContainer.transform);
    }

    /// <summary>
    /// Each mission position is divided by MapWidth or NodeMapHeight and scaled by the container
    /// size; x 512 on a 2048 map in a 1536-wide container gives 384. Y is negated so larger map Y
    /// sits lower on screen.
    /// </summary>
    void CreateBattles(Transform battlesParent)
    {
        List<Transform> battlesButton = new List<Transform>();
        CampaignData currentCampaignData = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId];
        for (int battleNumber = 0; battleNumber < ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].MissionPositionsList.Count; battleNumber++)
        {
            float xPos = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].MissionPositionsList[battleNumber].x;
            float yPos = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId].MissionPositionsList[battleNumber].y;

            float arBattlePosX = xPos / currentCampaignData.MapWidth;
            float arBattlePosY = yPos / NodeMapHeight;
            float realBattlePosX = battlesParent.GetComponent<UIWidget>().width * arBattlePosX;
            float realBattlePosY = battlesParent.GetComponent<UIWidget>().height * arBattlePosY;

            UIWidget battle = UIHelper.Instance.CreatePrefab<UIWidget>(PrefabName.BattlePrefab);
            battle.transform.SetParent(battlesParent.GetChild(0));
            battle.transform.localPosition = new Vector3(realBattlePosX, -realBattlePosY);
            // Each battle button is 22% of the field width wide.
            battle.GetComponent<UIWidget>().width = (int)(MainController.GameFieldSize.x * 0.22f);
            BattleButtonView button = battle.GetComponent<BattleButtonView>();
            button.Init(StoryId, CampaignId, battleNumber, ConfigsReader.Instance.StoriesData.Stories[StoryId], OnBattleButtonClick, OnBackToBattleScreenClicked, _mainMenuListener);

            battlesButton.Add(button.transform);

        }
        // n battles get n - 1 links. The link from battle i to battle i + 1 is a triple line when
        // battle i reports true from GetBattleState and a dotted line otherwise.
        for (int battleIndex = 0; battleIndex < battlesButton.Count - 1; battleIndex++)
        {
            if (MainController.GameData.Player.GetBattleState(StoryId, CampaignId, battleIndex))
            {
                CustomNguiLine.DrawThreeLines(battlesButton[battleIndex], battlesButton[battleIndex + 1], battlesParent.GetChild(0).gameObject);
            }
            else
            {
                CustomNguiLine.DrawDotLine(battlesButton[battleIndex], battlesButton[battleIndex + 1], battlesParent.GetChild(0).gameObject);
            }
        }
    }

    void ResetBattleScreenState()
    {
        // The battles container that CreateBattlesContainer parents under this transform is
        // destroyed; Unity's Destroy takes effect at the end of the frame, not at once.
        Transform battlesContainer = _battleSelectionScreen.transform.GetChild(0);
        if (battlesContainer.childCount != 0)
            Destroy(battlesContainer.GetChild(0).gameObject);
    }

    void ShowCampaignsScreen()
    {
        // HideCurrentScreen runs before _activeScreen is reassigned because it toggles whichever
        // screen is current.
        HideCurrentScreen();
        SetCampaignParameters();
        _activeScreen = _campaignSelectionScreen.gameObject;
        ShowScreen(_campaignSelectionScreen.gameObject);
        ShowHiddenButtons();
        
        // After a last battle, Update centers on the next campaign itself, so the last-in-progress
        // centering is not queued.
        if (!_isLastBattle)
        {
            _needCenterOnLastCampaign = true;
        }
    }

    /// <summary>
    /// The battle map is rebuilt on every call, so a previous container has to be removed through
    /// ResetBattleScreenState first or both stay under the battle screen.
    /// </summary>
    void ShowBattleScreen()
    {
        HideCurrentScreen();
        _activeScreen = _battleSelectionScreen.gameObject;
        ShowScreen(_battleSelectionScreen.gameObject);
        ShowHiddenButtons();
        
        SetBackgroundForBattleScreen();
        CreateBattlesContainer();

        UIScrollView battlesScrollView = _battleSelectionScreen.transform.FindChild("BattlesScrollView").GetComponent<UIScrollView>();
        // The first drag stops every coroutine on this view, including the auto-scroll and any
        // pending delayed centering, then removes itself.
        battlesScrollView.onDragStarted = delegate
        {
            StopAllCoroutines();
            battlesScrollView.onDragStarted = null;
        };

        _isCanMoveToCurrentBattle = true;
        GameLogger.Log("ShowBattleScreen - OK");
    }

    void CenterOnNextCampaign()
    {
        CenterOnCampaign(CampaignId);
    }

    void CenterOnStory(int storyId)
    {
        // Ids at or beyond the story count are ignored; StoryId changes only when centering is
        // requested.
        if (storyId < ConfigsReader.Instance.StoriesData.Stories.Count)
        {
            _storyCenterOnChild.CenterOn(_storiesGrid.GetChild(storyId));
            StoryId = storyId;
        }
    }

    void CenterOnCampaign(int campaignId)
    {
        // Ids at or beyond the current story's campaign count are ignored.
        if (campaignId < ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas.Count)
        {
            CampaignId = campaignId;
            _campaignCenterOnChild.CenterOn(_campaignsGrid.GetChild(campaignId));
        }
    }

    IEnumerator ResizeBackground(UI2DSprite background)
    {
        // After the end of the frame the background is anchored to the first UIRoot, relative 0 on
        // the left and 1 on the right with no offsets, stretching it across the root horizontally.
        yield return new WaitForEndOfFrame();

        background.leftAnchor.target = UIRoot.list[0].transform;
        background.rightAnchor.target = UIRoot.list[0].transform;
        background.leftAnchor.relative = 0;
        background.rightAnchor.relative = 1f;
        background.leftAnchor.absolute = 0;
        background.rightAnchor.absolute = 0;
        background.ResetAnchors();
    }

    IEnumerator SetScrollBarOnCurrentBattle(int storyId, int campaignId)
    {
        // The target is the first uncompleted battle's x divided by MapWidth plus 0.1, capped at
        // 1; x 1024 on a 2048 map gives 0.6.
        int currentBattleNUmber = MainController.GameData.Player.GetIndexOfFirstUncompletedBattle(storyId, campaignId);
        CampaignData currentCampaignConfig = ConfigsReader.Instance.StoriesData.Stories[StoryId].CampaignsDatas[CampaignId];
        float posOfBattleInPercents = ConfigsReader.Instance.StoriesData.Stories[storyId].CampaignsDatas[campaignId].MissionPositionsList[currentBattleNUmber].x / (currentCampaignConfig.MapWidth) + 0.1f;
        UIScrollBar scrollBar = _battleSelectionScreen.transform.FindChild("ScrollBar").GetComponent<UIScrollBar>();
        if (posOfBattleInPercents > 1)
        {
            posOfBattleInPercents = 1;
        }
        // Each frame moves the bar by 10% of the remaining gap, and the loop runs only while the
        // bar is below the target, so a bar already past it is left alone.
        while (scrollBar.value < posOfBattleInPercents)
        {
            scrollBar.value = Mathf.Lerp(scrollBar.value, posOfBattleInPercents, 0.1f);
            yield return null;
        }
    }

    /// <summary>
    /// Waits the given seconds, then invokes the action unless it is null; StopAllCoroutines
    /// cancels it before it fires.
    /// </summary>
    IEnumerator ExecuteAfter(Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (action != null)
        {
            action();
        }
    }
}
