/// <summary>
/// Read-only card definition made of getters: identity and display name, sound and AI hints, rarity
/// and card type as strings, costs and combat stats as numbers, animations, ability text, a
/// trigger, and primary and secondary target rules, each given as target type, OR and AND filters,
/// compare function, targeting method and effect strings. Special status is split into general, PVP
/// and PVE flags, and ImageName names the card's image.
/// </summary>
public interface IReadOnlyCardDefinition
{
    int Id { get; }
    string Name { get; }
    string DisplayName { get; }
    Series Series { get; }
    string CastSound { get; }
    string AiPlacement { get; }
    string AiPlay { get; }

    int UniqueNumber { get; }
    string RarityType { get; }
    string CardTypeName { get; }

    int CastCostNumber { get; }
    int AbilityCostNumber { get; }

    int CombatStrengthNumber { get; }
    int HealthNumber { get; }
    int DurationNumber { get; }
    int QuickNumber { get; }
    int ElusiveNumber { get; }
    int ShieldNumber { get; }

    string AnimationSelf { get; }
    string AnimationMelee { get; }
    string Animation { get; }

    string AbilityText { get; }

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

    int SpecialTypeNumber { get; }
    bool IsSpecial { get; }
    bool IsSpecialPVP { get; }
    bool IsSpecialPVE { get; }
    bool IsPlayerCollectable { get; }

    string ImageName { get; }
}
