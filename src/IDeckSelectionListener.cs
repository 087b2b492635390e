/// <summary>
/// Deck selection callbacks: go back, select or rename a deck by index, or select one by story-mode
/// deck id.
/// </summary>
public interface IDeckSelectionListener
{
    void Back();

    void SelectDeck(int index);

    void RenameDeck(int index, string name);

    void SelectDeckFromStoryMode(int deckId);
}
