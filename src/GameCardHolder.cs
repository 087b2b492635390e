/*
 * Adds and removes cards without touching each card's Container link, so a card can be listed here
 * while it still belongs to another container.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class GameCardHolder : GameCardContainer
{
    public GameCardHolder()
        : base()
    {
    }

    public override void AddCard(GameCard card)
    {
        if (Cards.Contains(card))
            return;

        Cards.Add(card);
    }

    public override void RemoveCard(GameCard card)
    {
        if (!Cards.Contains(card))
            return;

        Cards.Remove(card);
    }
}
