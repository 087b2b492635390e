/*
 * Plays one AI turn as a coroutine. It collects the affordable cards in hand by type and casts a
 * random force into a random empty slot. It then casts the most expensive power and then the most
 * expensive card left in hand, drawing between steps when points allow. Finally it trims the hand:
 * first action cards down to five, then the cheapest cards down to the hand limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class RandomAiPlayer : AiPlayer
{
    protected override IEnumerator Turn()
    {
        List<GameCard> forces = new List<GameCard>();
        List<GameCard> powers = new List<GameCard>();
        List<GameCard> spells = new List<GameCard>();

        foreach (var card in Player.Hand.Cards)
        {
            // Only cards the player can pay for with current power points are collected.
            if (card.CastCost > Player.PowerPoints)
            {
                continue;
            }

            switch (card.TypeOfCard)
            {
                case CardType.Force:
                    forces.Add(card);
                    break;
                case CardType.Power:
                    powers.Add(card);
                    break;
                case CardType.Spell:
                    spells.Add(card);
                    break;
            }
        }

        if (forces.Count > 0)
        {
            GameCard forcesCard = forces[UnityEngine.Random.Range(0, forces.Count)];
            GameSlot randomSlot = Player.Board.RandomEmptySlotForCard(forcesCard);

            // If the board has no empty slot for the chosen force, no force is cast this turn.
            if (randomSlot != null)
            {
                yield return MainController.StartPersonalCoroutine(CastCard(forcesCard, randomSlot));
            }
        }

        // A threshold of 0 draws only when the hand is empty and the draw cost can be paid.
        DrawIfNeeded(0);

        yield return MainController.StartPersonalCoroutine(CastMostExpensiveCardFrom(powers));

        DrawIfNeeded(0);

        yield return MainController.StartPersonalCoroutine(CastMostExpensiveCardFrom(Player.Hand.Cards));

        // With a threshold of 5, a hand of five or fewer cards triggers one paid draw.
        DrawIfNeeded(5);

        //discard actions first
        while (Player.Hand.Count > 5)
        {
            // Each pass discards at most one action card and then rescans the hand from the start.
            bool found = false;
            foreach (GameCard card in Player.Hand.Cards)
            {
                if (card.IsAction)
                {
                    Engine.Discard(card);
                    found = true;
                    break;
                }
            }

            //all cards must be powers, so stop
            if (!found)
            {
                break;
            }
        }

        while (Player.Hand.Count > Player.Hand.MaxHand)
        {
            Engine.Discard(LeastExpensiveCardFrom(Player.Hand.Cards));
        }
    }

    private void DrawIfNeeded(int cardsLeft)
    {
        if (Player.Hand.Count <= cardsLeft && Player.PowerPoints >= GamePlayer.PowerPointsCostForCardDraw)
        {
            DrawCard();
        }
    }
}
