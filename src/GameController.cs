/*
 * Connects the on-screen game view to a GameEngine. Player input comes in through IGameListener
 * and engine events through IEngineListener, and both are forwarded to protected virtual methods
 * that subclasses can override. One of the StartGame… methods must set up the engine before Show,
 * because Show reads the engine's two players and starts the opening draw coroutine. Player moves
 * ask the engine first (CanPlaceCard, CanTargetPrimariesForCard), then apply the move and refresh
 * the turn button, which sets both the input lock and the button's label and action. Card movement
 * is shown by queuing AnimationEffects on the shared AnimationController singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class GameController : IDisposable, IUpdatable, IGameListener, IEngineListener
{
    protected GameView _gameView;
    protected IMainController _mainController;

    protected GameEngine _engine;
    protected UISettings _settings;

    public GameController(IMainController mainController)
    {
        _mainController = mainController;
        // The engine gets this controller as its listener, so engine events reach DrawCard,
        // FinishGame and the other handlers below. The engine exists from here on but holds no
        // game until a StartGame… method runs.
        _engine = new GameEngine(this);
    }

    #region IUpdatable
    void IUpdatable.Update()
    {
        Update();
    }
    #endregion

    #region IGameListener
    /// <summary>
    /// Each explicit interface member only forwards to a protected virtual method, so subclasses
    /// change behaviour by overriding those methods rather than the interface.
    /// </summary>
    void IGameListener.Settings()
    {
        OnSettingsButtonClick();
    }
    void IGameListener.StopGame()
    {
        StopGame();
    }
    void IGameListener.ReloadCurrentBattle()
    {
        ReloadCurrentBattle();
    }
    void IGameListener.NextBattle()
    {
        NextBattle();
    }
    bool IGameListener.CardPlaced(GameCard card, int index, SlotType slot)
    {
        return CardPlaced(card, index, slot);
    }
    bool IGameListener.MoveElusiveCard(GameCard card, int index, SlotType slot)
    {
        return MoveElusiveCard(card, index, slot);
    }
    void IGameListener.CardActivated(GameCard card)
    {
        CardActivated(card);
    }
    void IGameListener.Turn()
    {
        Turn();
    }
    void IGameListener.OnDeckClicked()
    {
        OnDeckClicked();
    }
    bool IGameListener.MoveCardToDiscardPile(GameCard card)
    {
        return OnMoveCardToDiscardPile(card);
    }
    bool IGameListener.SelectTarget(GameCard card, int index, SlotType slot)
    {
        return ActivateCardForTarget(card, index, slot);
    }
    /// <summary>
    /// This only answers whether the card may go there and changes nothing; CardPlaced checks again
    /// before it casts.
    /// </summary>
    bool IGameListener.CheckSlotForPlace(GameCard card, int index, SlotType slotType)
    {
        GameSlot slot = SlotOfTypeInIndex(index, slotType);
        return _engine.CanPlaceCard(card, slot);
    }
    bool IGameListener.CheckSlotForTarget(GameCard card, int index, SlotType slotType)
    {
        GameSlot slot = SlotOfTypeInIndex(index, slotType);
        return _engine.CanTargetPrimariesForCard(card, slot);
    }
    void IGameListener.UpdateTurnButton()
    {
        UpdateTurnButton();
    }
    #endregion

    #region IEngineListener
    void IEngineListener.DrawCard(GameCard card, int indexInHand)
    {
        DrawCard(card, indexInHand);
    }
    void IEngineListener.UpdateTurnButton()
    {
        UpdateTurnButton();
    }
    void IEngineListener.FinishGame(Dictionary<string, object> finishGameResult)
    {
        FinishGame(finishGameResult);
    }
    void IEngineListener.SendAttackForOpponent()
    {
        AttackForOpponent();
    }
    void IEngineListener.SendRoundChange(RoundState roundState)
    {
        RoundChange(roundState);
    }
    void IEngineListener.UpdatePlayer(GamePlayer player)
    {
        UpdatePlayer(player);
    }
    
    #endregion

    /// <summary>
    /// The local player is always set up as player 1, and the stored player comes from the shared
    /// game data.
    /// </summary>
    public void StartGameWithAi(IReadOnlyCardDeck playerDeck, IReadOnlyCardDeck aiPlayerDeck)
    {
        _engine.InitGame(playerDeck, aiPlayerDeck, isPlayer1:true, storedPlayer:MainController.GameData.Player);
    }

    public void StartGameWithAi(int storyId, int campaignId, BattleData battleData, IReadOnlyCardDeck selfDeck)
    {
        // Only story 0, campaign 0, battle 1 starts the tutorial; for example story 0, campaign 1,
        // battle 1 starts a normal mission.
        if (storyId == 0 && campaignId == 0 && battleData.BattleNumber == 1)
        {
            _engine.InitTutorialGame(battleData, MainController.GameData.Player, selfDeck);
        }
        else
        {
            _engine.InitMissionGame(battleData, MainController.GameData.Player, selfDeck);
        }
    }

    public void StartGameWithTestConfiguration(IReadOnlyCardDeck playerDeck, IReadOnlyCardDeck aiPlayerDeck, Dictionary<string, object> config)
    {
        _engine.InitTestGameWithAi(playerDeck, aiPlayerDeck, config, isPlayer1: true, storedPlayer: MainController.GameData.Player);
    }

    /// <summary>
    /// Ends the scene as a win straight away, without going through CheckForWin.
    /// </summary>
    public void WinCurrentGame()
    {
        _engine.EndScene(EndReason.Win);
    }

    /// <summary>
    /// The view is given to the AnimationController before StartGame, so the draw animations queued
    /// during the opening draw have a view to play on.
    /// </summary>
    public virtual void Show()
    {
        _gameView = GameView.Create();
        _gameView.Init(this, _engine.PlayerSelf, _engine.PlayerOpponent);

        AnimationController.Instance.SetGameView(_gameView);

        StartGame();
    }

    /// <summary>
    /// The null check lets Hide run before Show; the view reference is kept after it is disposed.
    /// </summary>
    public void Hide()
    {
        if (_gameView != null)
        {
            _gameView.Dispose();
            _gameView.gameObject.SetActive(false);
        }
    }

    protected virtual void Update()
    {}

    private void StartGame()
    {
        MainController.StartPersonalCoroutine(StartDrawCards());
    }

    IEnumerator StartDrawCards()
    {
        yield return new WaitForSeconds(1f);
        
        UpdateTurnButton();

        _gameView.BlockAllActions(true);

        UIHelper.Instance.ShowPreloadPanel(true);

        // Each deck needs at least two cards here, or the Count - 1 and Count - 2 indexes go out
        // of range. The top cards sit at the end of the list, and DrawCard also prepares Last().
        int playerCardsCount = _engine.PlayerSelf.Deck.Cards.Count;
        int opponentCardsCount = _engine.PlayerOpponent.Deck.Cards.Count;

        _gameView.PrepareCardViewForDraw(_engine.PlayerSelf.Deck.Cards[playerCardsCount - 1]);
        _gameView.PrepareCardViewForDraw(_engine.PlayerSelf.Deck.Cards[playerCardsCount - 2]);

        _gameView.PrepareCardViewForDraw(_engine.PlayerOpponent.Deck.Cards[opponentCardsCount - 1]);
        _gameView.PrepareCardViewForDraw(_engine.PlayerOpponent.Deck.Cards[opponentCardsCount - 2]);
        
        yield return new WaitForSeconds(2f);

        UIHelper.Instance.ShowPreloadPanel(false);

        AnimationController.Instance.IsDrawCardsPhase = true;
        AnimationController.Instance.PauseAnimations = false;

        AnimationController.Instance.StartAnimations();

        // DrawCards is called until it returns false, with 0.6 seconds between calls; each draw
        // comes back through IEngineListener.DrawCard and queues a hand animation.
        while (_engine.DrawCards())
        {
            yield return new WaitForSeconds(0.6f);
        }

        AnimationController.Instance.StartAnimations();

        // Actions stay blocked until every queued animation has finished; only then is control
        // handed to the AI game loop.
        yield return MainController.StartPersonalCoroutine(AnimationController.Instance.WaitForAnimations());

        AnimationController.Instance.IgnoreDrawQueue = false;
        AnimationController.Instance.IsDrawCardsPhase = false;

        _gameView.BlockAllActions(false);

        yield return MainController.StartPersonalCoroutine(_engine.StartAIGame());
    }

    public bool ObserveOnly { get; set; }

    #region agg
    public virtual void Dispose()
    {}

    /// <summary>
    /// A null card is ignored. After this card leaves the deck, the new top card's view is prepared
    /// so it is ready for the next draw. The effect moves the card from deck to hand at the given
    /// hand index.
    /// </summary>
    protected virtual void DrawCard(GameCard card, int indexInHand)
    {
        if (card == null)
            return;
        if (card.Player.Deck.Cards.Count > 0)
            _gameView.PrepareCardViewForDraw(card.Player.Deck.Cards.Last());

        AnimationEffect effect = new AnimationEffect
        {
            MoveFrom = card.Player.Deck,
            MoveTo = card.Player.Hand,
            VictimOfAnimation = card,
            TypeOfAnimation = AnimationType.AnimateToHand,
            IndexInHand = indexInHand
        };

        AnimationController.Instance.AddNewAnimationEffect(effect);
    }

    protected virtual void FinishGame(Dictionary<string, object> finishGameResult)
    {
        _gameView.ShowFinishGameScreen(finishGameResult);
    }

    /// <summary>
    /// Empty here, like RoundChange and UpdatePlayer below; subclasses override them to react to
    /// these engine events.
    /// </summary>
    protected virtual void AttackForOpponent()
    {
    }

    protected virtual void RoundChange(RoundState roundState)
    {
    }

    protected virtual void UpdatePlayer(GamePlayer player)
    {
    }

    #region button actions
    /// <summary>
    /// Each click creates a new settings panel; OnSettingsClosed unhooks its callbacks and drops
    /// the reference.
    /// </summary>
    protected virtual void OnSettingsButtonClick()
    {
        _settings = UISettings.Create();

        _settings.OnSurrenderButtonClicked = LoseGame;
        _settings.OnSettingsClosed = OnSettingsClosed;
    }

    protected virtual void StopGame()
    {
        _mainController.StopGame();
    }

    protected virtual void ReloadCurrentBattle()
    {
        _mainController.ReloadCurrentBattle();
    }

    protected virtual void NextBattle()
    {
        _mainController.NextBattle();
    }
    #endregion

    /// <summary>
    /// Returns the engine's placement check. On success the card is cast for its own player,
    /// cost-based continuous abilities are reset, and the card is marked as changed. The turn
    /// button is refreshed even when the placement is refused.
    /// </summary>
    protected virtual bool CardPlaced(GameCard card, int index, SlotType slot)
    {
        var boardSlot = SlotOfTypeInIndex(index, slot);
        var result = _engine.CanPlaceCard(card, boardSlot);

        if (result)
        {
            _engine.CastCard(card, boardSlot, card.Player);

            _engine.ResetContinuousAbilitiesWithCost(false);
            card.MarkCardAsChanged();
        }
        

        UpdateTurnButton();

        return result;
    }

    /// <summary>
    /// Uses the same CanPlaceCard check as a normal placement, but here the turn button is
    /// refreshed only when the move succeeds.
    /// </summary>
    protected virtual bool MoveElusiveCard(GameCard card, int index, SlotType slot)
    {
        var boardSlot = SlotOfTypeInIndex(index, slot);
        var result = _engine.CanPlaceCard(card, boardSlot);

        if (result)
        {
            _engine.MoveElusiveCard(card, boardSlot);
            UpdateTurnButton();
        }
        return result;
    }

    /// <summary>
    /// A card that picks its primary target by itself is activated at once. Otherwise the view
    /// starts target selection, and the chosen slot comes back through SelectTarget into
    /// ActivateCardForTarget.
    /// </summary>
    protected virtual void CardActivated(GameCard card)
    {
        if (_engine.CanActivate(card))
        {
            if (card.HasPrimaryTargetingAuto)
                _engine.ActivateCard(card);
            else
                _gameView.SelectTargetForCard(card);
        }
    }

    /// <summary>
    /// The button is set to the wait label and input is blocked before anything else. If
    /// CheckForWin ends the game, the method returns with input still blocked. Otherwise
    /// UpdateTurnButton runs right after the attack coroutine starts, so it sees the state at that
    /// coroutine's first yield.
    /// </summary>
    protected virtual void Turn()
    {
        _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textWait"));
        _gameView.BlockActions(true);

        _engine.CheckForWin();
        if (_engine.GameOver) return;
        MainController.StartPersonalCoroutine(_engine.AttackOrEndTurn());
        UpdateTurnButton();
    }


    /// <summary>
    /// Deck clicks outside the player's turn are ignored; a draw here goes through the engine's
    /// paid draw for the local player.
    /// </summary>
    protected virtual void OnDeckClicked()
    {
        if (!_engine.IsMyTurn())
            return;
        _engine.DrawCardForPlayerWithCost(_engine.PlayerSelf, true);
        UpdateTurnButton();
    }

    /// <summary>
    /// Discarding is allowed only while the hand is over its limit; with MaxHand 7, a hand of 8
    /// discards and returns true, while a hand of 7 returns false.
    /// </summary>
    protected virtual bool OnMoveCardToDiscardPile(GameCard card)
    {
        if (card.Player.Hand.Count > card.Player.Hand.MaxHand)
        {
            _engine.MoveCardToDiscardPile(card);
            UpdateTurnButton();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The checks run in order: not the player's turn or no AI player gives a disabled button with
    /// the wait label; an attack in progress gives a disabled button with the attacking label.
    /// Otherwise input is unlocked, and a hand that must discard gets the discard label with no
    /// Turn callback. Any other state gets Attack or End Turn, both bound to Turn.
    /// </summary>
    protected virtual void UpdateTurnButton()
    {
        if (!_engine.IsMyTurn() || _engine.AiPlayer == null)
        {
            _gameView.EnableTurnButton(false);
            _gameView.BlockActions(true);
            _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textWait"));
            return;
        }

        if (_engine.Attacking)
        {
            _gameView.EnableTurnButton(false);
            _gameView.BlockActions(true);
            _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textAttacking"));
            return;
        }

        _gameView.EnableTurnButton(true);
        _gameView.BlockActions(false);

        if (_engine.PlayerSelf.IsReadyToAttack)
        {
            if (_engine.PlayerSelf.Hand.HasEnoughCardsToDiscard)
                _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textDiscard"));
            else
                _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textAttack"), Turn);
        }
        else
        {
            if (_engine.PlayerSelf.Hand.HasEnoughCardsToDiscard)
                _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textDiscard"));
            else
                _gameView.SetTurnButtonAction(LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textEndTurn"), Turn);
        }
    }

    /// <summary>
    /// The effect is built before TargetCard, so MoveTo is the card's container before targeting;
    /// the as-cast gives null if that container is not a GameSlot. The effect is queued only when
    /// no AnimateToBoard animation for this card is already waiting, which prevents a double move.
    /// </summary>
    protected virtual bool ActivateCardForTarget(GameCard card, int index, SlotType slotType)
    {
        var boardSlot = SlotOfTypeInIndex(index, slotType);

        if (_engine.CanTargetPrimariesForCard(card, boardSlot))
        {
            AnimationEffect effect = new AnimationEffect
            {
                VictimOfAnimation = card,
                TypeOfAnimation = AnimationType.AnimateToBoard,
                TargetPlayer = card.Player,
                MoveTo = card.Container as GameSlot
            };

            _engine.TargetCard(card, boardSlot);

            if (!AnimationController.Instance.HasAnimationForCard(card, AnimationType.AnimateToBoard))
                AnimationController.Instance.AddNewAnimationEffect(effect);

            return true;
        }
        return false;
    }

    #region Helpers
    /// <summary>
    /// Every slot type other than OurFront and OurBack is looked up on the opponent's board; for
    /// example OurBack with index 2 gives slot 2 on the player's own board.
    /// </summary>
    private GameSlot SlotOfTypeInIndex(int index, SlotType slotType)
    {
        return (slotType != SlotType.OurFront && slotType != SlotType.OurBack)
            ? _engine.PlayerOpponent.Board.SlotOfTypeInIndex(slotType, index) : _engine.PlayerSelf.Board.SlotOfTypeInIndex(slotType, index);
    }

    /// <summary>
    /// Collects up to three non-empty names per card, in the order Animation, AnimationSelf,
    /// AnimationMelee; duplicates across cards are kept.
    /// </summary>
    private List<string> GetAnimationsForCards(IList<GameCard> cards)
    {
        List<string> animations = new List<string>();

        foreach (var card in cards)
        {
            if (!string.IsNullOrEmpty(card.Animation))
            {
                animations.Add(card.Animation);
            }
            if (!string.IsNullOrEmpty(card.AnimationSelf))
            {
                animations.Add(card.AnimationSelf);
            }
            if (!string.IsNullOrEmpty(card.AnimationMelee))
            {
                animations.Add(card.AnimationMelee);
            }
        }
        return animations;
    }
    #endregion

    /// <summary>
    /// Unhooks both callbacks and releases the panel, so the next settings click builds a new one.
    /// </summary>
    private void OnSettingsClosed()
    {
        _settings.OnSurrenderButtonClicked = null;
        _settings.OnSettingsClosed = null;
        _settings = null;
    }

    /// <summary>
    /// The surrender callback set in OnSettingsButtonClick; it ends the scene through the same
    /// EndScene path as WinCurrentGame, but with EndReason.Lose.
    /// </summary>
    protected virtual void LoseGame()
    {
        _engine.EndScene(EndReason.Lose);
        // Cleared after surrendering so a second click cannot end the scene again. A multiplayer
        // turn that runs out loses with no settings panel open.
        if (_settings != null) _settings.OnSurrenderButtonClicked = null;
    }
    #endregion
}
