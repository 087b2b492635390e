/// <summary>
/// Deck designer callbacks: leave with a deck, open deck selection with a deck, or set a card
/// sprite.
/// </summary>
public interface IDeckDesignerListener
{
    void Back(CardDeck deck);

    void ShowDeckSelectionScreen(CardDeck deck);

    void SetCardSprite(UI2DSprite cardSprite, AssetType assetType, bool isCardOpened, IReadOnlyCardDefinition cardDefinition);
}
