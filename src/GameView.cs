/*
 * Drives the in-match screen: it binds two PlayerView halves to the player and opponent models,
 * creates and sizes card views, and routes drag, drop, discard, activation and target-selection
 * events from each player card's drag handler to the IGameListener. It also lights the board slots
 * that the listener's check functions accept. Init must run first, because it stores the listener
 * and the turn button's glow sprite that later calls use, and it starts two delayed coroutines
 * that measure the board slot widget; the opponent card size is derived from the player size
 * measured 0.1 s earlier. Card views made here are kept in two lists that drive collider toggling,
 * hand blocking and Dispose. Finishing a game goes through an optional loss screen and an optional
 * cut scene before the win or end screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class GameView : MonoBehaviour
{
    /// <summary>
    /// Seconds the turn button waits, counted in 0.5 s steps by PlayBlinkAnimation, before its glow
    /// starts blinking.
    /// </summary>
    private const float StartBlinkTimer = 30f;
    /// <summary>
    /// Ratio of the measured slot widget size to CardView.BaseCardSize. It is static, so it is
    /// shared by every instance, and it stays (0,0) until CalcPlayerCardsSize runs.
    /// </summary>
    public static Vector2 CardScaleFactor; //set after cards calc

    [HideInInspector]
    public Vector2 PlayerCardSize = new Vector2(120,170);
    private Vector2 _opponentCardSize = new Vector2(64, 90);

    /// <summary>
    /// Guard flags so each measuring coroutine applies its result at most once per component
    /// instance.
    /// </summary>
    private bool isPlayerSizeCalculated = false;
    private bool isOpponentSizeCalculated = false;

    /// <summary>
    /// Glow animation size at a scale factor of 1; CalcPlayerCardSize multiplies it per axis by
    /// CardScaleFactor.
    /// </summary>
    static public readonly Vector2 BaseDeckGlowAnimSize = new Vector2(262, 290);

    private Coroutine _blinkTurnButtonCoroutine;
    /// <summary>
    /// Seconds already waited before blinking. It is only reset when an existing blink coroutine is
    /// restarted.
    /// </summary>
    private float _blinkStartTimer;

    private UI2DSprite _turnButtonSprite;
    private UILabel _turnButtonText;

    /// <summary>
    /// Every card view created through this class, split by owner; used for blocking, collider
    /// toggling, removal and Dispose.
    /// </summary>
    private readonly List<CardView> _playerDeck = new List<CardView>();
    private readonly List<CardView> _opponentDeck = new List<CardView>();

    public PlayerView PlayerUI { get { return _playerView; } }

    public PlayerView OpponentUI { get { return _opponentView; } }

    [SerializeField]
    private PlayerView _playerView;
    [SerializeField]
    private PlayerView _opponentView;

    [SerializeField]
    private UIEventListener _turnButton;
    [SerializeField]
    private UIEventListener _backButton;
    [SerializeField]
    private GameObject _blockCollider;

    private IGameListener _listener;
    private Action _turnButtonAction;

    /// <summary>
    /// Set on drag start and cleared on a normal release; an elusive release leaves it set.
    /// </summary>
    private GameCard _currentDraggedCard;

    /// <summary>
    /// When set, each UpdateTimer call also fires the pulse trigger on the visible timer.
    /// </summary>
    private bool _pulseTimer;

    void Start()
    {
        // Assigning onClick replaces any earlier handler rather than adding one.
        _turnButton.onClick = OnTurnButtonClick;
        _backButton.onClick = OnBackButtonClick;
        _playerView.FullDeckButton.onClick = OnFullDeckClick;
        // Static event subscription; OnDisable removes it, so a disabled view stops reacting to
        // drags.
        UIDragDropCard.OnDragging += BlockAllActions;
    }

    void OnDisable()
    {
        // Stops the blink and any size-measuring coroutines still waiting, then drops cached card
        // sprites.
        StopAllCoroutines();
        DownloadAssetsController.Instance.ClearAllCache();
        UIDragDropCard.OnDragging -= BlockAllActions;
    }

    static public GameView Create()
    {
        // The screen instance comes from UIHelper by prefab name; Init must still be called on it.
        return UIHelper.Instance.GetScreen<GameView>(PrefabName.GameView);
    }

    public void Init(IGameListener listener, GamePlayer player, GamePlayer opponent)
    {
        // The drag-blocking overlay starts off for every new game.
        NGUITools.SetActive(_blockCollider, false);
        // Must be looked up before SetTurnButtonAction runs, since the blink coroutine writes this
        // sprite's color.
        _turnButtonSprite = _turnButton.transform.FindChild("Glow").GetComponent<UI2DSprite>();

        _listener = listener;

        _playerView.Init(player);
        _opponentView.Init(opponent);


        _turnButtonText = _turnButton.transform.FindChild("TextImage").FindChild("Label").GetComponent<UILabel>();

        UI2DSprite backgroundSprite = transform.FindChild("Background").GetComponent<UI2DSprite>();
        UI2DSprite opponentMatSprite = OpponentUI.FullDeckButton.GetComponent<UI2DSprite>();

        // Offline games pick a backdrop by story id and use the villain card back for the opponent
        // deck; network games use fixed images.
        if (false == MainController.IsNetworkGame)
        {
            string backgroundImagePath = string.Empty;

            if (MainController.CurrentStoryId == 0)
            {
                backgroundImagePath = "Images/backdrop";

            }
            else if (MainController.CurrentStoryId == 1)
            {
                backgroundImagePath = "Images/backdrop_dino";
            }

            opponentMatSprite.sprite2D = Resources.Load<Sprite>("Images/card_back_villain~ipad");

            // Resolution suffix order: HD wins over WXGA, and anything else uses the default
            // suffix.
            backgroundSprite.sprite2D = Resources.Load<Sprite>(
                UIHelper.Instance.UseHD ? backgroundImagePath + "_1080x1920" :
                    ( UIHelper.Instance.UseWXGA ? backgroundImagePath + "_800x1280" : backgroundImagePath + "@2x~ipad" ) );
        }
        else
        {
            opponentMatSprite.sprite2D = Resources.Load<Sprite>("Images/card_back~ipad");

            backgroundSprite.sprite2D = Resources.Load<Sprite>(
                UIHelper.Instance.UseHD ? "Images/backdrop_two_1080x1920" : 
                (UIHelper.Instance.UseWXGA ? "Images/backdrop_two_800x1280" : "Images/backdrop_two@2x~ipad"));
        }

        DownloadAssetsController.Instance.CacheAllCardsSprite(AssetType.GameCard);

        // Both measurements are delayed; the opponent one depends on the player one finishing
        // first.
        StartCoroutine(CalcPlayerCardSize());
        StartCoroutine(CalcOpponentCardSize());

        // The tutorial overlay appears only offline, in story 0, campaign 0, battle 0.
        if (!MainController.IsNetworkGame && MainController.CurrentStoryId == 0 && MainController.CurrentCampaignId == 0 && MainController.CurrentBattleNumber == 0)
        {
            TutorialScreenView.Create(transform.gameObject, this);
        }
    }

    public void UpdateTimer(int timerValue)
    {
        // "{0:00}" pads to at least two digits: 7 shows as "07", 123 stays "123". Both timers get
        // the same text, and ShowTimer decides which one is visible.
        _playerView.TurnTimer.text = String.Format("{0:00}", timerValue);
        _opponentView.TurnTimer.text = String.Format("{0:00}", timerValue);

        if (_pulseTimer)
        {
            PulseTimer();
        }
    }

    public void EnableTimerPulsation(bool enable)
    {
        _pulseTimer = enable;
    }

    private void PulseTimer()
    {
        // The player's timer is pulsed if it is active; otherwise the opponent's timer is, even if
        // that one is hidden too.
        PlayerView playerView = (true == PlayerUI.TurnTimer.gameObject.activeSelf) ? PlayerUI : OpponentUI;

        Animator anim = playerView.TurnTimer.GetComponent<Animator>();
        anim.SetTrigger("Pulse");
    }

    public void ShowTimer(bool show, bool self = true)
    {
        // Hiding turns off both timers; showing turns on exactly one of them, chosen by self.
        if (false == show)
        {
            NGUITools.SetActive(PlayerUI.TurnTimer.gameObject, false);
            NGUITools.SetActive(OpponentUI.TurnTimer.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(PlayerUI.TurnTimer.gameObject, self);
            NGUITools.SetActive(OpponentUI.TurnTimer.gameObject, !self);
        }
    }

    /// <summary>
    /// Per-card blocking for the player's own card views only; null entries are skipped.
    /// BlockAllActions is the screen-wide overlay instead.
    /// </summary>
    public void BlockActions(bool block)
    {
        GameLogger.Log("Actions bloked = " + block);

        foreach (CardView cardView in _playerDeck)
        {
            if (cardView != null)
            {
                cardView.BlockCardActions(block);
            }
        }
    }

    public void BlockAllActions(bool block)
    {
        NGUITools.SetActive(_blockCollider, block);
    }

    public void EnableTurnButton(bool enable)
    {
        // Toggles the UIButton's enabled state only; the click handler stays attached.
        _turnButton.GetComponent<UIButton>().isEnabled = enable;
    }

    public void SetTurnButtonAction(string buttonText, Action action = null)
    {
        _turnButtonText.text = buttonText;
        // A null action is allowed; OnTurnButtonClick then only plays the sound and stops
        // coroutines.
        _turnButtonAction = action;

        // The first call just starts blinking with the current wait count. A later call restores
        // full alpha and zeroes the wait, so each new action waits the full 30 s again. The
        // coroutine field is not cleared when StopAllCoroutines runs elsewhere, so after a click
        // the else branch is taken.
        if (null == _blinkTurnButtonCoroutine)
        {
            _blinkTurnButtonCoroutine = StartCoroutine(PlayBlinkAnimation(_turnButtonSprite));
        }
        else
        {
            StopCoroutine(_blinkTurnButtonCoroutine);

            _turnButtonSprite.color = new Color(1, 1, 1, 1);
            _blinkStartTimer = 0;

            _blinkTurnButtonCoroutine = StartCoroutine(PlayBlinkAnimation(_turnButtonSprite));
        }
    }

    public void ShowFinishGameScreen(Dictionary<string, object> finishGameResult)
    {
        // Stops the turn-button blink and any pending measuring before the result screens appear.
        StopAllCoroutines();

        // The result dictionary must hold a bool under "WinResult"; the rest is passed on
        // unchanged.
        bool isWon = (bool)finishGameResult["WinResult"];

        if (false == isWon)
        {
            // On a loss the lost screen shows first and continues to the same flow through its
            // callback.
            LostScreen.Create(() => { ShowAdsOrFinishScreen(finishGameResult, isWon); });
        }
        else
        {
            ShowAdsOrFinishScreen(finishGameResult, isWon);
        }
    }

    private void ShowAdsOrFinishScreen(Dictionary<string, object> finishGameResult, bool isWon)
    {
        // The win screen is shown when no ad is available, and the end screen otherwise, for wins
        // and losses alike.
        Action showScreen = () =>
        {
            if (false == AdsManager.Instance.IsAdAvailable)
            {
                GameLogger.Log("Ads is not available");
                WinScreenView.Create(_listener, finishGameResult);
            }
            else
            {
                EndScreenView.Create(_listener, finishGameResult);
            }
        };

        // A cut scene plays only offline, after a win, when the current campaign has end scenes
        // keyed by the next battle number (current + 1); it then runs showScreen when done.
        if (false == MainController.IsNetworkGame &&
            ConfigsReader.Instance.StoriesData.Stories[MainController.CurrentStoryId].CampaignsDatas[MainController.CurrentCampaignId].BattleEndScenesDic[MainController.CurrentBattleNumber +1].Count > 0 &&
            false != isWon)
        {
            CutScenesManager.Create(CutScenePhase.BattleEndCutScene,
                                    MainController.CurrentStoryId,
                                    MainController.CurrentCampaignId,
                                    MainController.CurrentBattleNumber + 1,
                                    showScreen);
        }
        else
        {
            showScreen();
        }
    }

    /// <summary>
    /// Enters targeting mode. Hand cards are blocked, the card's drag handler is flagged for target
    /// movement, and the slots accepted by CheckSlotForTarget light up. OnSelectTarget ends the
    /// mode.
    /// </summary>
    public void SelectTargetForCard(GameCard card)
    {
        if (null == card.CardView)
        {
            GameLogger.Log("CardView not found for card: " + card);
            return;
        }

        BlockActions(true);

        UIDragDropCard cardDragDrop = card.CardView.GetComponent<UIDragDropCard>();
        cardDragDrop.SetMovableForTarget(true);
        ShowGlyphsForCard(card, true, true);
    }

    public GameObject GetGameViewObjByName(TutorialGameViewObjects gameViewObjects)
    {
        // Maps a tutorial step to the object it points at. Card entries search the player's hand
        // by card name, so they return null when that card is not in hand, as do unlisted values.
        switch (gameViewObjects)
        {
            case TutorialGameViewObjects.OpponentHealth:
                return  OpponentUI.PlayerHealth.transform.parent.gameObject;
            case TutorialGameViewObjects.OpponentFullDeck:
                return OpponentUI.FullDeckButton.gameObject;
            case TutorialGameViewObjects.SuperMegaforceRedCard:
                return GetPlayerCardGameObject("Super Megaforce Red");
            case TutorialGameViewObjects.PlayerHand:
                return PlayerUI.PlayerDeckGrid.gameObject;
            case TutorialGameViewObjects.TurnButton:
                return _turnButton.gameObject;
            case TutorialGameViewObjects.PowerStrikeCard:
                return GetPlayerCardGameObject("Power Strike");
            case TutorialGameViewObjects.PlayerFullDeck:
                return PlayerUI.FullDeckButton.gameObject;
            case TutorialGameViewObjects.PlayerDiscardPile:
                return PlayerUI.DiscardedDeck;
            case TutorialGameViewObjects.JakeCard:
                return GetPlayerCardGameObject("Jake SMF");
            case TutorialGameViewObjects.MentorJiCard:
                return GetPlayerCardGameObject("Mentor Ji");
            case TutorialGameViewObjects.SamuraiBlueRanger:
                return GetPlayerCardGameObject("Samurai Blue");
            case TutorialGameViewObjects.PowerDisc:
                return GetPlayerCardGameObject("Power Disc");
            case TutorialGameViewObjects.CriticalHit:
                return GetPlayerCardGameObject("Critical Hit");
            default:
                return null;
        }
    }

    public void SetSettingsButtonOverAll(int depth)
    {
        // Raises the back button's depth by the given amount via GameTools.
        GameTools.AdjustDepth(_backButton.gameObject, depth);
    }

    private GameObject GetPlayerCardGameObject(string cardName)
    {
        GameObject playerCard = null;

        // Scans every child of the hand grid and keeps the last match, so with duplicate names the
        // later card wins. Each child is expected to carry a CardView.
        foreach (Transform child in PlayerUI.PlayerDeckGrid.GetChildList())
        {
            CardView cardView = child.GetComponent<CardView>();

            if (cardView.Card.Name == cardName)
            {
                playerCard = child.gameObject;
            }
        }
        return playerCard;
    }

    public GameObject[] GetOpponentContainersByLineId(int lineId)
    {
        var containers = new GameObject[5];
        switch (lineId)
        {
            case 1:
                for (int i = 0; i < OpponentUI.FirstLine.Length; i++)
                {
                    containers[i] = OpponentUI.FirstLine[i].gameObject;
                }
                return containers;
            case 2:
                for (int i = 0; i < OpponentUI.SecondLine.Length; i++)
                {
                    containers[i] = OpponentUI.SecondLine[i].gameObject;
                }
                return containers;
        }
        return null;
    }

    public GameObject[] GetOwnContainersByLineId(int lineId)
    {
        // Same mapping as the opponent version, but over the player's own lines.
        var containers = new GameObject[5];
        switch (lineId)
        {
            case 1:
                for (int i = 0; i < PlayerUI.FirstLine.Length; i++)
                {
                    containers[i] = PlayerUI.FirstLine[i].gameObject;
                }
                return containers;
            case 2:
                for (int i = 0; i < PlayerUI.SecondLine.Length; i++)
                {
                    containers[i] = PlayerUI.SecondLine[i].gameObject;
                }
                return containers;
        }
        return null;
    }

    #region UIHandlers

    public void UpdateTurnButton()
    {
        // Forwards to the listener, which decides the button's text and action.
        _listener.UpdateTurnButton();
    }

    private void OnFullDeckClick(GameObject go)
    {
        // The listener handles the deck click; the tutorial only records that it happened.
        _listener.OnDeckClicked();

        if (null != TutorialScreenView.Instance)
        {
            TutorialScreenView.Instance.IsPlayerDeckClicked = true;
        }
    }

    private void OnTurnButtonClick(GameObject go)
    {
        AudioController.Instance.PlaySound("AttackButton");

        // Stops every coroutine on this component, including the blink. The glow keeps whatever
        // alpha it had until SetTurnButtonAction resets it.
        StopAllCoroutines();

        if (null != _turnButtonAction)
        {
            _turnButtonAction();
        }

        if (null != TutorialScreenView.Instance)
        {
            TutorialScreenView.Instance.IsTurnButtonClicked = true;
        }
    }

    private void OnBackButtonClick(GameObject go )
    {
        AudioController.Instance.PlayButtonSound();

        _listener.Settings();

    }

    private void OnCardDragStart(GameCard gameCard)
    {
        _currentDraggedCard = gameCard;
        // While a card is dragged, colliders on all card views are switched off; every release
        // path below turns them back on.
        EnableCardsColliders(false);

        UIDragDropCard dragDropHandler = _currentDraggedCard.CardView.GetComponent<UIDragDropCard>();

        // In targeting mode the target glyphs are already showing from SelectTargetForCard, so
        // place glyphs are shown only for a normal drag.
        if (false == dragDropHandler.IsMovableForTarget)
        {
            ShowGlyphsForCard(gameCard, false, true);
        }
    }

    private bool OnCardRelease(GameCard card, int rowIndex, SlotType slotType, bool success)
    {
        _currentDraggedCard = null;
        // Glyphs and glow are cleared before the outcome is known, so both the failed and
        // successful drops leave the board unlit.
        ShowGlyphsForCard(card, false, false);

        if (!success)
        {
            EnableCardsColliders(true);
            return false;
        }

        // The listener's answer becomes the return value; colliders come back on regardless.
        bool isSuccess = _listener.CardPlaced(card, rowIndex, slotType);

        EnableCardsColliders(true);

        return isSuccess;
    }

    private bool OnElusiveCardRelease(GameCard card, int rowIndex, SlotType slotType, bool success)
    {
        GameLogger.Log("OnElusiveCardRelease - OK");

        // Like OnCardRelease, but the move goes to MoveElusiveCard, and _currentDraggedCard is not
        // cleared here.
        ShowGlyphsForCard(card, false, false);

        if (!success)
        {
            EnableCardsColliders(true);
            return false;
        }

        bool isSuccess = _listener.MoveElusiveCard(card, rowIndex, slotType);

        EnableCardsColliders(true);

        return isSuccess;
    }

    private bool OnCardDiscarded(GameCard gameCard)
    {
        GameLogger.Log("OnCardDiscarded - OK");

        // The listener runs first; colliders and glyphs are restored whatever it returns.
        bool success = _listener.MoveCardToDiscardPile(gameCard);
        EnableCardsColliders(true);

        ShowGlyphsForCard(gameCard, false, false);
        return success;
    }

    private void OnCardActivated(CardView cardView)
    {
        _listener.CardActivated(cardView.Card);

        // Tapping a card that is in targeting mode lights the target slots again after the
        // listener has handled the activation.
        UIDragDropCard dragDropHandler = cardView.GetComponent<UIDragDropCard>();

        if (dragDropHandler.IsMovableForTarget)
        {
            ShowGlyphsForCard(cardView.Card, true, true);
        }
    }

    private bool OnSelectTarget(GameCard gameCard, int index, SlotType slotType)
    {
        GameLogger.Log("OnSelectTarget - OK");

        // Targeting mode is cleared and actions are unblocked before the listener runs; a failed
        // selection sets them back below.
        gameCard.CardView.GetComponent<UIDragDropCard>().SetMovableForTarget(false);
        BlockActions(false);

        bool success = _listener.SelectTarget(gameCard, index, slotType);

        // On failure the glyphs are left as they are and targeting mode comes back, so the player
        // can pick again.
        if (success)
        {
            // With show false this turns off the card glow and every slot glyph.
            ShowGlyphsForCard(gameCard, true, false);
        }
        else
        {
            gameCard.CardView.GetComponent<UIDragDropCard>().SetMovableForTarget(true);
            BlockActions(true);
        }
        EnableCardsColliders(true);

        return success;
    }

    #endregion

    #region Coroutines

    private IEnumerator CalcPlayerCardSize()
    {
        // Waits 0.2 s and then to the end of a frame before reading widget sizes.
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForEndOfFrame();

        if (!isPlayerSizeCalculated)
        {
            PlayerCardSize = CalcPlayerCardsSize();
            // Example: a 0.5 scale on both axes gives a glow of 131 x 145 for every slot on both
            // sides.
            Vector2 slotGlowSpriteSize = new Vector2(CardScaleFactor.x * BaseDeckGlowAnimSize.x, CardScaleFactor.y * BaseDeckGlowAnimSize.y);
            _playerView.SetSlotsGlowSpritesSize(slotGlowSpriteSize);
            _opponentView.SetSlotsGlowSpritesSize(slotGlowSpriteSize);

            isPlayerSizeCalculated = true;
        }
    }

    private IEnumerator CalcOpponentCardSize()
    {
        // Runs 0.1 s after the player measurement so that PlayerCardSize already holds the
        // measured value.
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForEndOfFrame();

        if (!isOpponentSizeCalculated)
        {
            _opponentCardSize = CalcOpponentCardsSize();
            isOpponentSizeCalculated = true;
        }
    }

    private IEnumerator PlayBlinkAnimation(UIWidget widget)
    {

        // Waits in 0.5 s steps: from 0 it takes 60 steps, about 30 s, before blinking.
        while (_blinkStartTimer < StartBlinkTimer)
        {
            yield return new WaitForSeconds(0.5f);
            _blinkStartTimer += 0.5f;
        }

        float blinkPeriod = 1.0f;

        float time = 0.0f;

        while (true)
        {
            time += Time.deltaTime;

            // Triangle wave over one second: time 0 gives alpha 1, 0.25 gives 0.5, 0.5 gives 0,
            // 0.75 gives 0.5, and 1 gives 1 again before time wraps to 0. It loops until stopped.
            float colorVal = (time <= 0.5f) ? 1.0f - 2.0f * time : 2.0f * time - 1.0f;

            widget.color = new Color(1, 1, 1, colorVal);

            if (time >= blinkPeriod)
            {
                time = 0.0f;
            }
            yield return null;
        }
    }
    #endregion

    private void ShowGlyphsForCard(GameCard card, bool forTarget, bool show)
    {
        if(false == show)
        {
            // The card's own glow follows show; when shown, its depth is set to the card content's
            // depth.
            NGUITools.SetActive(card.CardView.GlowAnimation.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(card.CardView.GlowAnimation.gameObject, true);
            card.CardView.GlowAnimation.GetComponent<UI2DSprite>().depth = card.CardView.CardContent.depth;
        }

        // Target mode asks CheckSlotForTarget, otherwise CheckSlotForPlace. When show is false,
        // the && short-circuits and no check is called.
        Func<GameCard, int, SlotType, bool> checkSlotFucntion;

        if (forTarget)
        {
            checkSlotFucntion = _listener.CheckSlotForTarget;
        }
        else
        {
            checkSlotFucntion = _listener.CheckSlotForPlace;
        }
        // All four glyph arrays are indexed by the player's front-line length, so each array must
        // be at least that long.
        for (int i = 0; i < _playerView.FirstLine.Length; i++)
        {
            NGUITools.SetActive(_playerView.FirstLineGlyphs[i].gameObject, (show && checkSlotFucntion(card, i, SlotType.OurFront)));
            NGUITools.SetActive(_playerView.SecondLineGlyphs[i].gameObject, (show && checkSlotFucntion(card, i, SlotType.OurBack)));
            NGUITools.SetActive(_opponentView.FirstLineGlyphs[i].gameObject, (show && checkSlotFucntion(card, i, SlotType.OpponentFront)));
            NGUITools.SetActive(_opponentView.SecondLineGlyphs[i].gameObject, (show && checkSlotFucntion(card, i, SlotType.OpponentBack)));
        }
    }

    public void SetUpOpponentPlacingCard( CardView cardView)
    {
        // A card the opponent is placing gets the player card size; its back is shown only if the
        // card is flagged IsEdge.
        cardView.SetSize(PlayerCardSize);
        NGUITools.SetActive(cardView.CardContent.transform.FindChild("Back").gameObject, cardView.Card.IsEdge);
    }

    public void RemoveFromCardViewList(CardView cardView)
    {
        // The card's link to its view is cleared first, even if the view is then found in neither
        // list.
        cardView.Card.CardView = null;

        bool success = _playerDeck.Remove(cardView);

        // The player list is tried first and the opponent list only if the view was not there.
        if (!success)
        {
            success = _opponentDeck.Remove(cardView);
        }

        if (!success)
        {
            GameLogger.LogWarning(string.Format("CardView ({0}) not found in GameView.", cardView.Card.Name));
        }
    }

    public bool IsPlayerCardView(CardView cardView)
    {
        // Ownership is decided by the card's player, not by which list holds the view.
        return (_playerView.Player == cardView.Card.Player);
    }

    private void EnableCardsColliders(bool enable)
    {
        // Every registered view must still have a Collider; a destroyed view in either list would
        // fail here.
        foreach (CardView cardView in _playerDeck)
        {
            cardView.GetComponent<Collider>().enabled = enable;
        }

        foreach (CardView cardView in _opponentDeck)
        {
            cardView.GetComponent<Collider>().enabled = enable;
        }
    }

    private Vector2 CalcPlayerCardsSize()
    {
        // The first front-line slot of the player's board is the reference widget for all card
        // sizes.
        UIWidget cardWidget = _playerView.FirstLine[0].GetComponent<UIWidget>();
        UIWidget bgWidget = transform.FindChild("Background").GetComponent<UIWidget>();

        // Example: a 1080-wide background gives a player hand width of 540 and an opponent hand
        // width of 432, with opponent card widths at 55% of the slot width.
        float playerWidth = bgWidget.width * 0.5f;
        UICustomGrid playerHand = _playerView.PlayerDeckGrid as UICustomGrid;
        playerHand.MaxGridWidth = playerWidth;
        playerHand.MaxCellWidth = 50;
        playerHand.CardWidth = cardWidget.width;

        UICustomGrid opponentHand = _opponentView.PlayerDeckGrid as UICustomGrid;
        opponentHand.MaxGridWidth = playerWidth*0.8f;
        opponentHand.MaxCellWidth = 20;
        opponentHand.CardWidth = cardWidget.width*0.55f;

        CardScaleFactor = new Vector2(cardWidget.width/CardView.BaseCardSize.x, cardWidget.height/CardView.BaseCardSize.y);

        return new Vector2(cardWidget.width, cardWidget.height);
    }

    private Vector2 CalcOpponentCardsSize()
    {
        // Example: a measured 200 x 280 player card gives 90 x 126 for the opponent.
        return PlayerCardSize * 0.45f;
    }

    private Transform GetSlotTransform(int rowIndex, SlotType slotType)
    {
        Transform slotTransform;

        // Opponent types map to the opponent's lines and all other types to the player's; Front
        // uses the first line and anything else the second.
        if ((slotType == SlotType.OpponentBack) || (slotType == SlotType.OpponentFront))
        {
            slotTransform = (slotType == SlotType.OpponentFront)
                ? _opponentView.FirstLine[rowIndex].transform
                : _opponentView.SecondLine[rowIndex].transform;
        }
        else
        {
            slotTransform = (slotType == SlotType.OurFront)
                ? _playerView.FirstLine[rowIndex].transform
                : _playerView.SecondLine[rowIndex].transform;
        }

        return slotTransform;
    }

    public void RearrangeHand(UICustomGrid playerHandGrid)
    {
        List<Transform> childsList = playerHandGrid.GetChildList();

        // Sibling order follows the grid's list order, and depth drops 5 per position: 0, -5, -10,
        // and so on, after a reset.
        for (int i = 0; i < childsList.Count; i++)
        {
            childsList[i].SetSiblingIndex(i);

            GameTools.ResetDepth(childsList[i].gameObject);
            GameTools.AdjustDepth(childsList[i].gameObject, -5 * i);

        }

        playerHandGrid.Reposition();
    }

    public Transform GetContainerTransform(GameCardContainer container)
    {
        // For each container type, anything that is not the player's own container maps to the
        // opponent's widget. Unknown container types give null.
        if (container is GameDeck)
        {
            var deck = container as GameDeck;
            return (_playerView.Player.Deck != deck) ? _opponentView.FullDeckButton.transform : _playerView.FullDeckButton.transform;
        }
        if (container is GameHand)
        {
            var hand = container as GameHand;
            return (_playerView.Player.Hand != hand) ? _opponentView.PlayerDeckGrid.transform : _playerView.PlayerDeckGrid.transform;
        }
        if (container is GameDiscardPile)
        {
            var discardPile = container as GameDiscardPile;
            return (_playerView.Player.DiscardPile != discardPile) ? _opponentView.DiscardedDeck.transform : _playerView.DiscardedDeck.transform;
        }
        if (container is GameSlot)
        {
            var slot = container as GameSlot;
            return GetSlotTransform(slot.SlotIndex, slot.TypeOfSlot);
        }
        return null;
    }

    public void PrepareCardViewForDraw(GameCard card)
    {
        // A card that already has a view is left where it is; new views are parented under the
        // owner's deck button.
        if (null != card.CardView)
        {
            return;
        }

        if (card.Player == PlayerUI.Player)
        {
            CreateAndSetupPlayerCardView(card, GetContainerTransform(card.Player.Deck).gameObject, false);
        }
        else
        {
            CreateAndSetupOpponentCardView(card, GetContainerTransform(card.Player.Deck).gameObject, false);
        }
    }

    public CardView CreateAndSetupPlayerCardView(GameCard card, GameObject parentForCard, bool adjustDepth)
    {
        // The card and its view are linked both ways, and the view is registered so blocking,
        // colliders and Dispose reach it.
        CardView cardView = UIHelper.Instance.CreateCardView(card, parentForCard);
        card.CardView = cardView;
        NGUITools.MarkParentAsChanged(cardView.gameObject);

        SetupAsPlayerCardView(cardView);

        if (adjustDepth)
        {
            // Raises the new view's depth by 50 when asked, so callers choose per card.
            GameTools.AdjustDepth(cardView.gameObject, 50);
        }

        _playerDeck.Add(cardView);

        return cardView;
    }

    public CardView CreateAndSetupOpponentCardView(GameCard card, GameObject parentForCard, bool adjustDepth)
    {
        CardView cardView = UIHelper.Instance.CreateCardView(card, parentForCard);
        card.CardView = cardView;
        NGUITools.MarkParentAsChanged(cardView.gameObject);

        SetUpAsOpponentCardView(cardView);

        if (adjustDepth)
        {
            GameTools.AdjustDepth(cardView.gameObject, 50);
        }

        _opponentDeck.Add(cardView);

        return cardView;
    }

    public void SetupAsPlayerCardView(CardView cardView)
    {
        // Wires every drag-handler callback to this class; the player's cards are the only ones
        // that get these handlers.
        cardView.OnCardActivated = OnCardActivated;
        cardView.SetSize(PlayerCardSize);

        NGUITools.SetActive(cardView.CardContent.transform.FindChild("Back").gameObject, false);

        UIDragDropCard dragDropHandler = cardView.GetComponent<UIDragDropCard>();
        dragDropHandler.enabled = true;
        dragDropHandler.OnCardRelease = OnCardRelease;
        dragDropHandler.OnElusiveCardRelease = OnElusiveCardRelease;
        dragDropHandler.OnCardDragStart = OnCardDragStart;
        dragDropHandler.OnCardDiscarded = OnCardDiscarded;
        dragDropHandler.OnSelectTarget = OnSelectTarget;
    }

    public void SetUpAsOpponentCardView(CardView cardView)
    {
        // Opponent views lose activation, use the smaller opponent size, show their back, and have
        // dragging turned off.
        cardView.OnCardActivated = null;
        cardView.SetSize(_opponentCardSize);

        NGUITools.SetActive(cardView.CardContent.transform.FindChild("Back").gameObject, true);

        UIDragDropCard dragDropHandler = cardView.GetComponent<UIDragDropCard>();
        dragDropHandler.enabled = false;
    }

    private void BackToHomeScreen()
    {
        _listener.StopGame();
    }

    public void Dispose()
    {
        // Both halves release their discard sprite, then every registered card view is disposed
        // and destroyed, and the lists are emptied.
        _playerView.Dispose();
        _opponentView.Dispose();

        foreach (CardView cardView in _playerDeck)
        {
            cardView.Dispose();
            Destroy(cardView.gameObject);
        }

        foreach (CardView cardView in _opponentDeck)
        {
            cardView.Dispose();
            Destroy(cardView.gameObject);
        }

        _playerDeck.Clear();
        _opponentDeck.Clear();

        _turnButtonAction = null;
        _currentDraggedCard = null;

        // Any tutorial overlay is destroyed with the match.
        if (null != TutorialScreenView.Instance)
        {
            Destroy(TutorialScreenView.Instance.gameObject);
        }
    }

    /// <summary>
    /// Class contains field about player view
    /// </summary>
    [Serializable]
    public class PlayerView
    {
        /// <summary>
        /// One half of the board. The two line arrays and the two glyph arrays are indexed in step
        /// by slot position.
        /// </summary>
        public CardContainer[] FirstLine;
        public CardContainer[] SecondLine;

        public UILabel PlayerHealth;

        [SerializeField]
        private Animator[] PlayerEnergy;

        public UILabel FullDeckCount;
        public UIEventListener FullDeckButton;

        public GameObject DiscardedDeck;

        public UIGrid PlayerDeckGrid;

        public UILabel PlayerName;

        public Sprite ArtPendingSprite;

        public UILabel TurnTimer;

        public UI2DSpriteAnimation[] FirstLineGlyphs;
        public UI2DSpriteAnimation[] SecondLineGlyphs;

        /// <summary>
        /// Bound in Init; every model callback below reads it.
        /// </summary>
        private GamePlayer _player;
        private UIEventListener discardPileBut;
        private UI2DSprite dpSprite;
        /// <summary>
        /// Last power point count shown; starts at 0 on Init, so an initial 0 triggers no update.
        /// </summary>
        private int _prevPlayerEnergy;

        public GamePlayer Player
        {
            get
            {
                return _player;
            }
        }

        public void Init(GamePlayer player)
        {
            _player = player;

            // Resets per-game state, refreshes the labels, then hooks the model's callbacks;
            // assigning them replaces any earlier handlers.
            _prevPlayerEnergy = 0;

            _currentDpCardName = string.Empty;

            OnPlayerModelChanged();

            player.OnModelChanged = OnPlayerModelChanged;
            player.OnEnergyChanged = OnEnergyChanged;
            player.OnDPChanged = OnDpChanged;

            discardPileBut = DiscardedDeck.GetComponent<UIEventListener>();
            discardPileBut.onClick = OnDiscardPileClick;
            dpSprite = discardPileBut.GetComponent<UI2DSprite>();
            dpSprite.sprite2D = null;

            if (MainController.IsNetworkGame)
            {
                NGUITools.SetActive(PlayerName.gameObject, true);

                // Network games show name and rank, e.g. "Alex (12)"; offline games hide the
                // label.
                PlayerName.text = String.Format("{0} ({1})", player.PlayerName, player.PlayerRank);
            }
            else
            {
                NGUITools.SetActive(PlayerName.gameObject, false);
            }
        }

        /// <summary>
        /// Name of the card whose art the discard pile shows; cleared when that art is released.
        /// </summary>
        private string _currentDpCardName = string.Empty;

        public void SetupGlowAnimations(Sprite[] sprites)
        {
            for (int i = 0; i < FirstLine.Length; i++)
            {
                SetupGlowAnimation(FirstLineGlyphs[i], sprites);
                SetupGlowAnimation(SecondLineGlyphs[i], sprites);
            }
        }

        public void SetSlotsGlowSpritesSize(Vector2 slotSize)
        {
            for (int i = 0; i < FirstLine.Length; i++)
            {
                SetGlowSpriteSize(FirstLineGlyphs[i].GetComponent<UI2DSprite>(), slotSize);
                SetGlowSpriteSize(SecondLineGlyphs[i].GetComponent<UI2DSprite>(), slotSize);
            }
        }

        private void SetGlowSpriteSize(UI2DSprite sprite, Vector2 slotSize)
        {
            // Sizes are truncated to whole units: 131.9 becomes 131.
            sprite.width = (int) slotSize.x;
            sprite.height = (int)slotSize.y;
        }

        private void SetupGlowAnimation(UI2DSpriteAnimation anim, Sprite[] frames) 
        {
            UI2DSprite sprite = anim.GetComponent<UI2DSprite>();
            // The first frame is shown until the animation advances; frames must not be empty.
            sprite.sprite2D = frames[0];

            anim.frames = frames;
        }

        void OnDiscardPileClick(GameObject go)
        {
            // A click does nothing until the pile shows art and a card name is known.
            if( null == dpSprite.sprite2D || string.IsNullOrEmpty(_currentDpCardName) )
            {
                return;
            }

            // The pile's top card is looked up by name to open its detail view.
            GameCard card = CardDatabase.GetCardByName(_currentDpCardName);

            if( null == card )
            {
                return;
            }

            //play card expand animation
            GameCardDefinitionView.Create(card);
        }

        private void OnPlayerModelChanged()
        {
            PlayerHealth.text = _player.Life.ToString();
            FullDeckCount.text = _player.Deck.Count.ToString();
        }

        private void OnEnergyChanged()
        {
            // Unchanged energy is ignored; otherwise each animator is switched on below the count
            // and off at or above it.
            if( _prevPlayerEnergy == _player.PowerPoints )
            {
                return;
            }

            _prevPlayerEnergy = _player.PowerPoints;

            for (int i = 0; i < PlayerEnergy.Length; ++i )
            {
                bool showAnimation = PlayerEnergy[i].GetBool("ShowEnergy");

                // Example: 3 points with 5 animators turns on 0 to 2 and off 3 and 4, touching
                // only the ones whose flag differs.
                if (i < _player.PowerPoints && false == showAnimation)
                {
                    PlayerEnergy[i].SetBool("ShowEnergy", true);
                }

                if (i >= _player.PowerPoints)
                {
                    if (showAnimation)
                    {
                        PlayerEnergy[i].SetBool("ShowEnergy", false);
                    }
                }
            }
        }

        private void OnDpChanged()
        {
            GameCard card = null;

            if( _player.DiscardPile.Count > 0 )
            {
                // The last card in the pile counts as the top; an empty pile passes null.
                card = _player.DiscardPile.Cards.Last();
            }

            SetDiscardPileImage(card);
        }

        private void ReleasePrevImage()
        {
            if (null == dpSprite.sprite2D)
            {
                return;
            }

            string spriteName = dpSprite.sprite2D.name;
            dpSprite.sprite2D = null;
            // The released sprite's name is reported to the asset controller so it can drop that
            // asset.
            DownloadAssetsController.Instance.AssetRemoved(spriteName, AssetType.GameCard, 0.5f);
            _currentDpCardName = string.Empty;
        }

        private void SetDiscardPileImage(GameCard card)
        {
            if( null == card )
            {
                // An empty pile clears any shown art.
                if(null != dpSprite.sprite2D)
                {
                    ReleasePrevImage();
                }
                return;
            }

            bool haveSprite = (null != dpSprite.sprite2D);

            GameLogger.Log("Set DP image to " + card.Name);

            // If the same card's art is already shown, nothing is reloaded; the placeholder
            // carries the card name too, so it matches here.
            if (haveSprite && dpSprite.sprite2D.name.Equals(card.Name))
            {
                return;
            }

            // The shared placeholder is never released, only real card art.
            if (null != dpSprite.sprite2D && dpSprite.sprite2D != ArtPendingSprite)
            {
                ReleasePrevImage();
            }
            
            _currentDpCardName = card.CardDefinition.Name;

            DownloadAssetsController.Instance.LoadCardSpriteAsync(dpSprite.width, dpSprite.height, AssetType.GameCard, card.CardDefinition.ImageName, card.CardDefinition.Series.ToString(), true, sprite =>
            {
                if (null != sprite)
                {
                    dpSprite.sprite2D = sprite;
                }
                else
                {
                    dpSprite.sprite2D = ArtPendingSprite;
                    dpSprite.sprite2D.name = card.Name;
                }
            });
        }

        public void Dispose()
        {
            // Drops the discard pile image without reporting it to the asset controller.
            dpSprite.sprite2D = null;
        }
    }

}
