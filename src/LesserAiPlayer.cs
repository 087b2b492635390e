using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AI opponent of the battles. In each pass of its turn it weighs every move it can pay for as
/// an AiAction with a rating: casting a card from its hand into the slot that suits it best, using
/// the ability of a card on its board, moving a ready elusive card away from a stronger enemy. It
/// makes the best move while one is good enough, then the next; a pass in which nothing is good
/// enough pays for a draw instead, or, when it may not draw, gives up the points it has left. So
/// every pass spends points, cards or readiness, and the loop in AiPlayer, which goes on while a
/// draw could still be paid, comes to its end. After each pass the hand is cut to its limit.
/// </summary>
public class LesserAiPlayer : AiPlayer
{
    /// <summary>
    /// Cards left in the deck that the AI keeps, as AiPlayer's loop does; it draws no further.
    /// </summary>
    private const int DeckReserve = 5;

    /// <summary>
    /// Moves in one pass at most, in case effects keep handing cards back to the hand.
    /// </summary>
    private const int MaxActionsInPass = 20;

    /// <summary>
    /// A life lead (after the unblocked attacks each side faces) that counts as winning.
    /// </summary>
    private const int WinningMargin = 5;

    /// <summary>
    /// The middle path, where spells that pick no slot are shown going.
    /// </summary>
    private const int MiddlePath = GameBoard.RowSlotsCount / 2;

    protected override IEnumerator TurnWithDiscard()
    {
        yield return MainController.StartPersonalCoroutine(Turn());
        DiscardOverHandLimit();
    }

    protected override IEnumerator Turn()
    {
        int actionsCount = 0;
        while (!_isAbortRequested && !Engine.GameOver && actionsCount < MaxActionsInPass)
        {
            AiAction action = BestAction();
            if (action == null)
            {
                break;
            }

            GameLogger.Log("AI chose " + action);
            yield return MainController.StartPersonalCoroutine(PerformAction(action));
            yield return MainController.StartPersonalCoroutine(WaitForAnimations());
            actionsCount++;
        }

        if (actionsCount == 0 && !_isAbortRequested && !Engine.GameOver)
        {
            DrawOrPass();
        }
    }

    #region Choosing

    private AiAction BestAction()
    {
        OutcomeAssessment assessment = AssessOutcome();
        var actions = new List<AiAction>();

        foreach (GameCard card in new List<GameCard>(Player.Hand.Cards))
        {
            AddCastAction(actions, card, assessment);
        }

        foreach (GameCard card in Player.Board.Cards)
        {
            AddActivateAction(actions, card, assessment);
            AddElusiveMoveAction(actions, card, assessment);
        }

        AiAction best = null;
        foreach (AiAction action in actions)
        {
            if (action.IsGoodEnough && (best == null || action.Rating > best.Rating))
            {
                best = action;
            }
        }

        return best;
    }

    /// <summary>
    /// Compares what each side's life will be after the enemy forces facing empty slots hit it.
    /// </summary>
    private OutcomeAssessment AssessOutcome()
    {
        int ownScore = Player.OutcomeAssessmentScore();
        int opponentScore = Player.Opponent.OutcomeAssessmentScore();

        if (opponentScore <= 0 && ownScore > 0)
        {
            return OutcomeAssessment.TotallyWinning;
        }

        if (ownScore - opponentScore >= WinningMargin)
        {
            return OutcomeAssessment.Winning;
        }

        if (opponentScore - ownScore >= WinningMargin || ownScore <= 0)
        {
            return OutcomeAssessment.Losing;
        }

        return OutcomeAssessment.Even;
    }

    private void AddCastAction(List<AiAction> actions, GameCard card, OutcomeAssessment assessment)
    {
        if (card.CastCost > Player.PowerPoints)
        {
            return;
        }

        if (card.IsAction)
        {
            AddSpellAction(actions, card);
            return;
        }

        List<GameSlot> row = Player.Board.RowForTypeOfCard(card);
        if (row == null)
        {
            return;
        }

        GameSlot bestSlot = null;
        int bestScore = int.MinValue;
        foreach (GameSlot slot in row)
        {
            if (!slot.EmptyAndAvaliable || !Engine.CanPlaceCard(card, slot))
            {
                continue;
            }

            int score = card.IsForce ? ForceSlotScore(card, slot, assessment) : BackRowSlotScore(slot);
            if (score > bestScore)
            {
                bestScore = score;
                bestSlot = slot;
            }
        }

        if (bestSlot == null)
        {
            return;
        }

        // Costly cards first, so the points go as far as they can; a card weakened in the hand
        // counts less.
        int rating = 1 - card.OvercastRatingOffset() + bestScore;
        if (!card.IsForce)
        {
            rating += card.FriendlyRatingAdjustment;
        }

        actions.Add(new AiAction(card, AiActionType.Cast, Player, bestSlot, rating));
    }

