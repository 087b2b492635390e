/*
 * Runs a two-player card battle. It sets up both players for a normal, tutorial, mission or test
 * game, starts turns, draws, casts and activates cards, resolves front-row combat and sends
 * triggers to cards on the boards. One of the Init methods has to run before TryStartGame or
 * StartAIGame, because those read PlayerSelf and PlayerOpponent. Card effects flow from ActionCard
 * through ActionForCard, GetContainer and FilterCard into effectFuncs. CurrentAttackingCard,
 * CurrentCardFilter, CardForCast and DestroyedCard are shared scratch state that the filter and
 * effect helpers read, since both helpers are built with a reference to this engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric.Answers;
using UnityEngine;

public class GameEngine
{
    /// <summary>
    /// Set to 5 by the tutorial setup and to 5 minus (hand size minus 1) by the mission and test
    /// setups, so a starting hand of 3 gives 3.
    /// </summary>
    private int _initialDrawCount;

    /// <summary>
    /// When true, StartAIGame gives the first turn to PlayerSelf instead of picking at random. Only
    /// InitTutorialGame sets it.
    /// </summary>
    private bool _isSelfStartFirst;

    /// <summary>
    /// When true, DrawCards returns false without drawing anything.
    /// </summary>
    private bool _isTutorialGame;

    /// <summary>
    /// Receives every UI and network notification (draws, turn button, round changes, game end) and
    /// also stores ObserveOnly.
    /// </summary>
    private IEngineListener _listener;

    /// <summary>
    /// Built with this engine as its argument. CardsFromUsedPrimaryCompares calls it to run named
    /// selectors over a card list.
    /// </summary>
    public PrimaryCompareFunctions primaryCompares;

    /// <summary>
    /// Runs named effects on cards and players, such as "oneDamage", "moveToOpponentHand" or the
    /// names built by FuncNameForDamage.
    /// </summary>
    private GameEffectFunctions effectFuncs;

    /// <summary>
    /// Only wires up the listener and helpers and resets the flags. Both players stay null until an
    /// Init method creates them.
    /// </summary>
    public GameEngine(IEngineListener listener)
    {
        _listener = listener;
        primaryCompares = new PrimaryCompareFunctions(this);
        effectFuncs = new GameEffectFunctions(this);
        IsPlayer1 = true;
        GameOver = false;
        IsGameStarted = false;
    }

    public GamePlayer PlayerSelf { get; private set; }

    public GamePlayer PlayerOpponent { get; private set; }

    public AiPlayer AiPlayer { get; private set; }

    /// <summary>
    /// Together with RoundState, decides IsMyTurn. Player 1 owns Player1Control.
    /// </summary>
    public bool IsPlayer1 { get; set; }

    /// <summary>
    /// Which side currently has control. RoundChange flips it and ignores a repeat of the current
    /// value.
    /// </summary>
    public RoundState RoundState { get; private set; }

    public bool GameOver { get; private set; }

    /// <summary>
    /// The card whose OR and AND filters are being applied. The lambdas in CardsFromUsedORCompares
    /// and CardsFromUsedANDCompares read it, so FilterCard sets it first. ActionCard and
    /// RoundChange clear it.
    /// </summary>
    public GameCard CurrentCardFilter { get; private set; }

    /// <summary>
    /// The card acting as the source of the current attack or effect. Combat sets it to the
    /// stronger card, CheckSurvival skips it, and ActionCard and RoundChange clear it.
    /// </summary>
    public GameCard CurrentAttackingCard { get; private set; }

    /// <summary>
    /// True while AttackForPlayer is resolving. During that time AttackOrEndTurn returns at once
    /// and CheckForWin does nothing.
    /// </summary>
    public bool Attacking;

    /// <summary>
    /// The card most recently passed to Destroy, or a power passed to Remove. TriggerMovementOfCard
    /// adds it to the movement candidates. Cast triggers and RoundChange clear it.
    /// </summary>
    public GameCard DestroyedCard { get; private set; }

    /// <summary>
    /// Set by CastCard before the counter check, so it is set even when the cast gets countered.
    /// </summary>
    public GameCard CardForCast { get; set; }

    /// <summary>
    /// Not stored here: reads and writes go straight to the listener.
    /// </summary>
    public bool ObserveOnly
    {
        get { return _listener.ObserveOnly; }
        set { _listener.ObserveOnly = value; }
    }

    /// <summary>
    /// Becomes true only at the end of TryStartGame or StartAIGame.
    /// </summary>
    public bool IsGameStarted { get; private set; }

    /// <summary>
    /// Used for the two-human game. The deck contents are logged before and after SetupCards so the
    /// new order can be compared.
    /// </summary>
    public void InitGame(IReadOnlyCardDeck selfDeck, IReadOnlyCardDeck opponentDeck, bool isPlayer1,
       StoredPlayer storedPlayer, string opponentName = "", int opponentRank = 0)
    {
        GameLogger.Log(string.Format("Before Shuffle. Self: {0}\nOpponent: {1}",
            GameTools.ToPrintString(selfDeck.GetCardNames()), GameTools.ToPrintString(opponentDeck.GetCardNames())));

        IsPlayer1 = isPlayer1;
        PlayerSelf = GamePlayer.CreateActivePlayer(this, storedPlayer);
        PlayerSelf.SetupCards(selfDeck);
        PlayerOpponent = GamePlayer.CreateOpponentPlayer(this, opponentName, opponentRank);
        PlayerOpponent.SetupCards(opponentDeck);
        // The players are linked to each other in both directions, because draw, attack and
        // trigger code reaches the other side through player.Opponent.
        PlayerSelf.Opponent = PlayerOpponent;
        PlayerOpponent.Opponent = PlayerSelf;
        GameLogger.Log(string.Format("After Shuffle. Self: {0}\nOpponent: {1}",
            GameTools.ToPrintString(PlayerSelf.Deck.Cards), GameTools.ToPrintString(PlayerOpponent.Deck.Cards)));
    }

    public void InitTutorialGame(BattleData battleData, StoredPlayer storedPlayer, IReadOnlyCardDeck selfDeck)
    {
        // In a tutorial the local player is always player 1 and always goes first (see
        // _isSelfStartFirst).
        IsPlayer1 = true;
        PlayerSelf = GamePlayer.CreateActivePlayer(this, storedPlayer);
        PlayerOpponent = GamePlayer.CreateOpponentPlayer(this, string.Empty, 0);
        PlayerSelf.Opponent = PlayerOpponent;
        PlayerOpponent.Opponent = PlayerSelf;
        PlayerSelf.ConfigureFrom(battleData.SelfData);
        PlayerOpponent.ConfigureFrom(battleData.OpponentData);
        // The passed-in selfDeck is used only when the battle data gives self no deck of its own.
        if (battleData.SelfData.Deck == null)
        {
            PlayerSelf.SetupCards(selfDeck);
        }

        _initialDrawCount = 5;
        _isSelfStartFirst = true;
        _isTutorialGame = true;
        string eventName = "AI";
        // Reports the start of the level to Fabric Answers with battle number 0 and a tutorial
        // flag.
        Dictionary<string, object> eventData = new Dictionary<string, object>() { { "battle", 0 }, { "isTutorial", true } };
        Answers.LogLevelStart(eventName, eventData);
    }

    public void InitMissionGame(BattleData battleData, StoredPlayer storedPlayer, IReadOnlyCardDeck selfDeck)
    {
        IsPlayer1 = true;
        PlayerSelf = GamePlayer.CreateActivePlayer(this, storedPlayer);
        PlayerOpponent = GamePlayer.CreateOpponentPlayer(this, string.Empty, 0);
        PlayerSelf.Opponent = PlayerOpponent;
        PlayerOpponent.Opponent = PlayerSelf;
        PlayerSelf.ConfigureFrom(battleData.SelfData);
        PlayerOpponent.ConfigureFrom(battleData.OpponentData);

        // Unlike the tutorial, the mission always deals self from selfDeck, and only shuffles the
        // opponent's configured deck.
        PlayerSelf.SetupCards(selfDeck);
        PlayerOpponent.ShuffleDeck();

        // Counts the cards already in hand against 5. A hand of 1 gives 5, a hand of 3 gives 3,
        // and an empty hand gives 6.
        _initialDrawCount = 5 - (PlayerSelf.Hand.Count - 1);
        string eventName = "AI";
        Dictionary<string, object> eventData = new Dictionary<string, object>()
        {
            { "battle", battleData.BattleNumber }
        };
        Answers.LogLevelStart(eventName, eventData);
    }

    public void InitTestGameWithAi(IReadOnlyCardDeck selfDeck, IReadOnlyCardDeck opponentDeck,
        Dictionary<string, object> config, bool isPlayer1, StoredPlayer storedPlayer)
    {
        // config has to hold "self" and "opponent" entries that are Dictionary<string, object>. A
        // missing key throws KeyNotFoundException and a wrong type throws InvalidCastException.
        var selfData = (Dictionary<string, object>)config["self"];
        var opponentData = (Dictionary<string, object>)config["opponent"];
        IsPlayer1 = isPlayer1;
        PlayerSelf = GamePlayer.CreateActivePlayer(this, storedPlayer);
        PlayerOpponent = GamePlayer.CreateOpponentPlayer(this, string.Empty, 0);
        PlayerSelf.Opponent = PlayerOpponent;
        PlayerOpponent.Opponent = PlayerSelf;
        PlayerSelf.ConfigureTestingFrom(selfData);
        PlayerOpponent.ConfigureTestingFrom(opponentData);
        // A side that has a "deck" entry is dealt by ConfigureTestingFrom. Only a side without one
        // gets the passed deck.
        if (!selfData.ContainsKey("deck"))
        {
            PlayerSelf.SetupCards(selfDeck);
        }

        if (!opponentData.ContainsKey("deck"))
        {
            PlayerOpponent.SetupCards(opponentDeck);
        }

        _initialDrawCount = 5 - (PlayerSelf.Hand.Count - 1);
    }

    /// <summary>
    /// Starts the two-human game. RoundState always starts as Player1Control, and whichever side is
    /// player 1 starts its turn.
    /// </summary>
    public void TryStartGame()
    {
        GameLogger.Log(IsPlayer1 ? "We are player One" : "We are player Two");
        GameLogger.Log("Starting the game");
        PlayerSelf.StartedFirst = IsPlayer1;
        RoundState = RoundState.Player1Control;
        if (IsPlayer1)
        {
            // The local first player starts with StartTurn(false) and enters the drag phase. The
            // remote first player starts with StartTurn(true).
            PlayerSelf.StartTurn(false);
            IsCardsDragPhase = true;
        }
        else
        {
            PlayerOpponent.StartTurn(true);
        }

        _listener.UpdateTurnButton();
        IsGameStarted = true;
    }

    /// <summary>
    /// A coroutine that finishes in a single step. It turns the opponent into the AI, chooses who
    /// goes first, and starts that turn.
    /// </summary>
    public IEnumerator StartAIGame()
    {
        PlayerOpponent.SetAsAi();
        AiPlayer = AiPlayer.WithGamePlayer(PlayerOpponent, this, _listener);
        int random;
        if (_isSelfStartFirst)
        {
            random = 0;
        }
        else
        {
            // Range(0, 2) on integers excludes the upper bound, so this is a fair pick between 0
            // (self first) and 1 (AI first).
            random = UnityEngine.Random.Range(0, 2);
        }

        if (random == 0)
        {
            RoundState = RoundState.Player1Control;
            PlayerSelf.StartedFirst = true;
            PlayerSelf.StartTurn(false);
            IsCardsDragPhase = true;
        }
        else
        {
            RoundState = RoundState.Player2Control;
            AiPlayer.Player.StartedFirst = true;
            PlayerOpponent.StartTurn(false);
            if (PlayerOpponent.IsTheAI)
            {
                // The AI plays its turn on its own coroutine, so this method returns without
                // waiting for it.
                MainController.StartPersonalCoroutine(AiPlayer.StartAiTurn());
            }
        }

        _listener.UpdateTurnButton();
        IsGameStarted = true;
        yield break;
    }

    /// <summary>
    /// Tries to draw one card for each player whose hand is below DefaultMaxHand. The result only
    /// says that at least one draw was attempted, because DrawForPlayer's return code is ignored.
    /// </summary>
    public bool DrawCards()
    {
        if (_isTutorialGame)
        {
            return false;
        }

        var res = false;
        if (PlayerSelf.Hand.Count < GameHand.DefaultMaxHand)
        {
            DrawForPlayer(PlayerSelf);
            res = true;
        }

        if (PlayerOpponent.Hand.Cards.Count < GameHand.DefaultMaxHand)
        {
            DrawForPlayer(PlayerOpponent);
            res = true;
        }

        return res;
    }

    /// <summary>
    /// Draws a single card. With charge set, the player pays PowerPointsCostForCardDraw first, and
    /// a player who cannot afford it gets nothing, with no message.
    /// </summary>
    public void DrawCardForPlayerWithCost(GamePlayer player, bool charge)
    {
        if (player.DisableDraw)
        {
            GameLogger.Log("Draw cards currently disabled by continuous ability");
            return;
        }

        // Decking out loses the game for the player who decked out unless that player has
        // WinWhenNoCardsLeft. The result is reported from PlayerSelf's view.
        if (player.Deck.Count <= 0)
        {
            // Trace: self without the flag gives false == true, which is Lose. The opponent
            // without the flag gives false == false, which is Win. The opponent with the flag
            // gives true == false, which is Lose.
            if (player.WinWhenNoCardsLeft == (player == PlayerSelf))
            {
                EndScene(EndReason.Win);
            }
            else
            {
                EndScene(EndReason.Lose);
            }

            return;
        }

        if (charge)
        {
            if (player.PowerPoints < GamePlayer.PowerPointsCostForCardDraw)
            {
                return;
            }

            // Points are deducted before the draw. EnemyTapToDraw then fires on the opponent's
            // board only when a card actually arrived.
            player.SetPowerPoints(player.PowerPoints - GamePlayer.PowerPointsCostForCardDraw);
            AudioController.Instance.PlaySound("DrawCard");
            var drawnCard = DrawCardForPlayer(player);
            if (drawnCard != null)
            {
                Trigger(GameTrigger.EnemyTapToDraw, player.Opponent);
            }
        }
        else
        {
            DrawCardForPlayer(player);
        }
    }

    /// <summary>
    /// Moves the top deck card to the hand and tells the listener where it landed. It has no
    /// empty-deck check of its own, so callers test Deck.Count first.
    /// </summary>
    private GameCard DrawCardForPlayer(GamePlayer player)
    {
        var drawnCard = player.Deck.MoveTopCardTo(player.Hand);
        GameLogger.Log(string.Format("Draw card {0} for player {1}", drawnCard, player.PlayerName));
        _listener.DrawCard(drawnCard, player.Hand.IndexOfLastDrawCard);
        player.MarkModelAsChanged();
        return drawnCard;
    }

    public int DrawForPlayer(GamePlayer player)
    {
        // 0 - normal, 1 - can't draw, 2 - too many, 3 - deck empty, game ended
        if (player.DisableDraw)
        {
            GameLogger.Log("Draw cards currently disabled by continuous ability");
            return 1;
        }

        // A hand that is already too large stops the draw before the deck is looked at.
        if (!player.Hand.NotTooLargeAlready)
        {
            return 2;
        }

        // The deck-out ending here applies only when an AI player exists. In other games the draw
        // goes on to DrawCardForPlayer.
        if (AiPlayer != null && player.Deck.Count <= 0)
        {
            // Outcomes are from PlayerSelf's view: an opponent decking out is a win for self
            // unless that opponent has WinWhenNoCardsLeft, which turns it into a loss for self.
            // Self decking out is a loss unless self has WinWhenNoCardsLeft.
            if (player == PlayerSelf.Opponent)
            {
                if (player.WinWhenNoCardsLeft)
                {
                    EndScene(EndReason.Lose);
                }
                else
                {
                    EndScene(EndReason.Win);
                }
            }
            else
            {
                EndScene(player.WinWhenNoCardsLeft ? EndReason.Win : EndReason.Lose);
            }

            return 3;
        }

        DrawCardForPlayer(player);
        return 0;
    }

    /// <summary>
    /// Draws a specific card out of the deck instead of the top one. A card that is not in the deck
    /// only logs a warning.
    /// </summary>
    public void DrawChoosenCardForPlayer(GamePlayer player, GameCard card)
    {
        if (!player.Deck.Cards.Contains(card))
        {
            GameLogger.LogWarning("DrawChoosenCardForPlayer break. Card not exists in deck");
            return;
        }

        player.Deck.MoveChoosenCardTo(player.Hand, card);
        GameLogger.Log(string.Format("Draw card {0} for player {1}", card, player.PlayerName));
        _listener.DrawCard(card, player.Hand.IndexOfLastDrawCard);
        player.MarkModelAsChanged();
    }

    /// <summary>
    /// An elusive card moving onto an occupied slot swaps places with the card there, and both end
    /// up exhausted. Continuous abilities are then rebuilt for the new positions without spending
    /// duration.
    /// </summary>
    public void MoveElusiveCard(GameCard card, GameSlot slot)
    {
        var cardInSlot = slot.Card;
        if (cardInSlot != null)
        {
            effectFuncs.SwapPositionOf(card, cardInSlot);
            cardInSlot.SetReady(false);
        }
        else
        {
            effectFuncs.MoveCard(card, slot, null);
        }

        card.SetReady(false);
        ResetContinuousAbilitiesWithCost(false);
    }

    public void OneDamage(GameCard card)
    {
        effectFuncs.RunCardEffectFunction("oneDamage", card);
    }

    public void SendUpdatePlayer(GamePlayer player)
    {
        _listener.UpdatePlayer(player);
    }

    public bool IsCardsDragPhase { get; private set; }

    #region Publics

    /// <summary>
    /// Compares RoundState with our side: player 1 pairs with Player1Control, and player 2 pairs
    /// with Player2Control.
    /// </summary>
    public bool IsMyTurn()
    {
        if (IsPlayer1 && RoundState == RoundState.Player1Control)
        {
            return true;
        }

        if (!IsPlayer1 && RoundState == RoundState.Player2Control)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A coroutine for the local end-turn button. It runs the local attack if the player is ready,
    /// then end-of-round effects, a 2-second pause, and the hand-over of control.
    /// </summary>
    public IEnumerator AttackOrEndTurn()
    {
        GameLogger.Log("AttackOrEndTurn started for player: " + PlayerSelf.PlayerName + ", in round: " + RoundState);
        if (Attacking)
        {
            yield break;
        }

        // The drag phase ends here, so cards can no longer be placed while the attack resolves.
        IsCardsDragPhase = false;
        if (PlayerSelf.IsReadyToAttack)
        {
            // The opponent is told about the attack before it runs locally. The coroutine then
            // waits for the whole attack to finish.
            _listener.SendAttackForOpponent();
            yield return MainController.StartPersonalCoroutine(AttackForPlayer(PlayerSelf));
        }

        if (GameOver)
        {
            yield break;
        }

        // End-round triggers tick card durations down before control passes. The new state is
        // applied locally first and only then sent through the listener.
        TriggerEndRoundForPlayer(PlayerSelf);
        var state = RoundState == RoundState.Player1Control ? RoundState.Player2Control : RoundState.Player1Control;
        yield return new WaitForSeconds(2f);
        RoundChange(state);
        _listener.SendRoundChange(state);
        _listener.UpdateTurnButton();
    }

    /// <summary>
    /// Starts the turn of whichever side now has control. Per-turn references are cleared so no
    /// stale card carries over into the next turn.
    /// </summary>
    public void RoundChange(RoundState newState)
    {
        if (RoundState == newState)
        {
            GameLogger.Log("RoundChange. RoundState already is " + newState + ". Ignore!");
            return;
        }

        RoundState = newState;
        GameLogger.Log(string.Format("------------------- Round changed to {0}, IsMyTurn={1} -------------------",
            RoundState, IsMyTurn()));

        CurrentAttackingCard = null;
        CurrentCardFilter = null;
        CardForCast = null;
        DestroyedCard = null;
        if (IsMyTurn())
        {
            PlayerSelf.StartTurn(false);
            _listener.UpdateTurnButton();
            // On the local turn, one card is drawn free of power-point cost, and start-round
            // triggers run after it.
            DrawCardForPlayerWithCost(PlayerSelf, false);
            TriggerStartRoundForPlayer(PlayerSelf);
            _listener.UpdateTurnButton();
            IsCardsDragPhase = true;
        }
        else
        {
            // When the AI gets control it starts its turn and its coroutine.
            // TriggerStartRoundForPlayer is not called on that path.
            if (AiPlayer != null && PlayerOpponent.IsTheAI)
            {
                PlayerOpponent.StartTurn(false);
                MainController.StartPersonalCoroutine(AiPlayer.StartAiTurn());
            }
            else
            {
                PlayerOpponent.StartTurn(false);
                TriggerStartRoundForPlayer(PlayerOpponent);
            }
        }
    }

    /// <summary>
    /// Animations are stopped on every call, even repeated ones, but only the first call records a
    /// result and notifies the listener. Any reason other than Win or Lose sends null battle info.
    /// </summary>
    public void EndScene(EndReason reason)
    {
        AnimationController.Instance.StopAllAnimations();
        if (GameOver)
        {
            return;
        }
        GameLogger.LogWarning("GAME ENDED!!!");
        GameOver = true;
        Dictionary<string, object> battleInfo = null;
        if (reason == EndReason.Win)
        {
            battleInfo = PlayerSelf.RecordWinAgainstOpponent();
        }

        if (reason == EndReason.Lose)
        {
            battleInfo = PlayerSelf.RecordLossAgainstOpponent();
        }

        _listener.FinishGame(battleInfo);
    }

    /// <summary>
    /// Called when a card's duration reaches 0. A card whose trigger is DurationExpired and that
    /// has no trigger compare functions fires one last time before it leaves the board.
    /// </summary>
    public void ExpireCard(GameCard card)
    {
        GameLogger.Log(string.Format("Expired {0} duration 0", card.Name));
        if (card.Trigger == GameTrigger.DurationExpired && card.TriggerCompareFunction.Count == 0)
        {
            GameLogger.Log(string.Format("{0} triggered on duration", card.Duration));
            ActionCard(card);
        }

        // Powers go through Remove, which raises Destroyed for powers, because Destroy returns
        // immediately for them.
        if (card.IsPower)
        {
            Remove(card);
        }
        else
        {
            Destroy(card);
        }
    }

    /// <summary>
    /// Rebuilds all continuous effects in three passes. Each pass reads the boards afresh, because
    /// expiring or destroying a card can change them. With cost set, every board card first loses
    /// one duration, and cards that reach 0 expire.
    /// </summary>
    public void ResetContinuousAbilitiesWithCost(bool cost)
    {
        if (GameOver)
        {
            return;
        }

        var cards = AllCardsOnBothBoards();
        foreach (var card in cards)
        {
            card.ResetContinuous();
            card.IsUnderCombatAttack = false;
            if (cost)
            {
                card.IncrementDuration(-1);
                if (card.Duration == 0)
                {
                    ExpireCard(card);
                }
            }
        }

        // Player-level continuous effects are cleared as well, and then every Continuous card
        // reapplies its effect from a clean state.
        PlayerSelf.ResetContinuous();
        PlayerSelf.Opponent.ResetContinuous();
        cards = AllCardsOnBothBoards();
        foreach (var card in cards)
        {
            if (card.Trigger == GameTrigger.Continuous)
            {
                ActionCard(card);
            }
        }

        // Health is checked only after continuous modifiers are back in place, so a card kept
        // alive by an aura survives.
        cards = AllCardsOnBothBoards();
        foreach (var card in cards)
        {
            CheckSurvival(card);
        }
    }

    /// <summary>
    /// Does nothing during an attack; AfterAttackForPlayer calls it again once Attacking is false.
    /// Self is checked first, so if both lives are 0 or less the result is Lose.
    /// </summary>
    public void CheckForWin()
    {
        if (Attacking || GameOver)
        {
            return;
        }

        if (PlayerSelf.Life <= 0)
        {
            EndScene(EndReason.Lose);
        }
        else if (PlayerSelf.Opponent.Life <= 0)
        {
            EndScene(EndReason.Win);
        }
    }

    /// <summary>
    /// Only cards whose type sorts below CardType.Action die when their health is 0 or less. The
    /// current attacking card is exempt until a later check.
    /// </summary>
    public void CheckSurvival(GameCard card)
    {
        if (card == CurrentAttackingCard)
        {
            return;
        }

        if (card.TypeOfCard < CardType.Action && card.Health <= 0)
        {
            Destroy(card);
        }
    }

    /// <summary>
    /// The card is moved to the discard pile in the model right away. The discard pile is only
    /// marked changed when the destroy animation completes.
    /// </summary>
    public void MoveCardToDiscardPile(GameCard card, bool runAnimationInCurrentQueue = false)
    {
        card.MoveToDiscardPile();
        var damageEffect = new AnimationEffect()
        {
            TypeOfAnimation = AnimationType.AnimateDestroyCard,
            AnimationName = card.ReceivedAnimation,
            VictimOfAnimation = card,
            AnimationCompleteAction = () => { card.Player.MarkDPAsChanged(); }
        };

        if (!runAnimationInCurrentQueue)
        {
            AnimationController.Instance.AddNewAnimationEffect(damageEffect);
        }
        else
        {
            // With runAnimationInCurrentQueue set, the effect joins the running queue, and the
            // queue is restarted if it had already finished.
            AnimationController.Instance.CurrentRunningQueue.AddEffect(damageEffect);
            if (AnimationController.Instance.IsAnimationsFinished)
            {
                AnimationController.Instance.StartAnimations();
            }
        }

        AnimationController.Instance.StartAnimations();
    }

    /// <summary>
    /// A null card only logs. Powers are ignored here and are handled by Remove.
    /// </summary>
    public void Destroy(GameCard card, bool runAnimationInCurrentQueue = false)
    {
        if (card == null)
        {
            GameLogger.LogError("Error: Destroy passed null");
            return;
        }

        if (card.IsPower)
        {
            return;
        }

        // LastSlotBeforeDP is filled only while the card still sits in a slot, and it is cleared
        // again at the end, so only trigger handlers that run during this call can see it.
        if (card.Container is GameSlot)
        {
            card.LastSlotBeforeDP = card.Container;
        }
        else
        {
            card.LastSlotBeforeDP = null;
        }

        DestroyedCard = card;
        if (card.IsUnderCombatAttack)
        {
            TriggerEvent(GameTrigger.CombatDestroyed, card, null);
            card.IsUnderCombatAttack = false;
        }

        // Set again because the CombatDestroyed handlers can destroy other cards, and each nested
        // Destroy overwrites DestroyedCard.
        DestroyedCard = card;
        TriggerEvent(GameTrigger.Destroyed, card, card.Player);
        // A Destroyed handler may have returned the card to hand or deck. In that case it is not
        // discarded.
        if (!card.Player.Hand.ContainsCard(card) && !card.Player.Deck.ContainsCard(card))
        {
            MoveCardToDiscardPile(card, runAnimationInCurrentQueue);
        }

        card.LastSlotBeforeDP = null;
    }

    /// <summary>
    /// Logs whose card it is, then sends it to the discard pile with the destroy animation.
    /// </summary>
    public void Discard(GameCard card)
    {
        if (card == null)
        {
            GameLogger.LogError("Error: Discard passed null");
            return;
        }

        GameLogger.Log(string.Format("{0} is for opponent: {1}", card, card.Player == PlayerOpponent ? "yes" : "no"));
        MoveCardToDiscardPile(card);
    }

    /// <summary>
    /// Takes the card out of its container with a remove animation and fires no triggers.
    /// </summary>
    public void RemoveCard(GameCard card)
    {
        card.Container.RemoveCard(card);
        var animEffect = new AnimationEffect()
        {
            VictimOfAnimation = card,
            TypeOfAnimation = AnimationType.AnimateRemove
        };
        AnimationController.Instance.AddNewAnimationEffect(animEffect);
    }

    /// <summary>
    /// Like RemoveCard, except that a removed power also sets DestroyedCard and raises Destroyed
    /// for its owner.
    /// </summary>
    public void Remove(GameCard card)
    {
        card.Container.RemoveCard(card);
        var animEffect = new AnimationEffect()
        {
            VictimOfAnimation = card,
            TypeOfAnimation = AnimationType.AnimateRemove
        };
        AnimationController.Instance.AddNewAnimationEffect(animEffect);
        if (card.IsPower)
        {
            DestroyedCard = card;
            TriggerEvent(GameTrigger.Destroyed, card, card.Player);
        }
    }

    /// <summary>
    /// An empty selector list returns the input list itself, not a copy. Otherwise each selector
    /// runs on the result of the one before it, in list order.
    /// </summary>
    public List<GameCard> CardsFromUsedPrimaryCompares(List<GameCard> cards, List<BaseSelector> compares)
    {
        if (compares.Count == 0)
        {
            return cards;
        }

        // we are copying because filters mutate the collection
        var res = new List<GameCard>(cards);
        foreach (var p in compares)
        {
            res = primaryCompares.RunCompareFunction(p.SelectorName, res);
        }

        return res;
    }

    /// <summary>
    /// Keeps cards that pass any of the OR selectors against CurrentCardFilter. An empty selector
    /// list returns the input list itself.
    /// </summary>
    public List<GameCard> CardsFromUsedORCompares(List<GameCard> cards, List<BaseSelector> orCompares)
    {
        if (orCompares.Count == 0)
        {
            return cards;
        }

        var res = new List<GameCard>();
        res.AddRange(cards.Where(c => c.FilterORAgainstCard(CurrentCardFilter, orCompares)));
        return res;
    }

    /// <summary>
    /// Keeps cards that pass all of the AND selectors against CurrentCardFilter. An empty selector
    /// list returns the input list itself.
    /// </summary>
    public List<GameCard> CardsFromUsedANDCompares(List<GameCard> cards, List<BaseSelector> andCompares)
    {
        if (andCompares.Count == 0)
        {
            return cards;
        }

        var res = new List<GameCard>();
        res.AddRange(cards.Where(c => c.FilterANDAgainstCard(CurrentCardFilter, andCompares)));
        return res;
    }

    /// <summary>
    /// primaryOrSec true picks the primary filter sets and false picks the secondary ones. The
    /// filters run in the order OR, then AND, then named selectors, and each one narrows the
    /// previous result.
    /// </summary>
    public List<GameCard> FilterCard(GameCard thisCard, List<GameCard> cards, bool primaryOrSec)
    {
        var or = !primaryOrSec ? thisCard.SecondaryFilterOr : thisCard.PrimaryFilterOr;
        var and = !primaryOrSec ? thisCard.SecondaryFilterAnd : thisCard.PrimaryFilterAnd;
        var preds = !primaryOrSec ? thisCard.SecondaryCompareFunction : thisCard.PrimaryCompareFunction;
        // Has to be set before the OR and AND steps, since their lambdas read it. It stays set
        // after this method returns.
        CurrentCardFilter = thisCard;
        var orFiltered = CardsFromUsedORCompares(cards, or);
        var andFiltered = CardsFromUsedANDCompares(orFiltered, and);
        return CardsFromUsedPrimaryCompares(andFiltered, preds);
    }

    private List<GameCard> FilterPrimariesOfCard(GameCard card, List<GameCard> allCards)
    {
        return FilterCard(card, allCards, true);
    }

    /// <summary>
    /// Resolves each primary target type from the card owner's side. It is true only when one of
    /// those types resolves to a GameBoard on the same side as the slot.
    /// </summary>
    private bool IsSlotOnPrimaryTargetBoard(GameSlot slot, GameCard card)
    {
        var invertedOwnership = card.Player != PlayerSelf;
        var primaryPassing = false;
        foreach (var type in card.PrimaryTargetType)
        {
            var board = (GameCardContainer)GetContainer(type, invertedOwnership);
            if (board is GameBoard && (board as GameBoard).MatchesSideOfSlot(slot))
            {
                primaryPassing = true;
                break;
            }
        }

        return primaryPassing;
    }

    /// <summary>
    /// Turns a selector string into a player or a container. Whether it means the opponent depends
    /// on "Enemy" XOR invertedOwnership: an opponent-owned card targeting "EnemyBoard" gets
    /// PlayerSelf's board.
    /// </summary>
    private object GetContainer(string containerSelector, bool invertedOwnership)
    {
        if (containerSelector.Equals("BothBoards"))
        {
            return BothBoards();
        }

        object forPlayer = null;
        var hasEnemy = containerSelector.Contains("Enemy");
        if (hasEnemy && !invertedOwnership || !hasEnemy && invertedOwnership != false)
        {
            forPlayer = PlayerSelf.Opponent;
        }
        else
        {
            forPlayer = PlayerSelf;
        }

        // The keywords are tested in the order Board, Hand, DiscardPile, Deck. A selector that
        // only says "Player" returns the GamePlayer itself, and an unknown selector logs an error
        // and also returns the player.
        if (containerSelector.Contains("Board"))
        {
            forPlayer = (forPlayer as GamePlayer).Board;
        }
        else if (containerSelector.Contains("Hand"))
        {
            forPlayer = (forPlayer as GamePlayer).Hand;
        }
        else if (containerSelector.Contains("DiscardPile"))
        {
            forPlayer = (forPlayer as GamePlayer).DiscardPile;
        }
        else if (containerSelector.Contains("Deck"))
        {
            forPlayer = (forPlayer as GamePlayer).Deck;
        }
        else if (!containerSelector.Contains("Player"))
        {
            GameLogger.LogError("Select container error - Can't process " + containerSelector);
        }

        return forPlayer;
    }

    /// <summary>
    /// Builds a new holder each call with self's board cards first and then the opponent's.
    /// </summary>
    private GameCardHolder BothBoards()
    {
        var ch = new GameCardHolder();
        var allCards = new List<GameCard>(PlayerSelf.Board.Cards);
        allCards.AddRange(PlayerOpponent.Board.Cards);
        foreach (var c in allCards)
        {
            ch.AddCard(c);
        }

        return ch;
    }

    /// <summary>
    /// A card with a primary AND path takes its candidates from its owner's cards on the slot's
    /// path index. Otherwise the slot has to be on a primary target board, and the candidates are
    /// the slot's cards.
    /// </summary>
    public List<GameCard> ViableTargetsForCard(GameCard card, GameSlot slot)
    {
        if (card.HasPrimaryANDFilterPath)
        {
            var allCards = card.Player.AllCardsForPathIndex(slot.SlotIndex);
            return FilterPrimariesOfCard(card, allCards);
        }

        if (!IsSlotOnPrimaryTargetBoard(slot, card))
        {
            return new List<GameCard>(0);
        }

        return FilterPrimariesOfCard(card, new List<GameCard>(slot.Cards));
    }

    #endregion

    #region PrivatesSpells

    /// <summary>
    /// Spells with auto targeting can always be cast. Selected targeting needs an occupied slot and
    /// at least one viable target. The attack path is set as a side effect even when the check
    /// fails.
    /// </summary>
    private bool CanCastSpell(GameCard cardSpell, GameSlot slot)
    {
        if (cardSpell.HasPrimaryTargetingAuto)
        {
            return true;
        }

        if (!cardSpell.HasPrimaryTargetingSelected)
        {
            GameLogger.LogError(string.Format("Card {0} has Unknown primary targeting method of {1}", cardSpell,
                cardSpell.PrimaryTargetingMethod));
            return false;
        }

        if (slot.Card == null)
        {
            return false;
        }

        cardSpell.SetCardAttackPath(slot.SlotIndex);
        var viable = ViableTargetsForCard(cardSpell, slot);
        return viable.Count > 0;
    }

    private void CastSpellCard(GameCard cardSpell, GameSlot slot)
    {
        // The use count is kept only for the local player's copies of this card name.
        if (cardSpell.Name.Equals("Monster Extinct") && cardSpell.Player == PlayerSelf)
        {
            cardSpell.Player.IncreaseMonsterExtinctUseCount();
        }

        if (cardSpell.HasPrimaryTargetingAuto)
        {
            ActionCard(cardSpell);
        }
        else
        {
            ProcessAllEffectsOf(cardSpell, slot);
        }
    }

    #endregion

    #region Publics2

    /// <summary>
    /// A ready elusive card that is already on the board skips the cost check when it moves.
    /// Actions are checked as spells. The unique-card rule applies only to cards coming onto the
    /// board from elsewhere.
    /// </summary>
    public bool CanPlaceCard(GameCard card, GameSlot slot)
    {
        if (!card.IsReadyElusiveOnBoard && card.Player.PowerPoints < card.CastCost)
        {
            return false;
        }

        if (card.IsAction)
        {
            return CanCastSpell(card, slot);
        }

        if (!slot.CanReceiveCard(card))
        {
            return false;
        }

        if (!card.IsOnTheBoard && card.Player.Board.AlreadyContainsUniqueCard(card))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The order matters: stats, cost, CardForCast, then the counter check. The cost is paid even
    /// when the card ends up countered.
    /// </summary>
    public void CastCard(GameCard card, GameSlot inSlot, GamePlayer inBoardForPlayer)
    {
        GameLogger.Log(string.Format("Casting {0} to slot {1} on the side of {2}", card, inSlot, inBoardForPlayer));
        if (card.Player == PlayerSelf)
        {
            PlayerSelf.IncreasePlayedCardsCount(card.TypeOfCard);
        }

        card.Player.SetPowerPoints(card.Player.PowerPoints - card.CastCost);
        CardForCast = card;
        var counterCard = OpponentCardThatWillCounterCard(card);
        if (counterCard != null)
        {
            GameLogger.Log(string.Format("{0} countered by {1}", card, counterCard));
            // Counter-and-keep sends the cast card to the opponent's hand and discards only the
            // counter. A plain counter discards both cards, each with its optional animation.
            if (counterCard.HasPrimaryEffectCounterAndKeep)
            {
                AudioController.Instance.PlayEffectSound("counterAndKeep");
                if (!string.IsNullOrEmpty(counterCard.Animation))
                {
                    card.ReceivedAnimation = counterCard.Animation;
                }

                effectFuncs.RunCardEffectFunction("moveToOpponentHand", card);
                Discard(counterCard);
            }
            else
            {
                AudioController.Instance.PlayEffectSound("counter");
                if (!string.IsNullOrEmpty(counterCard.Animation))
                {
                    card.ReceivedAnimation = counterCard.Animation;
                    AddAnimationEffectForCard(card, null);
                }

                Discard(card);
                if (!string.IsNullOrEmpty(counterCard.AnimationSelf))
                {
                    counterCard.ReceivedAnimation = counterCard.AnimationSelf;
                    AddAnimationEffectForCard(counterCard, null);
                }

                Discard(counterCard);
            }

            return;
        }

        card.PlayCastSound();
        CurrentAttackingCard = card;
        // An action card leaves its container right away and only reaches the discard pile when
        // its move animation completes. Its effects and cast triggers run in the meantime.
        if (card.IsAction)
        {
            var moveAnimationEffect = new AnimationEffect
            {
                TypeOfAnimation = AnimationType.AnimateToBoard,
                VictimOfAnimation = card,
                MoveFrom = card.Container as GameCardContainer,
                MoveTo = inSlot,
                AnimationCompleteAction = () => { MoveCardToDiscardPile(card); }
            };

            AnimationController.Instance.AddNewAnimationEffect(moveAnimationEffect);
            card.Container.RemoveCard(card);
            CastSpellCard(card, inSlot);
            TriggerOnCastOfCard(card);
            return;
        }

        // A card already in the target slot is discarded, so the new card replaces it.
        if (inSlot.Card != null)
        {
            Discard(inSlot.Card);
        }

        card.MoveFromHandToSlot(inSlot);
        // Cast triggers run here only for the local player's non-action cards.
        if (card.Player == PlayerSelf)
        {
            TriggerOnCastOfCard(card);
        }
    }

    /// <summary>
    /// Requires enough power points, a ready card and an Activated trigger. Selected targeting
    /// passes when the card has a filter path or when any primary target container holds at least
    /// one viable card.
    /// </summary>
    public bool CanActivate(GameCard card)
    {
        if (card.AbilityCost > card.Player.PowerPoints || !card.Ready)
        {
            return false;
        }

        if (card.Trigger != GameTrigger.Activated)
        {
            return false;
        }

        if (card.HasPrimaryTargetingAuto)
        {
            return true;
        }

        if (card.HasPrimaryTargetingSelected)
        {
            if (card.HasPrimaryFilterPath)
            {
                return true;
            }

            var invertedOwnership = card.Player != PlayerSelf;
            foreach (var type in card.PrimaryTargetType)
            {
                var board = (GameCardContainer)GetContainer(type, invertedOwnership);
                var viable = FilterPrimariesOfCard(card, board.Cards.ToList());
                if (viable.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Pays the ability cost, exhausts the card and runs its effects, then rebuilds continuous
    /// abilities without spending duration.
    /// </summary>
    public void ActivateCard(GameCard card)
    {
        card.Player.SetPowerPoints(card.Player.PowerPoints - card.AbilityCost);
        card.SetReady(false);
        ActionCard(card);
        ResetContinuousAbilitiesWithCost(false);
    }

    /// <summary>
    /// A card with a filter path is always allowed. Otherwise the slot has to hold a card and there
    /// has to be at least one viable target.
    /// </summary>
    public bool CanTargetPrimariesForCard(GameCard card, GameSlot slot)
    {
        if (card.HasPrimaryFilterPath)
        {
            return true;
        }

        if (slot.Card == null)
        {
            return false;
        }

        var viable = ViableTargetsForCard(card, slot);
        return viable.Count > 0;
    }

    /// <summary>
    /// Pays and exhausts like ActivateCard, but applies the effects only to the targets chosen at
    /// the slot.
    /// </summary>
    public void TargetCard(GameCard card, GameSlot slot)
    {
        card.Player.SetPowerPoints(card.Player.PowerPoints - card.AbilityCost);
        card.SetReady(false);
        ProcessAllEffectsOf(card, slot);
    }

    #endregion

    #region PrivatesAttack

    /// <summary>
    /// Maps 0 to 9 onto effect names; for example 3 gives "threeDamage". Values above 9 are capped,
    /// so 12 gives "nineDamage". A negative value would throw IndexOutOfRangeException.
    /// </summary>
    public string FuncNameForDamage(int damage)
    {
        string[] nums = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
        if (damage > 9)
        {
            GameLogger.LogWarning("Error: we capped max damage at 9, wanted to do: " + damage);
            damage = 9;
        }

        return string.Format("{0}Damage", nums[damage]);
    }

    /// <summary>
    /// Returns an empty string for 0 or less. Otherwise it picks "Claw" or "Slice" with even odds
    /// and caps the suffix at 3, so damage 2 gives "Claw2" or "Slice2" and damage 5 gives "Claw3"
    /// or "Slice3".
    /// </summary>
    private string AnimationNameForDamage(int damage)
    {
        if (damage <= 0)
        {
            GameLogger.LogWarning("Error: animationNameForDamage passed an invalid amount: " + damage);
            return string.Empty;
        }

        var res = "Claw";
        var rand = UnityEngine.Random.Range(0, 2);
        if (rand > 0)
        {
            res = "Slice";
        }

        if (damage > 3)
        {
            return res + "3";
        }

        return res + damage;
    }

    /// <summary>
    /// Resolves one attacker against the card in the opposite slot. An empty slot means the
    /// opposing player is hit and the attacker is exhausted.
    /// </summary>
    private void AttackWithCard(GameCard card)
    {
        if (card.UnableToAttack)
        {
            GameLogger.Log(string.Format("{0} is affected by continious ability unable to attack", card.Name));
            return;
        }

        if (!card.Ready)
        {
            GameLogger.Log(string.Format("{0} is exhausted", card.Name));
            return;
        }

        var opponent = card.Player.Opponent;
        var opposingSlot = opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
        var attackedCard = opposingSlot.Card;
        GameLogger.Log(string.Format("{0} is attacking {1}", card, opposingSlot));
        CurrentAttackingCard = card;
        if (attackedCard == null)
        {
            opponent.AttackedByCard(card);
            card.SetReady(false);
            return;
        }

        // An unblockable card hits the player even when the slot is blocked. This path does not
        // exhaust the attacker.
        if (card.Unblockable)
        {
            GameLogger.Log(string.Format("{0} is currently unblockable - attacking player", card));
            opponent.AttackedByCard(card);
            return;
        }

        // Equal strengths end the fight with no damage, and only the attacker is exhausted.
        var strengthDifference = Mathf.Abs(card.Strength - attackedCard.Strength);
        if (strengthDifference == 0)
        {
            GameLogger.Log(string.Format("Strengths are even"));
            card.SetReady(false);
            return;
        }

        // Whichever card is stronger deals the difference, whichever side it is on. Attacker 5
        // against blocker 3 runs "twoDamage" on the blocker; attacker 2 against blocker 6 runs
        // "fourDamage" on the attacker.
        var attackingCard = card.Strength <= attackedCard.Strength ? attackedCard : card;
        var victim = card.Strength <= attackedCard.Strength ? card : attackedCard;
        // A combat-immune victim takes nothing. Only a plain action animation plays, and when it
        // completes the attacker is exhausted.
        if (victim.IsCombatImmune)
        {
            var combatImmuneEffect = new AnimationEffect()
            {
                TypeOfAnimation = AnimationType.AnimateAction,
                AnimationCompleteAction = () => { card.SetReady(false); }
            };
            AnimationController.Instance.AddNewAnimationEffect(combatImmuneEffect);
            return;
        }

        var thrustAnimEffect = new AnimationEffect
        {
            TypeOfAnimation = AnimationType.AnimateCardThrust,
            VictimOfAnimation = attackingCard,
            AnimationCompleteAction = () => { card.SetReady(false); }
        };
        AnimationController.Instance.AddNewAnimationEffect(thrustAnimEffect);

        // The stronger card becomes CurrentAttackingCard, so CheckSurvival skips it and the damage
        // is attributed to it.
        CurrentAttackingCard = attackingCard;
        victim.IsUnderCombatAttack = true;
        victim.ReceivedAnimation = attackingCard.AnimationMelee;
        effectFuncs.RunCardEffectFunction(FuncNameForDamage(strengthDifference), victim);
        TriggerEvent(GameTrigger.TakingCombatDamage, victim, victim.Player);
        // The victim's melee animation is cleared only after the last queue finishes, so the
        // damage animation can still use it.
        AnimationController.Instance.LastAnimationsQueue.AddFinishQueueAction(() =>
        {
            victim.ReceivedAnimation = string.Empty;
        });
    }

    /// <summary>
    /// Runs at most once per turn. Each ready front-row card attacks in slot order with its own
    /// animation queue. After every slot the coroutine waits for animations, and it stops early if
    /// the game ended.
    /// </summary>
    public IEnumerator AttackForPlayer(GamePlayer player)
    {
        if (player.HasAttackedThisTurn || GameOver)
        {
            yield break;
        }

        Attacking = true;
        GameLogger.Log("Attack for " + player);
        AnimationController.Instance.IsAttackPhase = true;
        foreach (GameSlot slot in player.Board.FrontRow)
        {
            if (slot.IsCardReadyToAttack)
            {
                AnimationController.Instance.AddNewAnimationsQueue(new AnimationsQueue());
                AttackWithCard(slot.Card);
                AnimationController.Instance.StartAnimations();
            }

            yield return MainController.StartPersonalCoroutine(AnimationController.Instance.WaitForAnimations());

            if (GameOver)
            {
                break;
            }
        }

        // Runs even after an early stop, so Attacking is always cleared and HasAttackedThisTurn is
        // always set.
        AfterAttackForPlayer(player);
        AnimationController.Instance.IsAttackPhase = false;
    }

    /// <summary>
    /// Polls every 0.3 seconds until the animation controller reports that it has finished.
    /// </summary>
    public IEnumerator WaitForAnimations()
    {
        while (!AnimationController.Instance.IsAnimationsFinished)
        {
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void AfterAttackForPlayer(GamePlayer player)
    {
        ResetContinuousAbilitiesWithCost(false);
        // Attacking is cleared before CheckForWin, which does nothing while Attacking is still
        // true.
        Attacking = false;
        player.HasAttackedThisTurn = true;
        _listener.UpdateTurnButton();
        CheckForWin();
    }

    #endregion

    #region PrivatesTriggers

    /// <summary>
    /// Returns a new list each call, self's board cards first. Callers can therefore change the
    /// boards while they loop over it.
    /// </summary>
    public List<GameCard> AllCardsOnBothBoards()
    {
        var res = new List<GameCard>();
        res.AddRange(PlayerSelf.Board.Cards);
        res.AddRange(PlayerSelf.Opponent.Board.Cards);
        return res;
    }

    public List<GameCard> AllForcesCardsOnBothBoards()
    {
        var res = new List<GameCard>();
        res.AddRange(PlayerSelf.Board.AllFrontRowCards());
        res.AddRange(PlayerSelf.Opponent.Board.AllFrontRowCards());
        return res;
    }

    /// <summary>
    /// Collects cards that have this trigger, react to other cards, and whose trigger compare
    /// functions the triggering card satisfies. Each match keeps a TriggeringCard reference until
    /// someone clears it.
    /// </summary>
    private List<GameCard> CardsFromTrigger(IEnumerable<GameCard> cards, GameTrigger trigger, GameCard card)
    {
        var res = new List<GameCard>();
        foreach (var reactingCard in cards)
        {
            if (reactingCard.Trigger != trigger)
            {
                continue;
            }

            if (!reactingCard.ShouldTriggerForOthers)
            {
                continue;
            }

            if (card.IsMatchingAllTriggerCompareFunctionsOfCard(reactingCard))
            {
                res.Add(reactingCard);
                reactingCard.TriggeringCard = card;
            }
        }

        return res;
    }

    /// <summary>
    /// Returns the first Cast-trigger card on the opponent's board that both matches the cast card
    /// and has a countering effect. Every other matching Cast card still has TriggeringCard set.
    /// </summary>
    private GameCard OpponentCardThatWillCounterCard(GameCard card)
    {
        var player = card.Player.Opponent;
        var casts = CardsFromTrigger(player.Board.Cards, GameTrigger.Cast, card);
        return casts.FirstOrDefault(c => c.HasPrimaryEffectCountering || c.HasPrimaryEffectCounterAndKeep);
    }

    public void TriggerEvent(GameTrigger trigger, GameCard triggerCard, GamePlayer triggerPlayer)
    {
        switch (trigger)
        {
            case GameTrigger.DamagingOpponent:
            {
                // Nothing happens without a source card or when the damaged player owns that card.
                if (triggerCard == null || triggerPlayer == triggerCard.Player)
                {
                    return;
                }

                // A source card with the DamagingOpponent trigger fires alone. Otherwise every
                // matching reactor on its owner's board fires.
                if (triggerCard.Trigger == trigger)
                {
                    GameLogger.Log(string.Format("{0} triggering on DamagingOpponent", triggerCard));
                    ActionCard(triggerCard);
                }
                else
                {
                    var cardsForDamagingOpponent = CardsFromTrigger(triggerCard.Player.Board.Cards, trigger, triggerCard);
                    ActionTheseCardsWithoutDelays(cardsForDamagingOpponent);
                }

                CheckForWin();
                break;
            }
            case GameTrigger.DamagingSelf:
            {
                // Each card on the damaged player's board with this trigger fires and is
                // exhausted, but only if the player passes that card's compare functions.
                foreach (var card in triggerPlayer.Board.Cards)
                {
                    if (card.Trigger == trigger && triggerPlayer.IsPassingCompareFunction(card.TriggerCompareFunction))
                    {
                        GameLogger.Log(string.Format("{0} triggered by player {1} receiving damage", card.Name,
                            triggerPlayer));
                        ActionCard(card);
                        card.SetReady(false);
                    }
                }

                CheckForWin();
                break;
            }
            case GameTrigger.Destroyed:
            case GameTrigger.CombatDestroyed:
            {
                GameCard selfTriggeredCard = null;
                var savedAttackingCard = CurrentAttackingCard;
                // A destroyed card that has this trigger and no compare functions acts on its own
                // destruction. It is added to the list last, so it acts after the other reactors.
                if (triggerCard.Trigger == trigger)
                {
                    if (triggerCard.TriggerCompareFunction.Count == 0)
                    {
                        GameLogger.Log(string.Format("{0} triggered on being destroyed", triggerCard.Name));
                        selfTriggeredCard = triggerCard;
                    }
                }
                else
                {
                    DestroyedCard = triggerCard;
                }

                CurrentAttackingCard = savedAttackingCard;
                var destroyedCards = CardsFromTrigger(AllCardsOnBothBoards(), trigger, triggerCard);
                if (selfTriggeredCard != null)
                {
                    destroyedCards.Add(selfTriggeredCard);
                }

                ActionTheseCardsWithoutDelays(destroyedCards);
                break;
            }
            case GameTrigger.TakingDamage:
            {
                // Every card on both boards is a candidate, so damage to any card can set off
                // reactors on either side.
                var cardsToFilter = AllCardsOnBothBoards();
                GameLogger.Log("TRIGGER TakingDamage(onDamaged). Cards for filter: " +
                               GameTools.ToPrintString(cardsToFilter));
                var damagedCards = CardsFromTrigger(cardsToFilter, trigger, triggerCard);
                GameLogger.Log("TRIGGER TakingDamage(onDamaged). Filtered Cards: " +
                               GameTools.ToPrintString(damagedCards));
                ActionTheseCardsWithoutDelays(damagedCards);
                break;
            }
            case GameTrigger.TakingCombatDamage:
            {
                var cardsToFilter = AllCardsOnBothBoards();
                GameLogger.Log("TRIGGER TakingCombatDamage(onCombatDamaged). Cards for filter: " +
                               GameTools.ToPrintString(cardsToFilter));
                var damagedCards = CardsFromTrigger(cardsToFilter, trigger, triggerCard);
                GameLogger.Log("TRIGGER TakingCombatDamage(onCombatDamaged). Filtered Cards: " +
                               GameTools.ToPrintString(damagedCards));
                ActionTheseCardsWithoutDelays(damagedCards);
                break;
            }
            case GameTrigger.Continuous:
                // Continuous cards are run by ResetContinuousAbilitiesWithCost instead of here.
                GameLogger.Log(string.Format("Error: continuous card {0} should not trigger here", triggerCard));
                break;
            default:
                GameLogger.Log(string.Format("Error: Unhandled trigger: {0}, called with card: {1}", trigger,
                    triggerCard));
                break;
        }
    }

    /// <summary>
    /// Durations are ticked down before the EndRound cards act. Those cards then act one after
    /// another at 0.2, 0.4, 0.6 seconds and so on, after this method has returned.
    /// </summary>
    public void TriggerEndRoundForPlayer(GamePlayer player)
    {
        ResetContinuousAbilitiesWithCost(true);
        var cards = player.Board.Cards.Where(c => c.Trigger == GameTrigger.EndRound).ToList();
        GameLogger.Log(string.Format("{0}, triggering: {1}", player, GameTools.GetStringForList(cards)));
        ActionTheseCards(cards);
    }

    /// <summary>
    /// Start-round cards act at once, and then continuous abilities are rebuilt without spending
    /// duration.
    /// </summary>
    public void TriggerStartRoundForPlayer(GamePlayer player)
    {
        var cards = player.Board.Cards.Where(c => c.TriggersOnStartRound).ToList();
        ActionTheseCardsWithoutDelays(cards);
        ResetContinuousAbilitiesWithCost(false);
    }

    public void TriggerOnCastOfCard(GameCard card)
    {
        // The reactors are gathered before the cast card's own self-cast action, so they reflect
        // the board as it was at cast time.
        var trigCards = CardsFromTrigger(AllCardsOnBothBoards(), GameTrigger.Cast, card);
        if (card.ShouldTriggerAsSelfCast)
        {
            ActionCard(card);
        }

        ActionTheseCardsWithoutDelays(trigCards);
        TriggerMovementOfCard(card);
        // Only the Cast reactors have their TriggeringCard cleared. DestroyedCard is cleared after
        // the movement triggers have had a chance to see it.
        trigCards.ForEach(gameCard => gameCard.TriggeringCard = null);
        DestroyedCard = null;
    }

    /// <summary>
    /// Pays and fires an Activated card without running the targeting checks of CanActivate.
    /// </summary>
    public void TriggerActivatedCard(GameCard card)
    {
        if (card.Trigger == GameTrigger.Activated)
        {
            GameLogger.Log(string.Format("{0} triggers on activation", card));
            card.Player.SetPowerPoints(card.Player.PowerPoints - card.AbilityCost);
            ActionCard(card);
            card.SetReady(false);
        }
    }

    public void TriggerMovementOfCard(GameCard card)
    {
        var allCards = AllCardsOnBothBoards();
        // The destroyed card is no longer on either board, so it is added here so that it can
        // still react to this movement.
        if (DestroyedCard != null)
        {
            allCards.Add(DestroyedCard);
        }

        var moveTrigCards = CardsFromTrigger(allCards, GameTrigger.Movement, card);


        if (card.ShouldTriggerAfterSelfMoves)
        {
            ActionCard(card);
        }

        ActionTheseCardsWithoutDelays(moveTrigCards);
    }

    /// <summary>
    /// Runs the cards on this player's board that have the trigger, spaced 0.2 seconds apart.
    /// </summary>
    public void Trigger(GameTrigger trigger, GamePlayer player)
    {
        var cards = player.Board.Cards.Where(c => c.Trigger == trigger).ToList();
        ActionTheseCards(cards);
    }

    #endregion

    #region PrivatesPerformAction

    /// <summary>
    /// When the card has no received animation, the completion action runs immediately and
    /// synchronously. Otherwise the effect is queued and the action runs when it completes.
    /// </summary>
    public void AddAnimationEffectForCard(GameCard card, Action completeAction, string healthChange = "",
        string strengthChange = "", GameCardContainer playTarget = null)
    {
        if (string.IsNullOrEmpty(card.ReceivedAnimation))
        {
            if (completeAction != null)
            {
                completeAction();
            }

            return;
        }

        var animEffect = new AnimationEffect
        {
            AnimationName = card.ReceivedAnimation,
            VictimOfAnimation = card,
            TypeOfAnimation = AnimationType.AnimateEffect,
            HealthChange = healthChange,
            StrengthChange = strengthChange,
            MoveFrom = playTarget,
            AnimationCompleteAction = completeAction
        };
        AnimationController.Instance.AddNewAnimationEffect(animEffect);
        GameLogger.Log("Added animation effect: " + animEffect.AnimationName);
    }

    public void AddAnimationEffectForPlayer(GamePlayer target, GameCard effectCard, Action completeAction,
        string healthChange = "",
        string strengthChange = "")
    {
    }

    /// <summary>
    /// Needs CurrentAttackingCard to be set. A non-action source with a self animation plays it
    /// again for each effect.
    /// </summary>
    private void ProcessEffectsOnPlayer(List<Effect> effects, GamePlayer player)
    {
        foreach (var effect in effects)
        {
            if (!CurrentAttackingCard.IsAction && !string.IsNullOrEmpty(CurrentAttackingCard.AnimationSelf))
            {
                CurrentAttackingCard.ReceivedAnimation = CurrentAttackingCard.AnimationSelf;
                AddAnimationEffectForCard(CurrentAttackingCard, null);
            }

            effectFuncs.RunPlayerEffectFunction(effect.EffectSelector, player);
        }
    }

    /// <summary>
    /// Does nothing for an empty target list. For primary effects the source's self animation plays
    /// once before the targets are processed.
    /// </summary>
    private void ProcessEffectsOnCards(List<Effect> effects, List<GameCard> cards, bool primaryOrSec)
    {
        if (cards.Count == 0)
        {
            return;
        }

        if (primaryOrSec && !string.IsNullOrEmpty(CurrentAttackingCard.AnimationSelf))
        {
            CurrentAttackingCard.ReceivedAnimation = CurrentAttackingCard.AnimationSelf;
            AddAnimationEffectForCard(CurrentAttackingCard, null);
            CurrentAttackingCard.ReceivedAnimation = string.Empty;
        }

        // The source is captured once so that every target shows its animation, even if nested
        // triggers reassign CurrentAttackingCard.
        var cAttackCard = CurrentAttackingCard;
        // Animations are paused while the targets' effects are queued into one new queue. They are
        // then resumed together.
        AnimationController.Instance.PauseAnimations = true;
        AnimationController.Instance.AddNewAnimationsQueue(new AnimationsQueue());
        foreach (var card in cards)
        {
            if (CurrentAttackingCard != card)
            {
                card.ReceivedAnimation = cAttackCard.Animation;
            }

            foreach (var effect in effects)
            {
                GameLogger.Log(string.Format("Effect: {0} on card: {1}, with: {2}", effect.EffectSelector, card,
                    card.ReceivedAnimation));
                effectFuncs.RunCardEffectFunction(effect.EffectSelector, card);
            }

            // Received animations are reset per target so none leaks into later effects.
            card.ReceivedAnimation = string.Empty;
        }

        AnimationController.Instance.PauseAnimations = false;
        AnimationController.Instance.StartAnimations();
    }

    /// <summary>
    /// The path for selected targeting. Primary effects hit the viable cards at the slot and then
    /// secondary effects run. Nothing runs when there are no viable primary targets.
    /// </summary>
    private void ProcessAllEffectsOf(GameCard card, GameSlot slot)
    {
        CurrentAttackingCard = card;
        card.SetCardAttackPath(slot.SlotIndex);
        var viable = ViableTargetsForCard(card, slot);
        if (viable.Count == 0)
        {
            return;
        }

        ProcessEffectsOnCards(card.PrimaryEffects, viable, true);
        ActionForCard(card, false);
    }

    private void ActionForCard(GameCard card, bool primaryOrSec)
    {
        var targetTypes = !primaryOrSec ? card.SecondaryTargetType : card.PrimaryTargetType;
        var effects = !primaryOrSec ? card.SecondaryEffects : card.PrimaryEffects;
        var preds = !primaryOrSec ? card.SecondaryCompareFunction : card.PrimaryCompareFunction;
        // A card with no target types or no effects for this pass does nothing.
        if (targetTypes.Count == 0 || effects.Count == 0)
        {
            return;
        }

        CurrentAttackingCard = card;
        // Selectors are resolved from the owner's side, so "Enemy" always means the owner's
        // opponent.
        var invertedOwnership = card.Player != PlayerSelf;
        foreach (var type in targetTypes)
        {
            var forWhom = GetContainer(type, invertedOwnership);
            GameLogger.Log(string.Format("Action for card: {0}", card));
            if (forWhom is GamePlayer)
            {
                var player = forWhom as GamePlayer;
                if (player.IsPassingCompareFunction(preds))
                {
                    ProcessEffectsOnPlayer(effects, player);
                }
            }
            else if (forWhom is GameCardContainer)
            {
                var cards = FilterCard(card, (forWhom as GameCardContainer).Cards.ToList(), primaryOrSec);
                ProcessEffectsOnCards(effects, cards, primaryOrSec);
            }
            else
            {
                GameLogger.LogError("Error");
            }
        }

        // Edge cards are discarded after the primary pass only, never after the secondary pass.
        if (card.IsEdge)
        {
            if (primaryOrSec)
            {
                Discard(card);
            }
        }
    }

    /// <summary>
    /// Edge cards disable their trap first. hasSecondary is read before the primary pass runs. The
    /// shared references are cleared at the end, including after a nested call from inside another
    /// card's effects.
    /// </summary>
    public void ActionCard(GameCard card)
    {
        if (card.IsEdge)
        {
            card.DisableTrap();
        }

        var hasSecondary = card.SecondaryTargetType.Count > 0;
        ActionForCard(card, true);
        if (hasSecondary)
        {
            ActionForCard(card, false);
        }

        CurrentAttackingCard = null;
        CurrentCardFilter = null;
    }

    private void RefreshBoard()
    {
    }

    /// <summary>
    /// Each card acts from its own coroutine, 0.2 seconds after the one before, so they all act
    /// after this method has returned.
    /// </summary>
    private void ActionTheseCards(List<GameCard> cards)
    {
        var delay = 0.2f;
        foreach (var card in cards)
        {
            MainController.StartPersonalCoroutine(ActionCardAfterDelay(card, delay));
            delay += 0.2f;
        }
    }

    /// <summary>
    /// Cards act immediately in list order, and each one becomes CurrentAttackingCard before it
    /// runs.
    /// </summary>
    private void ActionTheseCardsWithoutDelays(List<GameCard> cards)
    {
        foreach (var card in cards)
        {
            CurrentAttackingCard = card;
            ActionCard(card);
        }
    }

    private IEnumerator ActionCardAfterDelay(GameCard card, float delay)
    {
        yield return new WaitForSeconds(delay);
        ActionCard(card);
    }

    /// <summary>
    /// Always resolves selectors with inverted ownership, whoever owns the card. Containers that
    /// resolve to null are skipped. The capacity of 20 is only an initial size.
    /// </summary>
    public List<GameCard> ViableTargetsForCard(GameCard card)
    {
        var res = new List<GameCard>(20);
        foreach (var type in card.PrimaryTargetType)
        {
            var board = (GameCardContainer)GetContainer(type, true);
            if (board == null)
            {
                continue;
            }

            res.AddRange(FilterPrimariesOfCard(card, board.Cards.ToList()));
        }

        return res;
    }

    #endregion
}
