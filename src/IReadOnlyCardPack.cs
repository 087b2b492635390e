/// <summary>
/// A card pack given as one card definition with a count.
/// </summary>
public interface IReadOnlyCardPack
{
    IReadOnlyCardDefinition CardDefinition { get; }

    int Count { get; }
}