    /// <summary>
    /// An empty enemy slot across lets the force hit the player; an enemy across is worth facing when
    /// the force beats it soon, and a force that loses is only put there to block when losing.
    /// </summary>
    private int ForceSlotScore(GameCard card, GameSlot slot, OutcomeAssessment assessment)
    {
        GameSlot opposingSlot = Player.Opponent.Board.SlotOpposingSlot(slot);
        GameCard enemy = opposingSlot != null ? opposingSlot.Card : null;
        if (enemy == null)
        {
            return 2;
        }

        if (card.Strength > enemy.Strength)
        {
            return 4 - Mathf.Min(card.NumberOfAttacksToKill(enemy), 3);
        }

        if (card.Strength == enemy.Strength)
        {
            return 1;
        }

        return assessment == OutcomeAssessment.Losing ? 1 : -1;
    }

    /// <summary>
    /// Gear and tactics go behind a friendly force, where their path holds one.
    /// </summary>
    private int BackRowSlotScore(GameSlot slot)
    {
        return Player.Board.FrontRow[slot.SlotIndex].Card != null ? 1 : 0;
    }

    private void AddSpellAction(List<AiAction> actions, GameCard card)
    {
        if (card.HasPrimaryTargetingAuto)
        {
            int autoValue = AutoTargetsValue(card);
            if (autoValue <= 0)
            {
                return;
            }

            GameSlot shownSlot = card.IsSupportPower ? Player.Board.BackRow[MiddlePath] : Player.Opponent.Board.FrontRow[MiddlePath];
            if (Engine.CanPlaceCard(card, shownSlot))
            {
                actions.Add(new AiAction(card, AiActionType.Cast, Player, shownSlot, 1 + card.CastCost / 2 + card.EnemyRatingAdjustment + autoValue));
            }

            return;
        }

        int bestValue;
        GameSlot bestSlot = BestTargetSlot(card, slot => Engine.CanPlaceCard(card, slot), out bestValue);
        if (bestSlot != null)
        {
            actions.Add(new AiAction(card, AiActionType.Cast, Player, bestSlot, 1 + card.CastCost / 2 + card.EnemyRatingAdjustment + bestValue));
        }
    }

    private void AddActivateAction(List<AiAction> actions, GameCard card, OutcomeAssessment assessment)
    {
        if (!Engine.CanActivate(card))
        {
            return;
        }

        // Using the ability tires the card, so a force that would hit the player loses that hit; a
        // card that destroys itself is used only when losing.
        int cost = card.AbilityCost / 2;
        if (card.IsForce && card.IsOpposingEmptySlot(card))
        {
            cost += card.Strength;
        }

        if (card.SecondaryEffects.Count > 0 && card.WillSacrificeWhenUsed() && assessment != OutcomeAssessment.Losing)
        {
            cost += 3;
        }

        if (card.HasPrimaryTargetingAuto)
        {
            int autoValue = AutoTargetsValue(card);
            if (autoValue > 0)
            {
                var action = new AiAction().InitActivateActionForCard(card);
                action.Rating = 1 + card.FriendlyRatingAdjustment + autoValue - cost;
                actions.Add(action);
            }

            return;
        }

        int bestValue;
        GameSlot bestSlot = BestTargetSlot(card, slot => Engine.CanTargetPrimariesForCard(card, slot), out bestValue);
        if (bestSlot != null)
        {
            var action = new AiAction().InitActivateOnTargetActionForCard(card);
            action.TargetSlot = bestSlot;
            action.Rating = 1 + card.FriendlyRatingAdjustment + bestValue - cost;
            actions.Add(action);
        }
    }

    /// <summary>
    /// A ready elusive force facing a stronger enemy steps aside to a free slot facing no stronger
    /// one; it rests for the turn, so this is left out when the AI is winning outright.
    /// </summary>
    private void AddElusiveMoveAction(List<AiAction> actions, GameCard card, OutcomeAssessment assessment)
    {
        if (!card.IsForce || !card.IsReadyElusiveOnBoard || assessment == OutcomeAssessment.TotallyWinning)
        {
            return;
        }

        GameSlot opposingSlot = Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
        if (opposingSlot == null || opposingSlot.Card == null || opposingSlot.Card.Strength <= card.Strength)
        {
            return;
        }

        foreach (GameSlot slot in Player.Board.FrontRow)
        {
            if (!slot.EmptyAndAvaliable || !Engine.CanPlaceCard(card, slot))
            {
                continue;
            }

            GameCard enemy = Player.Opponent.Board.SlotOpposingSlot(slot).Card;
            if (enemy == null || enemy.Strength <= card.Strength)
            {
                var action = new AiAction().InitElusiveMoveActionForCard(card);
                action.TargetSlot = slot;
                action.Rating = 1;
                actions.Add(action);
                return;
            }
        }
    }

