/*
 * Pairs a card definition with a count. The copy constructor builds a new CardDefinition from the
 * source's definition instead of sharing the source's object.
 */
using System;

[Serializable]
public class CardPack : IReadOnlyCardPack
{
    public CardPack()
    {
    }

    public CardPack(IReadOnlyCardPack cardPack)
    {
        CardDefinition = new CardDefinition(cardPack.CardDefinition);
        Count = cardPack.Count;
    }

    /// <summary>
    /// Exposes the concrete definition to callers holding only the read-only interface.
    /// </summary>
    IReadOnlyCardDefinition IReadOnlyCardPack.CardDefinition
    {
        get { return CardDefinition; }
    }

    public CardDefinition CardDefinition { get; set; }

    public int Count { get; set; }
}
