/*
 * Maps filter names to functions that narrow a list of candidate cards, and RunCompareFunction
 * dispatches by name. Some functions pick from the list by an attribute or at random, and others
 * keep cards under a threshold. The rest pass the whole list through or return empty, depending on
 * the board, hand, life or discard pile of the player in the engine's CurrentCardFilter. That
 * filter must be set on the engine before dispatch, because many functions read its Player,
 * Health, Strength or Duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PrimaryCompareFunctions
{
    GameEngine _engine;
    /// <summary>
    /// Keys are the filter names callers pass, matched case-sensitively; each value takes the
    /// candidate list and returns the cards that pass.
    /// </summary>
    Dictionary<string, Func<List<GameCard>, List<GameCard>>> functionsDictionary;

    public PrimaryCompareFunctions(GameEngine engine)
    {
        _engine = engine;
        functionsDictionary = new Dictionary<string, Func<List<GameCard>, List<GameCard>>> {
            { "oneRandom", OneRandom },
            { "twoRandom", TwoRandom },
            { "threeRandom", ThreeRandom },
            { "hasLowerStrength", HasLowerStrength },
            { "hasLowerHealth", HasLowerHealth },
            { "lowestCostRandom", LowestCostRandom },
            { "highestCostRandom", HighestCostRandom },
            { "highestStrengthRandom", HighestStrengthRandom },
            { "lowestStrengthRandom", LowestStrengthRandom },
            { "highestHealthRandom", HighestHealthRandom },
            { "lowestHealthRandom", LowestHealthRandom },
            { "underDurationTimerHealth", UnderDurationTimerHealth },
            { "getOpposingSameType", GetOpposingSameType },
            { "strengthUnder5", StrengthUnder5 },
            { "strengthUnder6", StrengthUnder6 },
            { "strengthUnder8", StrengthUnder8 },
            { "hasMinionInDiscardPile", HasMinionInDiscardPile },
            { "twoOrMoreItemsInDiscardPile", TwoOrMoreItemsInDiscardPile },
            { "selfHasCardsInHand", SelfHasCardsInHand },
            { "selfHasMoreCardsInPlay", SelfHasMoreCardsInPlay },
            { "opponentHasMoreCardsInPlay", OpponentHasMoreCardsInPlay},
            { "opponentHasFewerMinionsInPlay", OpponentHasFewerMinionsInPlay },
            { "hasOneHealth", HasOneHealth },
            { "rangerCountOver4", RangerCountOver4 },
            { "rangerCount1", RangerCount1 },
            { "playerLessLifeThanOpponent", PlayerLessLifeThanOpponent },
            { "opponentHasFewerForcesInPlay", OpponentHasFewerForcesInPlay },
            { "hasMoreThanFourInPlay", HasMoreThanFourInPlay }
        };
    }

    /// <summary>
    /// An unknown name yields a new empty list rather than an error, so a misspelt key silently
    /// selects nothing.
    /// </summary>
    public List<GameCard> RunCompareFunction(string funcName, List<GameCard> cardList)
    {
        if (functionsDictionary.ContainsKey(funcName))
        {
            return functionsDictionary[funcName](cardList);
        }
        return new List<GameCard>();
    }

    // Helpers
    List<GameCard> RandomForAttribute(string attr, List<GameCard> cards, bool lowest)
    {
        if (cards.Count == 0)  { return new List<GameCard>(); }

        List<GameCard> sorted = new List<GameCard>(cards.OrderBy(c => c.AttributeFromString(attr)));
        int lastValue = lowest ? sorted[0].AttributeFromString(attr) : sorted[sorted.Count - 1].AttributeFromString(attr);
        List<GameCard> sameValues = sorted.Where(c => c.AttributeFromString(attr) == lastValue).ToList();

        GameCard selected = sameValues[GameRandom.NextValue(0, sameValues.Count)];

        List<GameCard> result = new List<GameCard>();
        result.Add(selected);
        return result;
    }

    /// <summary>
    /// Draws up to amount distinct cards at random by removing each pick from a copy, so the
    /// caller's list is not modified. Asking for 3 from 2 cards returns both, in random order.
    /// </summary>
    List<GameCard> RandomCountOf(uint amount, List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        List<GameCard> result = new List<GameCard>();
        List<GameCard> cardsCopy = new List<GameCard>(cards);

        while (cardsCopy.Count > 0)
        {
            GameCard selected = cardsCopy[GameRandom.NextValue(0, cardsCopy.Count)];
            cardsCopy.Remove(selected);
            result.Add(selected);
            // Checked after each add; the loop condition also ends it when the copy runs out
            // before amount is reached.
            if (result.Count == amount) { break; }
        }
        return result;
    }

    /// <summary>
    /// Keeps every card whose named attribute is strictly below lessThan, in input order; with
    /// lessThan 5 a strength of 4 is kept and a strength of 5 is dropped.
    /// </summary>
    List<GameCard> AllForAttribute(string attr, List<GameCard> cards, int lessThan)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        List<GameCard> result = new List<GameCard>();
        result.AddRange(cards.Where(c => c.AttributeFromString(attr) < lessThan));
        return result;
    }

    // Returns
    List<GameCard> HighestCostRandom(List<GameCard> cards)
    {
        return RandomForAttribute("CastCost", cards, false);
    }

    public List<GameCard> LowestCostRandom(List<GameCard> cards)
    {
        return RandomForAttribute("CastCost", cards, true);
    }

    List<GameCard> HighestStrengthRandom(List<GameCard> cards)
    {
        return RandomForAttribute("Strength", cards, false);
    }

    List<GameCard> LowestStrengthRandom(List<GameCard> cards)
    {
        return RandomForAttribute("Strength", cards, true);
    }

    List<GameCard> HighestHealthRandom(List<GameCard> cards)
    {
        return RandomForAttribute("Health", cards, false);
    }

    List<GameCard> LowestHealthRandom(List<GameCard> cards)
    {
        return RandomForAttribute("Health", cards, true);
    }

    List<GameCard> OneRandom(List<GameCard> cards)
    {
        return RandomCountOf(1, cards);
    }

    List<GameCard> TwoRandom(List<GameCard> cards)
    {
        return RandomCountOf(2, cards);
    }

    List<GameCard> ThreeRandom(List<GameCard> cards)
    {
        return RandomCountOf(3, cards);
    }

    /// <summary>
    /// Uses the current filter's Duration as a health threshold: with Duration 3, cards of health 1
    /// or 2 pass. An empty list gives an empty result through Where.
    /// </summary>
    List<GameCard> UnderDurationTimerHealth(List<GameCard> cards)
    {
        int health = _engine.CurrentCardFilter.Duration;
        List<GameCard> result = new List<GameCard>();
        result.AddRange(cards.Where(c => c.Health < health));
        return result;
    }

    List<GameCard> NoEnemyMinions(List<GameCard> cards)
    {
        GamePlayer otherPlayer = (object)_engine.CurrentCardFilter.Player == (object)_engine.PlayerSelf ? _engine.PlayerSelf.Opponent : _engine.PlayerSelf;
        bool hasForce = otherPlayer.Board.Cards.Any(c => c.IsForce);
        if (!hasForce && cards != null && cards.Count > 0)
        {
            List<GameCard> result = new List<GameCard>();
            result.Add(cards[0]);
            return result;
        }
        return new List<GameCard>();
    }

    /// <summary>
    /// Returns the opposing cards, not the input cards. For each card, the slot facing it is looked
    /// up on the opponent's board, and that slot's card is collected when it has the same
    /// TypeOfCard. A facing slot whose Card is null is skipped.
    /// </summary>
    List<GameCard> GetOpposingSameType(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        List<GameCard> result = new List<GameCard>();
        foreach (GameCard card in cards)
        {
            GameCard opponent = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot).Card;
            if (opponent != null && opponent.TypeOfCard == card.TypeOfCard)
            {
                result.Add(opponent);
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps cards whose health is strictly below the filter's Health, after logging the candidate
    /// list.
    /// </summary>
    List<GameCard> HasLowerHealth(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        GameLogger.Log(string.Format("HasLowerHealth compare func: {0}", GameTools.GetStringForList(cards)));
        return new List<GameCard>(cards.Where(c => _engine.CurrentCardFilter.Health > c.Health));
    }

    /// <summary>
    /// Same pattern as HasLowerHealth, comparing Strength instead.
    /// </summary>
    List<GameCard> HasLowerStrength(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        GameLogger.Log(string.Format("HasLowerStrength compare func: {0}", GameTools.GetStringForList(cards)));
        return new List<GameCard>(cards.Where(c => _engine.CurrentCardFilter.Strength > c.Strength));
    }

    List<GameCard> StrengthUnder5(List<GameCard> cards)
    {
        return AllForAttribute("Strength", cards, 5);
    }

    List<GameCard> StrengthUnder6(List<GameCard> cards)
    {
        return AllForAttribute("Strength", cards, 6);
    }

    List<GameCard> StrengthUnder8(List<GameCard> cards)
    {
        return AllForAttribute("Strength", cards, 8);
    }

    /// <summary>
    /// The gate functions from here on return the caller's own list instance when their condition
    /// holds and a fresh empty list otherwise, so each one is all or nothing. This one counts only
    /// rangers in the filter player's front row.
    /// </summary>
    List<GameCard> RangerCountOver4(List<GameCard> cards)
    {
        if (_engine.CurrentCardFilter.Player.Board.AllFrontRowCards().Count(card => card.IsRanger) > 4)
        {
            return cards;
        }
        return new List<GameCard>(0);
    }

    List<GameCard> RangerCount1(List<GameCard> cards)
    {
        if (_engine.CurrentCardFilter.Player.Board.AllFrontRowCards().Count(card => card.IsRanger) == 1)
        {
            return cards;
        }
        return new List<GameCard>(0);
    }

    /// <summary>
    /// The comparison is strict, so equal life totals give an empty result.
    /// </summary>
    List<GameCard> PlayerLessLifeThanOpponent(List<GameCard> cards)
    {
        GamePlayer player = _engine.CurrentCardFilter.Player;
        if (player.Life < player.Opponent.Life)
        {
            return cards;
        }
        return new List<GameCard>(0);
    }

    /// <summary>
    /// Passes when the filter player's board reports more forces than the opponent's, per each
    /// board's CountOfForces.
    /// </summary>
    List<GameCard> OpponentHasFewerForcesInPlay(List<GameCard> cards)
    {
        GamePlayer player = _engine.CurrentCardFilter.Player;
        if (player.Board.CountOfForces > player.Opponent.Board.CountOfForces)
        {
            return cards;
        }
        return new List<GameCard>(0);
    }

    List<GameCard> HasMoreThanFourInPlay(List<GameCard> cards)
    {
        if (cards.Count >= 4)
        {
            return cards;
        }
        return new List<GameCard>(0);
    }

    /// <summary>
    /// Passes the list when the filter player's discard pile holds at least one MegaZord card; an
    /// empty input returns before the pile is checked.
    /// </summary>
    List<GameCard> HasMinionInDiscardPile(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.DiscardPile.ContainsAtLeast(1, CardType.MegaZord))
        {
            return cards;
        }

        return new List<GameCard>();
    }

    /// <summary>
    /// Requires at least two Action cards in the filter player's discard pile.
    /// </summary>
    List<GameCard> TwoOrMoreItemsInDiscardPile(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.DiscardPile.ContainsAtLeast(2, CardType.Action))
        {
            return cards;
        }

        return new List<GameCard>();
    }

    List<GameCard> SelfHasCardsInHand(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.Hand.Count > 0)
        {
            return cards;
        }

        return new List<GameCard>();
    }

    /// <summary>
    /// A tie in board counts fails both this and OpponentHasMoreCardsInPlay.
    /// </summary>
    List<GameCard> SelfHasMoreCardsInPlay(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.Board.Cards.Count() > _engine.CurrentCardFilter.Player.Opponent.Board.Cards.Count())
        {
            return cards;
        }
        return new List<GameCard>();
    }

    List<GameCard> OpponentHasMoreCardsInPlay(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.Opponent.Board.Cards.Count() > _engine.CurrentCardFilter.Player.Board.Cards.Count())
        {
            return cards;
        }
        return new List<GameCard>();
    }

    /// <summary>
    /// Counts come from AllForcesExceptActionImmune on each board, so action-immune forces count
    /// for neither side.
    /// </summary>
    List<GameCard> OpponentHasFewerMinionsInPlay(List<GameCard> cards)
    {
        if (cards.Count == 0) { return new List<GameCard>(); }

        if (_engine.CurrentCardFilter.Player.Opponent.Board.AllForcesExceptActionImmune().Count < _engine.CurrentCardFilter.Player.Board.AllForcesExceptActionImmune().Count)
        {
            return cards;
        }
        return new List<GameCard>();
    }

    /// <summary>
    /// Has no early empty check, since Where on an empty list already yields an empty list.
    /// </summary>
    List<GameCard> HasOneHealth(List<GameCard> cards)
    {
        return cards.Where(c => c.Health == 1).ToList();
    }
}