    /// <summary>
    /// What a card that picks its own targets would hit. Cards aimed at a player are taken as
    /// worth their cost.
    /// </summary>
    private int AutoTargetsValue(GameCard card)
    {
        if (!TargetsOnlyCards(card))
        {
            return 1 + card.CastCost / 2;
        }

        return TargetsValue(card, Engine.ViableTargetsForCard(card));
    }

    /// <summary>
    /// Support cards are worth the own cards they reach, other cards the enemy cards they reach,
    /// less the cards of the other side caught as well; a costly card counts more.
    /// </summary>
    private int TargetsValue(GameCard card, List<GameCard> targets)
    {
        int value = 0;
        foreach (GameCard target in targets)
        {
            bool isOwn = target.Player == Player;
            int worth = 1 + target.CastCost / 2;
            value += (isOwn == card.IsSupportPower) ? worth : -worth;
        }

        return value;
    }

    /// <summary>
    /// True when every primary target of the card is a container of cards (a board, hand, discard
    /// pile or deck) rather than a player.
    /// </summary>
    private static bool TargetsOnlyCards(GameCard card)
    {
        if (card.PrimaryTargetType.Count == 0)
        {
            return false;
        }

        foreach (string targetType in card.PrimaryTargetType)
        {
            if (!targetType.Contains("Board") && !targetType.Contains("Hand") && !targetType.Contains("DiscardPile") && !targetType.Contains("Deck"))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The occupied slot that the card may aim at whose viable targets are worth the most, or null
    /// when none is worth anything.
    /// </summary>
    private GameSlot BestTargetSlot(GameCard card, System.Func<GameSlot, bool> canAim, out int bestValue)
    {
        GameSlot bestSlot = null;
        bestValue = 0;
        foreach (GameSlot slot in AllSlots())
        {
            if (slot.Card == null || !canAim(slot))
            {
                continue;
            }

            int value = TargetsValue(card, Engine.ViableTargetsForCard(card, slot));
            if (value > bestValue)
            {
                bestValue = value;
                bestSlot = slot;
            }
        }

        return bestSlot;
    }

    private List<GameSlot> AllSlots()
    {
        var slots = new List<GameSlot>();
        slots.AddRange(Player.Board.FrontRow);
        slots.AddRange(Player.Board.BackRow);
        slots.AddRange(Player.Opponent.Board.FrontRow);
        slots.AddRange(Player.Opponent.Board.BackRow);
        return slots;
    }

    #endregion

    #region Acting

    private IEnumerator PerformAction(AiAction action)
    {
        GameCard card = action.SourceCard;
        switch (action.ActionType)
        {
            case AiActionType.Cast:
                yield return MainController.StartPersonalCoroutine(CastCard(card, action.TargetSlot));
                break;
            case AiActionType.Activate:
                Engine.ActivateCard(card);
                yield return new WaitForSeconds(1f);
                break;
            case AiActionType.ActivateOnTarget:
                Engine.TargetCard(card, action.TargetSlot);
                yield return new WaitForSeconds(1f);
                break;
            case AiActionType.ElusiveMove:
                Engine.MoveElusiveCard(card, action.TargetSlot);
                yield return new WaitForSeconds(1f);
                break;
        }
    }

    /// <summary>
    /// Nothing was worth doing: a draw is paid when it can be and is of use, otherwise the points
    /// left are given up.
    /// </summary>
    private void DrawOrPass()
    {
        int powerPoints = Player.PowerPoints;
        bool isDrawOfUse = Player.Hand.Count < Player.Hand.MaxHand || NeverCastCard() != null;
        if (powerPoints >= GamePlayer.PowerPointsCostForCardDraw && Player.Deck.Count > DeckReserve && isDrawOfUse)
        {
            DrawCard();
        }

        if (Player.PowerPoints == powerPoints && !Engine.GameOver)
        {
            GameLogger.Log("AI has nothing more to do this turn");
            Player.SetPowerPoints(0);
        }
    }

    private void DiscardOverHandLimit()
    {
        while (Player.Hand.Count > Player.Hand.MaxHand && !Engine.GameOver)
        {
            GameCard card = NeverCastCard() ?? LeastExpensiveCardFrom(Player.Hand.Cards);
            GameLogger.Log("AI discards " + card);
            Engine.Discard(card);
        }
    }

    /// <summary>
    /// The costliest card in hand that costs more than the AI's points can ever reach, or null.
    /// </summary>
    private GameCard NeverCastCard()
    {
        GameCard result = null;
        foreach (GameCard card in Player.Hand.Cards)
        {
            if (card.CastCost > Player.MaxPower && (result == null || card.CastCost > result.CastCost))
            {
                result = card;
            }
        }

        return result;
    }

    #endregion
}
