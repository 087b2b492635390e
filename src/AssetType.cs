/// <summary>
/// Asset categories passed to the asset loading, caching and removal methods of
/// IDownloadAssetsController.
/// </summary>
public enum AssetType
{
    DeckCard,
    CollectionCard,
    DefinitionCard,
    GameCard,
    StorePack,
    CutSceneBg
}
