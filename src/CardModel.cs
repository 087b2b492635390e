/*
 * Mutable, serializable record of every stat, text and ability field of a card, readable through
 * IReadOnlyCardModel. The parameterless constructor leaves each property at its default, while the
 * copy constructor turns any read-only model into an editable one by assigning each of this
 * class's properties from the source. A property added here must also be copied there, or copies
 * will silently keep its default.
 */
using System;

[Serializable]
public class CardModel : IReadOnlyCardModel
{
    public CardModel()
    {
    }

    /// <summary>
    /// A null model throws on the first property read.
    /// </summary>
    public CardModel(IReadOnlyCardModel model)
    {
        Id = model.Id;
        Name = model.Name;
        Series = model.Series;
        CastSound = model.CastSound;
        AiPlacement = model.AiPlacement;
        AiPlay = model.AiPlay;
        Rarity = model.Rarity;
        CardType = model.CardType;
        CastEnergyCost = model.CastEnergyCost;
        AbilityEnergyCost = model.AbilityEnergyCost;
        Strength = model.Strength;
        Health = model.Health;
        Duration = model.Duration;
        Quick = model.Quick;
        Elusive = model.Elusive;
        Immunity = model.Immunity;
        AnimationSelf = model.AnimationSelf;
        Animation = model.Animation;
        AbilityText = model.AbilityText;
        HelpText = model.HelpText;
        TriggerTiming = model.TriggerTiming;
        TriggerCompareFunction = model.TriggerCompareFunction;
        PrimaryTargetType = model.PrimaryTargetType;
        PrimaryFilterOr = model.PrimaryFilterOr;
        PrimaryFilterAnd = model.PrimaryFilterAnd;
        PrimaryCompareFunction = model.PrimaryCompareFunction;
        PrimaryTargetingMethod = model.PrimaryTargetingMethod;
        PrimaryEffect = model.PrimaryEffect;
        SecondaryTargetType = model.SecondaryTargetType;
        SecondaryFilterOr = model.SecondaryFilterOr;
        SecondaryFilterAnd = model.SecondaryFilterAnd;
        SecondaryCompareFunction = model.SecondaryCompareFunction;
        SecondaryTargetingMethod = model.SecondaryTargetingMethod;
        SecondaryEffect = model.SecondaryEffect;
        SpecialType = model.SpecialType;
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public Series Series { get; set; }

    public string CastSound { get; set; }

    public string AiPlacement { get; set; }

    public string AiPlay { get; set; }

    public int Rarity { get; set; }

    public int CardType { get; set; }

    public int CastEnergyCost { get; set; }

    public int AbilityEnergyCost { get; set; }

    /// <summary>
    /// Card.Attack uses Strength both as attack power and as the reduction applied to incoming card
    /// damage.
    /// </summary>
    public int Strength { get; set; }

    /// <summary>
    /// Card copies this value as its starting health when it is created.
    /// </summary>
    public int Health { get; set; }

    public int Duration { get; set; }

    /// <summary>
    /// Card.UpdateCard adds Quick to the rounds since placement, so each point brings activation
    /// one round earlier.
    /// </summary>
    public int Quick { get; set; }

    public int Elusive { get; set; }

    public int Immunity { get; set; }

    public string AnimationSelf { get; set; }

    public string Animation { get; set; }

    public string AbilityText { get; set; }

    public string HelpText { get; set; }

    public string TriggerTiming { get; set; }

    public string TriggerCompareFunction { get; set; }

    public string PrimaryTargetType { get; set; }

    public string PrimaryFilterOr { get; set; }

    public string PrimaryFilterAnd { get; set; }

    public string PrimaryCompareFunction { get; set; }

    public string PrimaryTargetingMethod { get; set; }

    public string PrimaryEffect { get; set; }

    public string SecondaryTargetType { get; set; }

    public string SecondaryFilterOr { get; set; }

    public string SecondaryFilterAnd { get; set; }

    public string SecondaryCompareFunction { get; set; }

    public string SecondaryTargetingMethod { get; set; }

    public string SecondaryEffect { get; set; }

    public int SpecialType { get; set; }
}
