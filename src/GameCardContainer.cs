/*
 * Holds an ordered list of cards whose last element counts as the top, and offers counts and
 * lookups by kind, type and name. AddCard appends a card, detaches it from the container it sat in
 * through that container's RemoveCard, then points the card at this container. Subclasses change
 * adding, removing and the animation used when a card arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

public class GameCardContainer : ICardContainer
{
    public bool BelongsToActivePlayer { get; set; }
	/// <summary>
	/// Backing list shared with subclasses, which edit it directly instead of going through the
	/// virtual Cards property.
	/// </summary>
	protected readonly List<GameCard> cards = new List<GameCard>();

    public virtual IList<GameCard> Cards
    { 
		get { return cards; }
	}

	public virtual int Count { get { return cards.Count; } }

    public virtual int CountOfRangers
    {
        get { return cards.Count(c => c.IsRanger); }
    }

    public virtual int CountOfGears
    {
        get { return cards.Count(c => c.IsGear); }
    }

    public virtual int CountOfForces
    {
        get { return cards.Count(c => c.IsForce); }
    }

    public virtual bool ContainsCard(GameCard card) 
    {
        return Cards.Contains(card);
    }

    public string ContainerName
    {
        get { return (GetType()).ToString(); }
    }

    public bool ContainsAtLeast(int thisMany, CardType thisType)
    {
        // Counts by exact TypeOfCard match, so a thisMany of zero or less always gives true.
        int count = Cards.Count(c => c.TypeOfCard == thisType);
        return (count >= thisMany);
    }

    public GameCard RandomCardOfType(CardType thisType)
    {
        // Filters first so each matching card has the same chance; an empty match returns null
        // instead of indexing.
        var innerCards = Cards.Where(c => c.TypeOfCard == thisType).ToList();
        if (innerCards.Count == 0)
            return null;

        int point = GameRandom.NextValue(0, innerCards.Count);
        return innerCards[point];
    }

    public List<GameCard> CardsMatchingName(string cardName)
    {
        return Cards.Where(c => c.Name.Equals(cardName)).ToList();
    }

    public List<GameCard> CardsWithNamesContaining(string someName)
    {
        return Cards.Where(c => c.Name.Contains(someName)).ToList();
    }

	public virtual void AddCard(GameCard card) 
    {
		// Duplicates are ignored, so adding a card already here neither moves nor relinks it.
		if (Cards.Contains(card))
			return;

		Cards.Add(card);

        // The old owner's RemoveCard runs after the add and may clear Container, which is why the
        // link to this container is set last.
        if (card.Container != null)
            card.Container.RemoveCard(card);

        card.Container = this;
	}

	public virtual void RemoveCard(GameCard card) 
    {
		if (!Cards.Contains(card)) 
        {
			GameLogger.Log(string.Format("Note: tried to remove {0} from {1} when we didn't have it", card, this));
			return;
		}

		Cards.Remove(card);
        card.Container = null;
	}

    public virtual bool IsTopCard(GameCard card)
    {
        // Last throws on an empty list, so callers need at least one card here.
        return (Cards.Last() == card);
    }

    public virtual AnimationType ReceivingAnimationType { get; set; }
}
