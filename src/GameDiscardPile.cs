/*
 * Discard pile whose top card is the last element; removing a card resets it from its definition
 * and calls MarkDPAsChanged on the card's player.
 */
using System.Collections.Generic;

using System.Linq;

public class GameDiscardPile : GameCardContainer
{
    public GameDiscardPile()
        : base()
    {
    }

	public override void RemoveCard(GameCard card) 
    {
		cards.Remove(card);
        card.ResetAttributesFromYourDefinition();
        card.Player.MarkDPAsChanged();
	}

    public override AnimationType ReceivingAnimationType
    { 
        get { return AnimationType.AnimateDestroyCard; }
    }

    public GameCard TopCard()
    {
        if (cards.Count == 0)
            return null;
        return cards.Last();
    }
}
