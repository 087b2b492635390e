/// <summary>
/// Card rarity tiers, from Common at 0 up to MegaRare at 3.
/// </summary>
public enum CardRarity
{
    Common,
    Uncommon,
    Rare,
    MegaRare
}
