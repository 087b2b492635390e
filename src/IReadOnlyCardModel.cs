/// <summary>
/// Read-only card model with the same primary and secondary target rule strings as
/// IReadOnlyCardDefinition, but rarity, card type, immunity and special type are ints and costs are
/// CastEnergyCost and AbilityEnergyCost. It adds HelpText and lacks, among others, display name,
/// unique number, melee animation, shield and image name.
/// </summary>
public interface IReadOnlyCardModel
{
    int Id { get; }
    string Name { get; }
    Series Series { get; }
    string CastSound { get; }
    string AiPlacement { get; }
    string AiPlay { get; }

    int Rarity { get; }
    int CardType { get; }

    int CastEnergyCost { get; }
    int AbilityEnergyCost { get; }

    int Strength { get; }
    int Health { get; }
    int Duration { get; }

    int Quick { get; }
    int Elusive { get; }
    int Immunity { get; }

    string AnimationSelf { get; }
    string Animation { get; }
    string AbilityText { get; }
    string HelpText { get; }

    string TriggerTiming { get; }
    string TriggerCompareFunction { get; }

    string PrimaryTargetType { get; }
    string PrimaryFilterOr { get; }
    string PrimaryFilterAnd { get; }
    string PrimaryCompareFunction { get; }
    string PrimaryTargetingMethod { get; }
    string PrimaryEffect { get; }

    string SecondaryTargetType { get; }
    string SecondaryFilterOr { get; }
    string SecondaryFilterAnd { get; }
    string SecondaryCompareFunction { get; }
    string SecondaryTargetingMethod { get; }
    string SecondaryEffect { get; }

    int SpecialType { get; }
}
