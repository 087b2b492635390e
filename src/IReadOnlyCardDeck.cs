/*
 * Card deck with an id, a name, primary and secondary series and card names, plus methods that add
 * and remove cards by name.
 */
using System.Collections.Generic;

public interface IReadOnlyCardDeck
{
    int DeckId { get; }

    string DeckName { get; }

    Series PrimarySeries { get; }

    Series SecondarySeries { get; }

    List<string> GetCardNames();

    int Count { get; }

    void AddCard(string name);

    void RemoveCard(string name);

    void AddCards(IEnumerable<string> names);
}
