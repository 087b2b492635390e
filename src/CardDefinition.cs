/*
 * Holds one card's static data as settable properties and derives flags from them: special mode
 * from SpecialTypeNumber, whether the card is a force from CardTypeName, collectability from
 * Series and an image name from Name. The copy constructor fills a new instance from any
 * IReadOnlyCardDefinition, so a read-only view can be turned into an editable one.
 */
using UnityEngine;

[System.Serializable]
public class CardDefinition : IReadOnlyCardDefinition
{
    /// <summary>
    /// Leaves strings null and numbers zero, so IsForce and ImageName throw until CardTypeName and
    /// Name are set.
    /// </summary>
    public CardDefinition()
    {
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public CardDefinition(IReadOnlyCardDefinition definition)
    {
        // Copies every settable property one by one. The derived flags below need no copying
        // because they are computed on each read. A property added to the class must also be added
        // here, or copies will keep its default.
        this.Id = definition.Id;
        this.Name = definition.Name;
        this.DisplayName = definition.DisplayName;
        this.Series = definition.Series;

        this.CastSound = definition.CastSound;

        this.AiPlacement = definition.AiPlacement;
        this.AiPlay = definition.AiPlay;

        this.UniqueNumber = definition.UniqueNumber;
        this.RarityType = definition.RarityType;
        this.CardTypeName = definition.CardTypeName;
        this.CastCostNumber = definition.CastCostNumber;
        this.AbilityCostNumber = definition.AbilityCostNumber;
        this.CombatStrengthNumber = definition.CombatStrengthNumber;
        this.HealthNumber = definition.HealthNumber;
        this.DurationNumber = definition.DurationNumber;
        this.QuickNumber = definition.QuickNumber;
        this.ElusiveNumber = definition.ElusiveNumber;
        this.ShieldNumber = definition.ShieldNumber;
        this.AnimationSelf = definition.AnimationSelf;
        this.AnimationMelee = definition.AnimationMelee;
        this.Animation = definition.Animation;
        this.AbilityText = definition.AbilityText;
        this.TriggerTiming = definition.TriggerTiming;
        this.TriggerCompareFunction = definition.TriggerCompareFunction;
        this.PrimaryTargetType = definition.PrimaryTargetType;
        this.PrimaryFilterOr = definition.PrimaryFilterOr;
        this.PrimaryFilterAnd = definition.PrimaryFilterAnd;
        this.PrimaryCompareFunction = definition.PrimaryCompareFunction;
        this.PrimaryTargetingMethod = definition.PrimaryTargetingMethod;
        this.PrimaryEffect = definition.PrimaryEffect;
        this.SecondaryTargetType = definition.SecondaryTargetType;
        this.SecondaryFilterOr = definition.SecondaryFilterOr;
        this.SecondaryFilterAnd = definition.SecondaryFilterAnd;
        this.SecondaryCompareFunction = definition.SecondaryCompareFunction;
        this.SecondaryTargetingMethod = definition.SecondaryTargetingMethod;
        this.SecondaryEffect = definition.SecondaryEffect;
        this.SpecialTypeNumber = definition.SpecialTypeNumber;
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public string DisplayName { get; set; }

    public Series Series { get; set; }

    public string CastSound { get; set; }

    public string AiPlacement { get; set; }

    public string AiPlay { get; set; }

    public int UniqueNumber { get; set; }

    public string RarityType { get; set; }

    public string CardTypeName { get; set; }

    public int CastCostNumber { get; set; }

    public int AbilityCostNumber { get; set; }

    public int CombatStrengthNumber { get; set; }

    public int HealthNumber { get; set; }

    public int DurationNumber { get; set; }

    public int QuickNumber { get; set; }

    public int ElusiveNumber { get; set; }

    public int ShieldNumber { get; set; }

    public string AnimationSelf { get; set; }

    public string AnimationMelee { get; set; }

    public string Animation { get; set; }

    public string AbilityText { get; set; }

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

    /// <summary>
    /// Encodes special status: zero or a negative value means not special, 1 means special PVE and
    /// 2 means special PVP. Any other positive value, such as 3, makes IsSpecial true while
    /// IsSpecialPVP and IsSpecialPVE both stay false.
    /// </summary>
    public int SpecialTypeNumber { get; set; }

    public bool IsSpecial { get { return SpecialTypeNumber > 0; } }

    public bool IsSpecialPVP { get { return SpecialTypeNumber == 2; } }

    public bool IsSpecialPVE { get { return SpecialTypeNumber == 1; } }

    /// <summary>
    /// Uses an exact, case-sensitive comparison against four type names, so any other name,
    /// including a differently cased one, is not a force.
    /// </summary>
    public bool IsForce { get { return this.CardTypeName.Equals("megazord") || this.CardTypeName.Equals("zord") || this.CardTypeName.Equals("ordinary") || this.CardTypeName.Equals("ranger"); } }

    /// <summary>
    /// True for five Series values only; every other Series value returns false.
    /// </summary>
    public bool IsPlayerCollectable
    {
        get
        {
            return this.Series == Series.MightyMorphin
                || this.Series == Series.Samurai
                || this.Series == Series.Megaforce
                || this.Series == Series.SuperMegaforce
                || this.Series == Series.DinoCharge
            ;
        }
    }

    public string ImageName
    {
        get
        {
            // Removes '?' only from both ends, so "?Alpha?" gives "Alpha" while a '?' inside the
            // name stays.
            return this.Name.Trim(new char[]{ '?' });
        }
    }
}
