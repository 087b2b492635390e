/*
 * Models a draw deck whose top card is the last list element. Cards leave through RemoveCard on
 * the deck and then AddCard on the target. AddCard either appends or, when AddCardRandomly is set,
 * inserts at a random position, and then, as in the base class, detaches the card from its
 * previous container and links it here.
 */
using System;
using System.Collections.Generic;

using System.Linq;

public class GameDeck : GameCardContainer
{
    public IReadOnlyCardDeck CardDeckModel;

    public GameDeck()
        : base()
    {
    }

    public Series DeckSeries { get; set; }
    public List<GameCard> PowerCards { get; set; }
    public bool AddCardRandomly { get; set; }

    public GameCard MoveTopCardTo(GameCardContainer container)
    {
        if (cards.Count == 0)
        {
            GameLogger.Log(string.Format("Error: GameDeck has no cards, asked to MoveTopCardTo"));
            return null;
        }

        // RemoveCard runs before the target's AddCard, so the card's Container is already null and
        // the target does not call back into this deck.
        var card = cards.Last();
        RemoveCard(card);
        container.AddCard(card);
        return card;
    }

    public void MoveChoosenCardTo(GameCardContainer container, GameCard choosenCard)
    {
        if (cards.Count == 0)
        {
            GameLogger.Log(string.Format("Error: GameDeck has no cards, asked to MoveChoosenCardTo"));
            return;
        }

        if (!cards.Contains(choosenCard))
        {
            GameLogger.Log(string.Format("Error: GameDeck has no choosen card: " + choosenCard.Name));
            return;
        }

        RemoveCard(choosenCard);
        container.AddCard(choosenCard);
    }

    public void Shuffle(bool firstOrSecondMethod)
    {
        GameTools.Shuffle(cards, 5, firstOrSecondMethod);
    }

	public override void AddCard(GameCard card)
	{
        if (!AddCardRandomly)
            cards.Add(card);
        else
        {
            // Insert accepts an index from zero up to Count, and an index equal to Count places
            // the card on top.
            var randomIndex = GameRandom.NextValue(0, Count);
            cards.Insert(randomIndex, card); 
        }
        if (card.Container != null)
            card.Container.RemoveCard(card);

        card.Container = this;
	}

    public override AnimationType ReceivingAnimationType
    { 
        get { return AnimationType.AnimateToDeck; }
    }

    public override string ToString()
    {
        return string.Format("Deck {0} ({1})", cards.Count, DeckSeries);
    }
}
