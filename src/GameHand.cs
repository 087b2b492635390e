using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the cards that will populate the player's hand
/// </summary>
public class GameHand : GameCardContainer
{
    public const int DefaultMaxHand = 5;
    public const int HandMaxCount = 10;

    /// <summary>
    /// Constructor that sets the default hand limit and clears the last drawn card index
    /// </summary>
    public GameHand() {
        MaxHand = DefaultMaxHand;
        IndexOfLastDrawCard = -1;
    }

    public int IndexOfLastDrawCard { get; private set; }

    public int MaxHand { get; set; }

    public bool HasEnoughCardsToDiscard
    {
        // True only when the hand is strictly above MaxHand, for example 6 cards with the default
        // of 5.
        get { return cards.Count > MaxHand; }
    }

    public bool NotTooLargeAlready
    {
        get { return cards.Count < HandMaxCount; }
    }

    /// <summary>
    /// Adds a card to hand
    /// </summary>
    public override void AddCard(GameCard card)
    {
        // Clears any continuous effects and restores attributes from the card's definition, so a
        // card returning from play enters the hand with its base cost and stats.
        card.ResetContinuous();
        card.ResetAttributesFromYourDefinition();
        List<GameCard> orderedCards = new List<GameCard>(cards);
        orderedCards.Add(card);
        // OrderByDescending is a stable sort, so among equal CastCost values the new card lands
        // after the existing ones. The index it gets is the slot it takes in cards.
        orderedCards = orderedCards.OrderByDescending(c => c.CastCost).ToList();
        IndexOfLastDrawCard = orderedCards.IndexOf(card);
        orderedCards.Clear();
        cards.Insert(IndexOfLastDrawCard, card);

        // Runs after the insert. If the old container is this hand, the card is briefly listed
        // twice before this call.
        if (card.Container != null) {
            card.Container.RemoveCard(card);
        }

        card.Container = this;
        card.SetReady(true);
    }

    public override AnimationType ReceivingAnimationType {
        get { return AnimationType.AnimateToHand; }
    }

    public void BlockDragActions(bool block)
    {
        foreach (var card in Cards) {
            card.BlockDragging = block;
        }
    }

    /// <summary>
    /// Returns a printout of all the cards in the hand
    /// </summary>
    public override string ToString()
    {
        return string.Format("Hand: {0}", GameTools.GetStringForList(cards));
    }
}
