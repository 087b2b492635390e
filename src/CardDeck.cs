using System;
using System.Collections.Generic;

/// <summary>
/// A player's deck, held as card names. It is saved with the player (StoredPlayer.PlayerDecks) and
/// sent to the multiplayer opponent, so all its state is in properties with setters and it is
/// serializable. A card of a series the deck has not got yet takes the free primary, then the free
/// secondary series; the deck designer orders the two and frees a series whose last card leaves.
/// </summary>
[Serializable]
public class CardDeck : IReadOnlyCardDeck
{
    /// <summary>
    /// A deck is played with exactly this many cards.
    /// </summary>
    private const int FullDeckCount = 40;

    public CardDeck()
    {
        DeckName = string.Empty;
        PrimarySeries = Series.None;
        SecondarySeries = Series.None;
        CardNames = new List<string>();
    }

    public CardDeck(IReadOnlyCardDeck deck)
        : this()
    {
        DeckId = deck.DeckId;
        DeckName = deck.DeckName;
        PrimarySeries = deck.PrimarySeries;
        SecondarySeries = deck.SecondarySeries;
        CardNames.AddRange(deck.GetCardNames());
    }

    /// <summary>
    /// The deck's place in the player's deck list.
    /// </summary>
    public int DeckId { get; set; }

    public string DeckName { get; set; }

    public Series PrimarySeries { get; set; }

    public Series SecondarySeries { get; set; }

    /// <summary>
    /// The cards, one name for each copy.
    /// </summary>
    public List<string> CardNames { get; private set; }

    public int Count
    {
        get { return CardNames.Count; }
    }

    /// <summary>
    /// A deck can be played when it holds its full 40 cards; the deck designer keeps the rules on
    /// copies and series while the deck is built.
    /// </summary>
    public bool IsCorrect
    {
        get { return Count == FullDeckCount; }
    }

    /// <summary>
    /// A copy of the card names.
    /// </summary>
    public List<string> GetCardNames()
    {
        return new List<string>(CardNames);
    }

    public void AddCard(string name)
    {
        CardNames.Add(name);

        Series series = CardDatabase.GetSeriesByName(name);
        if (series == Series.None || series == PrimarySeries || series == SecondarySeries)
        {
            return;
        }

        if (PrimarySeries == Series.None)
        {
            PrimarySeries = series;
        }
        else if (SecondarySeries == Series.None)
        {
            SecondarySeries = series;
        }
    }

    public void AddCards(IEnumerable<string> names)
    {
        foreach (string name in names)
        {
            AddCard(name);
        }
    }

    /// <summary>
    /// Removes one copy of the card.
    /// </summary>
    public void RemoveCard(string name)
    {
        CardNames.Remove(name);
    }

    public void Clear()
    {
        CardNames.Clear();
        PrimarySeries = Series.None;
        SecondarySeries = Series.None;
    }
}
