/*
 * Runs the computer opponent's turn as a chain of Unity coroutines over the game engine.
 * StartAiTurn starts the turn by drawing or setting power, then runs the overridable
 * TurnWithDiscard step one or more times, attacks, checks for a win and hands control back.
 * Subclasses supply the decisions and use the protected helpers to pick cards by cost, cast them
 * through the animation queue and draw. After each step the turn waits until animations finish. An
 * abort flag set from outside stops the turn between steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AiPlayer
{
  protected IEngineListener _listener;

  protected bool _isAbortRequested;

  public GamePlayer Player { get; private set; }

  public GameEngine Engine { get; private set; }

  /// <summary>
  /// Always builds a LesserAiPlayer. Player and Engine have private setters, so this is where they
  /// are assigned.
  /// </summary>
  public static AiPlayer WithGamePlayer (GamePlayer player, GameEngine engine, IEngineListener listener)
  {
    AiPlayer newAiPlayer = new LesserAiPlayer();
    newAiPlayer.Player = player;
    newAiPlayer.Engine = engine;
    newAiPlayer._listener = listener;
    return newAiPlayer;
  }

  /// <summary>
  /// This only raises the flag. The running turn sees it at its next check, including inside
  /// WaitForAnimations, and stops without calling EndTurn.
  /// </summary>
  public void Abort()
  {
    _isAbortRequested = true;
  }

  protected virtual IEnumerator Turn ()
  {
    yield break;
  }

  protected virtual IEnumerator TurnWithDiscard ()
  {
    yield break;
  }

  protected void StartTurn()
  {
    // The player who went first does not draw on their first turn; their power is set to 3
    // instead.
    if (Player.StartedFirst && Player.Turns == 1)
    {
      Player.SetPowerPoints(3);
    }
    else
    {
      Engine.DrawForPlayer(Player);
    }
    Engine.TriggerStartRoundForPlayer(Player);
  }

  protected void EndTurn ()
  {
    Engine.TriggerEndRoundForPlayer(Player);
    Engine.RoundChange(RoundState.Player1Control);
    if (TutorialScreenView.Instance != null)
    {
      if (TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.AfterMavrosFirstTurn_NeedLongTap1 
            || TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.AfterMavrosFifthTurn_NeedLongTap2
            || TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.AfterMavrosSecondSixTurns_NeedLongTap3)
      {
        MainController.StartPersonalCoroutine(TutorialScreenView.Instance.ShowInfoDialogue());
      }

      if (TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.AfterTheNextMavrosTurn_AfterLongTap1)
      {
        MainController.StartPersonalCoroutine(TutorialScreenView.Instance.ShowDoubleTapOnCardTipCoroutine(1));
      }
    }
  }

  protected void DrawCard ()
  {
    if (Player.DisableDraw) {
      GameLogger.Log ("Draw cards is currently disabled by continuous ability");
      return;
    }
    // The draw cost is deducted and EnemyTapToDraw is fired only when DrawForPlayer returns 0.
    if (Engine.DrawForPlayer(Player) == 0) {
      Player.SetPowerPoints (Player.PowerPoints - GamePlayer.PowerPointsCostForCardDraw);
      Engine.Trigger(GameTrigger.EnemyTapToDraw, Engine.PlayerSelf);
    }
  }
  
  protected IEnumerator Attack () {
    yield return MainController.StartPersonalCoroutine(Engine.AttackForPlayer(Player));
  }
  
  protected IEnumerator CastCard (GameCard card, GameSlot slot)
  {
    GameLogger.Log(string.Format("AI is casting {0} to slot {1}", card, slot));
    
    AnimationEffect moveEffect = new AnimationEffect();
    moveEffect.TypeOfAnimation = AnimationType.AnimateToBoard;
    moveEffect.VictimOfAnimation = card;
    moveEffect.MoveFrom = card.Player.Hand;
    moveEffect.MoveTo = slot;
    // The engine-side cast runs only after the move-to-board animation completes. Action cards
    // skip the on-cast trigger, and cost-based continuous abilities are reset after the card
    // lands.
    moveEffect.AnimationCompleteAction = () => {
      Engine.CastCard (card, slot, Engine.PlayerOpponent);
      if (!card.IsAction) Engine.TriggerOnCastOfCard (card);
      Engine.ResetContinuousAbilitiesWithCost(false);
      card.AdjustReadyIfNeeded();
    };
    AnimationController.Instance.AddNewAnimationEffect(moveEffect);
    // Waits for the animation queue to drain, then one more second, so the caller resumes only
    // after the cast has taken effect.
    yield return MainController.StartPersonalCoroutine (WaitForAnimations ());
    yield return new WaitForSeconds (1f);
  }
  
  public void CastPowerCard (GameCard card)
  {
    var emptySlots = Player.Board.EmptyBackSlots();
    if (emptySlots.Count == 0)
      return;
    
    GameSlot slot = emptySlots[UnityEngine.Random.Range(0, emptySlots.Count)];
    if (slot == null)
      return;
    // The coroutine is started without being awaited, so this method returns before the card
    // reaches the board.
    MainController.StartPersonalCoroutine(CastCard(card, slot));
  }
  
  /// <summary>
  /// Returns the costliest card the player can afford, keeping the first of equal costs, or null if
  /// none is affordable. For example, with 4 power and costs 3, 5, 3, 4, it skips the 5 and returns
  /// the 4.
  /// </summary>
  protected GameCard MostExpensiveCardFrom (IEnumerable<GameCard> cards)
  {
    GameCard mostExpensiveCard = null;
    foreach (GameCard card in cards) {
      if (card.CastCost <= Player.PowerPoints) {
        if (mostExpensiveCard == null || mostExpensiveCard.CastCost < card.CastCost) {
          mostExpensiveCard = card;
        }
      }
    }
    
    return mostExpensiveCard;
  }

  protected GameCard LeastExpensiveCardFrom(IEnumerable<GameCard> cards)
  {
    IList<GameCard> list = cards as IList<GameCard> ?? cards.ToList();
    // The input needs at least one card because Last() is the starting candidate. Only strictly
    // cheaper cards replace it, so costs 2, 1, 1, 3 return the first 1.
    GameCard leastExpensiveCard = list.Last (); //important to set default value
    foreach (var card in list) {
        if (card.CastCost < leastExpensiveCard.CastCost) {
          leastExpensiveCard = card;
        }
    }
    return leastExpensiveCard;
  }

  protected IEnumerator CastMostExpensiveCardFrom (IEnumerable<GameCard> cards)
  {
    GameCard card = MostExpensiveCardFrom (cards);
    if (card != null) {
      GameSlot slot = Player.Board.RandomEmptySlotForCard(card);
      if (slot != null) {
        yield return MainController.StartPersonalCoroutine(CastCard(card, slot));
      }
    }
  }
  
  public IEnumerator StartAiTurn ()
  {
    yield return new WaitForSeconds(2f);

    if (TutorialScreenView.Instance != null)
    {
      if (TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.onMavrosToFirstAttack
        || TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.OnMavrosStartNextSix
        || TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.AfterPayToDraw_Blocker
        || TutorialScreenView.Instance.TutorialActionId == TutorialScreenView.TutorialTipIds.onMavrosToOpenMillPile)
      {
        yield return MainController.StartPersonalCoroutine(TutorialScreenView.Instance.ShowMavroMockeryDialogue());
      }
    }
    StartTurn ();
    yield return MainController.StartPersonalCoroutine (WaitForAnimations ());

    if (_isAbortRequested)
      yield break;
    // The step runs at least once. It repeats while the player can still pay for a draw and the
    // deck holds more than five cards.
    do
    {
      yield return MainController.StartPersonalCoroutine(TurnWithDiscard ());
      yield return MainController.StartPersonalCoroutine (WaitForAnimations ());
      if (_isAbortRequested)
        yield break;
    }
    while (Player.PowerPoints >= GamePlayer.PowerPointsCostForCardDraw && Player.Deck.Count > 5);
      yield return MainController.StartPersonalCoroutine (Attack ());
      yield return MainController.StartPersonalCoroutine (WaitForAnimations ());
    // If a win is detected here, the coroutine ends before EndTurn, so control is never handed
    // back.
    Engine.CheckForWin();
    if (Engine.GameOver)
      yield break;

    if (_isAbortRequested) yield break;
    yield return new WaitForSeconds (1f);

    EndTurn();
  }
  
  protected IEnumerator WaitForAnimations ()
  {
    // Polls every 0.3 seconds until nothing is running and the controller reports it has finished,
    // or until an abort is requested.
    while ((AnimationController.Instance.RunningAnimationsCount > 0 || !AnimationController.Instance.IsAnimationsFinished) && !_isAbortRequested) {
      yield return new WaitForSeconds(0.3f);
    }
  }
}
