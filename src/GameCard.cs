/*
 * Models one playing card during a match: its current stats, its abilities parsed from the card
 * definition, and the named predicates that card scripts use to filter and compare cards.
 * CardWithDefinition creates a card and calls ResetAttributesFromYourDefinition, which copies
 * numbers and strings from the definition and clears the cached trigger and effect lists so they
 * are rebuilt on first read. Health, Strength and Shield add the continuous buffs, which
 * ResetContinuous clears and the AddContinuous methods rebuild. Each state change ends in
 * MarkCardAsChanged, which raises OnModelChanged so the attached view can refresh. Selector names
 * from the definition reach RunFilterFunction, which dispatches them through the dictionary filled
 * in the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;

//-------------------------
// Game card instances on which the game logic uses
//
// This class defines the game card and is used in
// conjunction with the GameCardView to show an image of the card

public class GameCard
{
    /** Constructor: Fills the function dictionary with the key names and corresponding func*/
    public GameCard()
    {
        // Each entry maps a selector name to a predicate that is run against this card. Type and
        // series entries such as "isGear" test the card that owns the dictionary and ignore the
        // argument. Path, opposition and identity entries such as "isPath" or "isThisCard" compare
        // this card with the argument. The dictionary is built per instance because the lambdas
        // capture this card.
        funcsDictionary = new Dictionary<string, Func<GameCard, bool>>() {
            {"isForces", (card) => IsForce },
            {"isRanger", (card) => TypeOfCard == CardType.Ranger },
            {"isGear", (card) => IsGear },
            {"isTactic", (card) => IsTactic },
            {"isEdge", (card)  => IsEdge },
            {"isAction", (card)  => IsAction },
            {"isZord", (card)  => TypeOfCard == CardType.Zord},
            {"isMegaZord", (card)  => TypeOfCard == CardType.MegaZord },
            {"isNotMegaZord", (card)  => TypeOfCard != CardType.MegaZord },
            {"isVillain",  (card) =>  Series == Series.Villain },
            {"isPath", (card) => IsPath(card) },
            {"isOpposing", (card) => IsOpposing(card) },
            {"isOpposingStrongerEnemy",   (card) =>  IsOpposingStrongerEnemy(card) },
            {"isOneRange", (card) => IsOneRange(card) },
            {"isThisCard", (card) => IsThisCard(card) },
            {"isTriggeringCard", (card) =>  IsTriggeringCard(card) },
            {"isTopCard", (card) => IsTopCard(card) },
            {"isUnder5Cost", (card) => IsUnder5Cost(card) },
            {"isUnder4Cost", (card) => IsUnder4Cost(card) },
            {"isUnder3Cost", (card) => IsUnder3Cost(card) },
            {"isUnder2Cost", (card) => IsUnder2Cost(card) },
            {"isUnder4Health", (card) => IsUnder4Health(card) },
            {"isUnder3Health", (card) => IsUnder3Health(card) },
            {"isUnder2Health", (card) => IsUnder2Health(card) },
            {"isNotThisCard", (card) => IsNotThisCard(card) },
            {"isQuick", (card) => IsQuick(card) },
            {"isNotQuick", (card) => IsNotQuick(card) },
            {"isOpposingEmptySlot", (card) => IsOpposingEmptySlot(card) },
            {"isThisCardOpposingEmptySlot", (card) => IsThisCardOpposingEmptySlot(card) },
            {"isNotDuration", (card) => IsNotDuration(card) },
            {"isAdjacentPath", (card) => IsAdjacentPath(card) },
            {"isSamurai", (card) => IsSamurai(card) },
            {"isNotSamurai", (card) => IsNotSamurai(card) },
            {"isMegaforce", (card) => IsMegaforce(card) },
            {"isNotMegaforce", (card) => IsNotMegaforce(card) },
            {"isSuperMegaforce", (card) => IsSuperMegaforce(card) },
            {"isNotSuperMegaforce", (card) => IsNotSuperMegaforce(card) },
            {"isMightyMorphin", (card) => IsMightyMorphin(card) },
            {"isNotMightyMorphin", (card) => IsNotMightyMorphin(card) },
            {"isNotGoldSamuraiRanger", (card) => IsNotGoldSamuraiRanger(card) },
            {"isDinoCharge", (card) => IsDinoCharge(card) },
            {"isNotDinoCharge", (card) => IsNotDinoCharge(card) },
            {"isDamaged", (card) => IsDamaged(card) },
            {"isUnique", (card) => IsUnique(card) },
            {"isCardTypeRanger", (card) => IsCardTypeRanger(card) },
            {"isCardOfSelf", (card) => IsCardOfSelf(card) },
            {"isCardTypeAction", (card) => IsCardTypeAction(card) },
            {"isCardTypeForces", (card) => IsCardTypeForces(card) },
            {"isCardOfOpponent", (card) => IsCardOfOpponent(card) },
            {"isEnemyInSamePath", (card) => IsEnemyInSamePath(card) },
            {"isWithDuration",(card) => IsWithDuration(card) },
            {"isNotNerodark", (card) => IsNotNerodark(card) },
            {"isCardTypeZordOrMegazord", (card) => IsCardTypeZordOrMegazord(card) },
            {"isCardTypeGearOrTactic", (card) => IsCardTypeGearOrTactic(card) },
            {"isCardTypeGearOrTacticOrEdge", (card) => IsCardTypeGearOrTacticOrEdge(card) },
            {"isCardNamePoisandra", (card) => IsCardNamePoisandra(card) },
            {"isCardNameVivix", (card) => IsCardNameVivix(card) },
            {"isHasActivationCost", (card) => IsHasActivationCost(card) },
            {"isInSamePath", (card) => IsInSamePath(card) },
            {"isHasOpposing", (card) => IsHasOpposing(card) },
            {"isHasOpposingWithLessHealth", (card) => IsHasOpposingWithLessHealth(card) },
            {"isCurrentAttackingCard", (card) => IsCurrentAttackingCard(card) },
        };
    }

    /// <summary>
    /// Identifier that ToString prints next to the name, so log lines can tell apart several copies
    /// of the same card.
    /// </summary>
    public uint CardTag;

    /// <summary>
    /// Lazily built AI selector names. A null or empty value means the getter rebuilds the name
    /// from the definition on its next read.
    /// </summary>
    private string _aiPlaySelector;
    private string _aiPlacementSelector;
    /// <summary>
    /// Path used by CardPath for Action cards, which never occupy a board slot.
    /// ResetAttributesFromYourDefinition sets it to -1.
    /// </summary>
    private int actionAttackPath;
    /// <summary>
    /// Set by the ability replacement methods and by RemoveAllAbilities. While it is set,
    /// OurEffectiveQuick returns effectiveQuick instead of the definition's quick number.
    /// </summary>
    private bool abilitiesReplaced;
    /// <summary>
    /// Quick value that ResetContinuous and AdjustReadyIfNeeded treat as the card's natural speed
    /// once its abilities have been replaced.
    /// </summary>
    private bool effectiveQuick;
    /// <summary>
    /// Base stats before continuous buffs. The public properties add the Continuous values on read.
    /// </summary>
    private int _health;
    private int _strength;
    private int _shield;
    private bool _isReady;
    /// <summary>
    /// Parsed effect caches. Null means the effect string has not been parsed yet, and
    /// PrimaryEffects or SecondaryEffects parse it on their next read.
    /// </summary>
    private List<Effect> _primaryEffects;
    private List<Effect> _secondaryEffects;

    /// <summary>
    /// Raised by MarkCardAsChanged after every state change that goes through it.
    /// </summary>
    public Action OnModelChanged;

    private Dictionary<string, Func<GameCard, bool>> funcsDictionary;

    /// <summary>
    /// Maps the definition's TriggerTiming string to a GameTrigger. An empty timing maps to None,
    /// so cards with no trigger resolve without logging an error.
    /// </summary>
    private readonly Dictionary<string, GameTrigger> TriggersDic = new Dictionary<string, GameTrigger>() {
        { string.Empty, GameTrigger.None },
        { "onOwnStart", GameTrigger.StartRound },
        { "onCast", GameTrigger.Cast },
        { "onActivation", GameTrigger.Activated },
        { "onDamaged", GameTrigger.TakingDamage },
        { "onCombatDamaged", GameTrigger.TakingCombatDamage },
        { "onDamaging", GameTrigger.Damaging },
        { "onDestroyed", GameTrigger.Destroyed },
        { "onCombatDestroyed", GameTrigger.CombatDestroyed },
        { "onDurationExpired", GameTrigger.DurationExpired },
        { "onDamagingSelf", GameTrigger.DamagingSelf },
        { "onDamagingOpponent", GameTrigger.DamagingOpponent },
        { "continuous", GameTrigger.Continuous },
        { "onMovement", GameTrigger.Movement },
        { "onOwnEnergyGain", GameTrigger.OwnEnergyGained },
        { "onEnemyTapToDraw", GameTrigger.EnemyTapToDraw },
        { "onEndTurn", GameTrigger.EndRound },
    };

    // Public properties

    public IReadOnlyCardDefinition CardDefinition { get; set; }
    /// <summary>
    /// Owning player. Board, hand, opponent and engine lookups all go through it, so it must be set
    /// before any board query or filter runs.
    /// </summary>
    public GamePlayer Player { get; set; }
    public ICardContainer Container { get; set; }
    /// <summary>
    /// Slot the card held before it went to the discard pile. When it is set, CardPath reads the
    /// path from this slot instead of the board.
    /// </summary>
    public ICardContainer LastSlotBeforeDP { get; set; }
    public CardView CardView { get; set; }

    public bool BlockDragging { get; set; }

    /// <summary>
    /// Example: a ready but non-agile card on the board is blocked, and so is a card in hand during
    /// the draw-cards animation. A card in hand during the drag phase of a started game is
    /// draggable unless BlockDragging is set.
    /// </summary>
    public bool CanBeDragged
    {
        get
        {
            // CanBeDragged builds "isBlocked" as the list of reasons that block dragging and returns
            // its negation: a card is draggable only when none of the conditions holds.
            var isBlocked = IsOnTheBoard && !(Ready && Agile);
                 // Each remaining check can only add a block, so the order among them does not
                 // change the result.
                 isBlocked = isBlocked || !Player.Engine.IsCardsDragPhase;
                 isBlocked = isBlocked || !Player.Engine.IsGameStarted;
                 isBlocked = isBlocked || AnimationController.Instance.IsDrawCardsPhase;
                 isBlocked = isBlocked || BlockDragging;
            return !isBlocked;
        }
    }

    public int Health
    {
        // Health is not clamped. Continuous debuffs can drive it to zero or below, and the
        // under-health filters read this buffed value.
        get { return _health + ContinuousHealth; }
        set
        {
            _health = value;
            MarkCardAsChanged();
        }
    }
    public int Strength
    {
        // Clamped at zero from below. Example: base 2 with a continuous -3 reads as 0, not -1.
        get { return (_strength + ContinuousStrength) >= 0 ? (_strength + ContinuousStrength) : 0; }
        set
        {
            _strength = value;
            MarkCardAsChanged();
        }
    }
    public int Shield
    {
        get
        {
			// The total is clamped to the range 0 to 1. Example: base 1 plus continuous 1 reads as
			// 1, and base 0 plus continuous -1 reads as 0.
			int shield = _shield + ContinuousShield;
			if (shield > 1) {
				shield = 1;
			}
			return (shield >= 0) ? shield : 0;
        }
        set {
            _shield = value;
            MarkCardAsChanged();
        }
    }

    /** The underlying health points without any continuous buffs/debuffs applied*/
    public int UnderlyingHealthPoints
    {
        get { return _health; }
    }

    /** The underlying strength points without any continuous buffs/debuffs applied*/
    public int UnderlyingStrengthPoints
    {
        get { return _strength; }
    }

    /// <summary>
    /// Cost values come from the definition. SetAbilityCost can change AbilityCost later, and the
    /// ability replacement methods can overwrite it.
    /// </summary>
    public int CastCost { get; private set; }
    public int Duration { get; private set; }
    public int AbilityCost { get; private set; }
    public bool Fast { get; private set; }
    public bool Agile { get; private set; }
    /// <summary>
    /// Ready is what lets a force attack and what lets an agile card on the board be dragged or
    /// moved. It is set on reset, when the card is placed from hand, and through SetReady.
    /// </summary>
    public bool Ready { get; private set; }
    /// <summary>
    /// A card counts as unique whenever its definition's unique number is positive.
    /// </summary>
    public bool Unique
    {
        get { return CardDefinition.UniqueNumber > 0; }
    }
    public CardType TypeOfCard { get; set; }

    /// <summary>
    /// The effect string is parsed on first read and kept. Every method that changes PrimaryEffect
    /// sets the cache back to null so that the next read parses the new string.
    /// </summary>
    public List<Effect> PrimaryEffects
    {
        get
        {
            if (_primaryEffects == null)
                _primaryEffects = EffectsFromString(PrimaryEffect);
            return _primaryEffects;
        }
        private set
        {
            _primaryEffects = value;
        }
    }

    public List<Effect> SecondaryEffects
    {
        get
        {
            if (_secondaryEffects == null)
                _secondaryEffects = EffectsFromString(SecondaryEffect);
            return _secondaryEffects;
        }
        private set
        {
            _secondaryEffects = value;
        }
    }

    public GameCard TriggeringCard { get; set; }
    public bool UnableToAttack { get; set; }
    public bool Unblockable { get; set; }
    /// <summary>
    /// Buffs that ResetContinuous clears to zero and the AddContinuous methods build up again. They
    /// are added on top of the base stats by the Health, Strength and Shield getters.
    /// </summary>
    public int ContinuousHealth { get; private set; }
    public int ContinuousStrength { get; private set; }
    public int ContinuousShield
	{
		get;
        private set;
	}
    public string ReceivedAnimation { get; set; }
    public bool IsUnderCombatAttack { get; set; }

    public string PrimaryTargetingMethod { get; private set; }
    public System.Collections.Generic.List<string> PrimaryTargetType { get; private set; }
    public System.Collections.Generic.List<BaseSelector> PrimaryFilterOr { get; private set; }
    public System.Collections.Generic.List<BaseSelector> PrimaryFilterAnd { get; private set; }
    public System.Collections.Generic.List<BaseSelector> PrimaryCompareFunction { get; private set; }
    public string PrimaryEffect { get; private set; }
    
    public string SecondaryTargetingMethod { get; private set; }
    public System.Collections.Generic.List<string> SecondaryTargetType { get; private set; }

    public System.Collections.Generic.List<BaseSelector> SecondaryFilterOr { get; private set; }
    public System.Collections.Generic.List<BaseSelector> SecondaryFilterAnd { get; private set; }
    public System.Collections.Generic.List<BaseSelector> SecondaryCompareFunction { get; private set; }
    public string SecondaryEffect { get; private set; }

    /// <summary>
    /// Selectors the triggering card must satisfy. An empty list means the trigger concerns this
    /// card itself, which is how ShouldTriggerAsSelfCast, ShouldTriggerAfterSelfMoves and
    /// TriggersOnTakingDamage tell the cases apart.
    /// </summary>
    public System.Collections.Generic.List<BaseSelector> TriggerCompareFunction { get; private set; }

    public string AbilityText { get; private set; }

    public string TriggerTiming { get; private set; }
    public string Animation { get; private set; }
    public string AnimationSelf { get; private set; }
    public string AnimationMelee { get; private set; }
    public bool IsSpecial { get { return CardDefinition.IsSpecial; } }

    public Series Series { get { return CardDefinition.Series; } }

    public string Name { get { return CardDefinition.Name; } }

    public string DisplayName { get { return LocalizationManager.Instance.GetLocalizedStringForKey(CardDefinition.DisplayName); } }

    /// <summary>
    /// Unknown is the "not yet resolved" marker set by reset, by ability replacement and by
    /// RemoveAllAbilities. Any other cached value, such as None from DisableTrap, is returned at
    /// once.
    /// </summary>
    public GameTrigger Trigger
    {
		get{
			if (cardTrigger != GameTrigger.Unknown)
				return cardTrigger;
	        // A successful lookup is not stored, so each read repeats it until cardTrigger leaves
	        // Unknown.
	        if (TriggersDic.ContainsKey(TriggerTiming))
            	return TriggersDic[TriggerTiming];
			// An unrecognised timing string is logged once and cached as None, so the card never
			// fires and the error is not repeated.
			GameLogger.LogError(String.Format("No Trigger for {0} found in {1}", TriggerTiming, ToString()));
			cardTrigger = GameTrigger.None;
			return cardTrigger;
		}
	}
	GameTrigger cardTrigger;

    public CardRarity Rarity { get; private set; }

    public string SpecialGameType
    {
        get
        {
            // PVP is checked first, so a definition flagged for both modes reports "two-player".
            if (CardDefinition.IsSpecialPVP)
                return "two-player";
            if (CardDefinition.IsSpecialPVE)
                return "single player";
            return "Not special";
        }
    }

    /// <summary>
    /// This reads the definition's duration, not the current Duration, so SetDurationAmount and
    /// IncrementDuration do not change the result.
    /// </summary>
    public bool IsDuration
    {
        get
        {
            return CardDefinition.DurationNumber > 0;
        }
    }

    /// <summary>
    /// True as soon as any parsed primary effect counters combat damage. A card with no primary
    /// effects is never combat immune.
    /// </summary>
    public bool IsCombatImmune
    {
        get
        {
            foreach (Effect pe in PrimaryEffects)
            {
                if (pe.IsCounterCombatDamageEffect)
                    return true;
            }

            return false;
        }
    }

    public bool IsActionImmune
    {
        get
        {
            return false;
        }
    }

    // MARK: Chameleon properties
    public string PosingAs { get; set; }

    public Series PosingAsSeries { get; set; }

    /// <summary>
    /// Requires all three conditions. A ready agile card still in hand gives false here, although
    /// CanBeMoved accepts it through the hand check.
    /// </summary>
    public bool IsReadyElusiveOnBoard
    {
        get
        {
            return Agile && Ready && Player.Board.ContainsCard(this);
        }
    }

    public bool CanBeMoved
    {
        get
        {
            return Player.Hand.ContainsCard(this) || IsReadyElusiveOnBoard;
        }
    }

    /// <summary>
    /// Forces are MegaZord, Zord, Ordinary and Ranger cards. MoveFromHandToSlot,
    /// ResetAttributesFromYourDefinition and IsOpposing treat them differently from back-row cards.
    /// </summary>
    public bool IsForce
    {
        get
        {
            return TypeOfCard == CardType.MegaZord || TypeOfCard == CardType.Zord || TypeOfCard == CardType.Ordinary || TypeOfCard == CardType.Ranger;
        }
    }

    public bool IsBackRowType
    {
        get
        {
            return TypeOfCard == CardType.Gear || TypeOfCard == CardType.Action || TypeOfCard == CardType.Tactic || TypeOfCard == CardType.Edge;
        }
    }

    public bool IsRanger
    {
        get { return TypeOfCard == CardType.Ranger; }
    }

    public bool IsAction
    {
        get { return TypeOfCard == CardType.Action; }
    }
    public bool IsGear
    {
        get { return TypeOfCard == CardType.Gear; }
    }
    public bool IsTactic
    {
        get { return TypeOfCard == CardType.Tactic; }
    }
    public bool IsEdge
    {
        get { return TypeOfCard == CardType.Edge; }
    }
    /// <summary>
    /// Reports the Unknown card type, which is also what an unrecognised type name resolves to.
    /// </summary>
    public bool IsPower
    {
        get { return TypeOfCard == CardType.Unknown; }
    }
    public bool IsOnTheBoard
    {
        get { return Player.Board.ContainsCard(this); }
    }

    public bool HasPrimaryTargetingSelected
    {
        get { return PrimaryTargetingMethod.Equals("selected"); }
    }
    public bool HasPrimaryTargetingAuto
    {
        get { return PrimaryTargetingMethod.Equals("auto"); }
    }

    public bool HasSecondaryTargetingSelected
    {
        get { return SecondaryTargetingMethod.Equals("selected"); }
    }

    /// <summary>
    /// Any trigger compare selector means the card reacts to other cards' events rather than only
    /// to its own.
    /// </summary>
    public bool ShouldTriggerForOthers
    {
        get
        {
            return TriggerCompareFunction.Count > 0;
        }
    }

    /// <summary>
    /// Action cards are excluded even when their trigger is Cast, so only non-action cards fire
    /// their own cast trigger here.
    /// </summary>
    public bool ShouldTriggerAsSelfCast
    {
        get {
			if (IsAction) {
				return false;
			}
            return Trigger == GameTrigger.Cast && TriggerCompareFunction.Count == 0;
        }
    }

    public bool ShouldTriggerAfterSelfMoves
    {
        get { return Trigger == GameTrigger.Movement && TriggerCompareFunction.Count == 0; }
    }

    /// <summary>
    /// Scans the parsed primary effects and stops at the first counter effect. An empty list gives
    /// false.
    /// </summary>
    public bool HasPrimaryEffectCountering
    {
        get
        {
            foreach (Effect effect in PrimaryEffects)
            {
                if (effect.IsCounterEffect)
                    return true;
            }
            return false;
        }
    }

    public bool HasPrimaryEffectCounterAndKeep
    {
        get
        {
            foreach (Effect effect in PrimaryEffects)
            {
                if (effect.IsCounterAndKeepEffect)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// True when any selector in the primary OR filter is a path selector. HasPrimaryFilterPath
    /// combines it with the AND-filter version.
    /// </summary>
    public bool HasPrimaryORFilterPath
    {
        get
        {
            foreach (var sel in PrimaryFilterOr)
            {
                if (sel.IsPath)
                    return true;
            }
            return false;
        }
    }

    public bool HasPrimaryANDFilterPath
    {
        get
        {
            foreach (var sel in PrimaryFilterAnd)
            {
                if (sel.IsPath)
                    return true;
            }
            return false;
        }
    }

    public bool HasPrimaryFilterPath
    {
        get { return HasPrimaryORFilterPath || HasPrimaryANDFilterPath; }
    }

    public bool TriggersOnStartRound
    {
        get { return Trigger == GameTrigger.StartRound; }
    }

    public bool TriggersOnTakingDamage
    {
        get 
        { 
			return Trigger == GameTrigger.TakingDamage 
				&& TriggerCompareFunction.Count == 0//Wild Force Falcon Lazer can take damage as any card with trigger
				&& Ready;//fixes all situations
        }
    }

	/// <summary>
	/// Both conditions are needed: a ready card whose trigger is something other than Activated
	/// cannot be activated.
	/// </summary>
	public bool CanBeActivated    {
		get {
			return Ready && Trigger == GameTrigger.Activated;
		}
	}

    /// <summary>
    /// Sound is picked in order: the definition's cast sound, then a sound named after the card
    /// with spaces removed, then the generic placement sound.
    /// </summary>
    public void PlayCastSound()
    {
        string castSound = CardDefinition.CastSound;

        if (!String.IsNullOrEmpty(castSound))
        {
            AudioController.Instance.PlayEffectSound(castSound);
        }
		else
        {
            // Example: a card named "Blue Ranger" looks up the sound "BlueRanger".
            string cardNameAsSoundname = Name.Replace(" ", string.Empty);

            if (AudioController.Instance.IsExist(cardNameAsSoundname))
            {
                AudioController.Instance.PlayEffectSound(cardNameAsSoundname);
            }
            else
            {
                AudioController.Instance.PlaySound("CardPlaceOnBoard");
            }
        }
    }

    /** MoveToNewContainer: Informs the card that it has moved to a new container that is passed as a parameter
     * This method does not actually change the container that the card is in. That is the responsibility of the
     * container object and is called by calling the AddCard or RemoveCard method.*/
    public void MoveToNewContainer(ICardContainer container)
    {
        container.AddCard(this);
    }

    // MARK: Moves
    public void MoveToDiscardPile() 
    {
		GameLogger.Log(String.Format("MoveToDiscardPile: {0}", this));
        Player.DiscardPile.AddCard(this);
    }

    /// <summary>
    /// The card is added to the slot first. Forces are then readied only if they are fast. Back-row
    /// cards keep the Ready value they already had.
    /// </summary>
    public void MoveFromHandToSlot(GameCardContainer slot)
    {
        slot.AddCard(this);
        if (IsForce)
            Ready = Fast;
    }

    /// <summary>
    /// Returns the path index this card counts as being in, for path-based filters.
    /// </summary>
    public int CardPath()
    {
        // Action cards take the path stored by SetCardAttackPath, which is -1 until it is set.
        if (IsAction)
        {
            return actionAttackPath;
        }

        // The saved slot takes priority over the board, so a destroyed card still reports the path
        // it died in.
        if (LastSlotBeforeDP != null) // card was in DP, use 'LastSlotBeforeDP' for calculations
        {
            return (LastSlotBeforeDP as GameSlot).SlotIndex;
        }
        else
        {
            return Player.Board.PathOfCard(this);
        }
    }
    public void SetCardAttackPath(int somePath)
    {
        actionAttackPath = somePath;
    }

	/// <summary>
	/// The play selector is "assess" followed by the definition's AiPlay value. An empty AiPlay
	/// returns an empty string and nothing is cached, so the definition is read again next time.
	/// </summary>
	public string AiPlaySelector
	{
		get
        {
            if (string.IsNullOrEmpty(_aiPlaySelector))
            {
                if (string.IsNullOrEmpty(CardDefinition.AiPlay))
                    return string.Empty;
                _aiPlaySelector = string.Format("assess{0}", CardDefinition.AiPlay);
            }
			return _aiPlaySelector;
		}
	}

	/// <summary>
	/// Defaults to "Forces" when the definition has no AiPlacement. Otherwise it is "assess"
	/// followed by the placement name. The result is cached after the first read.
	/// </summary>
	public string AiPlacementSelector
	{
		get
        {
            if (string.IsNullOrEmpty(_aiPlacementSelector))
            {
                string aiPlacement = "Forces";
                if (!string.IsNullOrEmpty(CardDefinition.AiPlacement))
                    aiPlacement = string.Format("assess{0}", CardDefinition.AiPlacement);
                _aiPlacementSelector = aiPlacement;
            }
			return _aiPlacementSelector;
		}
	}

    /// <summary>
    /// The checks run in order and the first one that matches decides. A card tagged as a support
    /// power returns 1 before the path check is reached. EnemyRatingAdjustment follows the same
    /// order and gives the same values.
    /// </summary>
    public int FriendlyRatingAdjustment
    {
        get
        {
            if (IsSupportPower) // support powers (actions with friendly targeting rather than enemy), we're willing to overlevel pay a little more.
                return 1;
            if (IsHarmfulToEnemy) // harmful powers we're willing to overlevel pay a little more.
                return 1;
            if (IsHarmfulToPath) //ouch
            {
                return 2;
            }
            return 0; // normal behaviour.
        }
    }
    public int EnemyRatingAdjustment
    {
        get
        {
            if (IsSupportPower) // support powers (actions with friendly targeting rather than enemy), we're willing to overlevel pay a little more.
                return 1;
            if (IsHarmfulToEnemy) // harmful powers we're willing to overlevel pay a little more.
                return 1;
            if (IsHarmfulToPath) // ouch
                return 2;
            return 0; // normal behaviour.
        }
    }

	/// <summary>
	/// These classification properties compare the definition's AiPlacement tag exactly, so each
	/// card matches at most one of them.
	/// </summary>
	public bool IsNeutralPower
	{
		get { return CardDefinition.AiPlacement.Equals("NeutralPower"); }
	}

    /// Power that can harm enemies.
    public bool IsHarmfulToEnemy
    {
        get { return CardDefinition.AiPlacement.Equals("HarmfulToEnemy"); }
    }
    /// Power that can harm a whole enemy path.
    public bool IsHarmfulToPath
    {
        get { return CardDefinition.AiPlacement.Equals("HarmfulToPath"); }
    }
    /// Power that can harm the whole enemy board.
    public bool IsHarmfulToBoard
    {
        get { return CardDefinition.AiPlacement.Equals("HarmfulToBoard"); }
    }
    /// Power that helps friendly cards
    public bool IsSupportPower
    {
        get { return CardDefinition.AiPlacement.Equals("SupportPower"); }
    }

	/// <summary>
	/// Substring match on the AiPlay value, so any play selector containing "UseFor" qualifies.
	/// </summary>
	public bool IsUsedForPower
	{
		get { return CardDefinition.AiPlay.Contains("UseFor"); }
	}

    ///If we were to overcast a card, how much of an garbage fee we'd pay for.  Positive is bad, nagative or zero are good for us.
    public int OvercastRatingOffset ()
    {
        // Example: CastCost 3, defined strength 2 with current 4, defined health 5 with current 2.
        // This gives -3 + (2 - 4) + 3 / 2 = -3 - 2 + 1 = -4. The health term uses integer
        // division, so a one-point health loss adds nothing.
        int result = 0; // nice to have, as we can overlevel.
        result -= CastCost; // killing the GC is bad.
        /// if strength has changed, we'd rather play it.
        int compareStrength = CardDefinition.CombatStrengthNumber;
        result += compareStrength - _strength; // mirrors settings in Random_Forces

        int compareHealth = CardDefinition.HealthNumber; // lower health is less desirable, but mito-kazondji may lower health so we'll not weigh too heavily.
        int healthDelta = compareHealth - _health;
        result += healthDelta / 2;
        return result;
    }


    /// Does this card sacrifice/destroy itself when its power is used?
    public bool WillSacrificeWhenUsed()
    {
        //If its filter_or has selectors not including the card itself
        if (SecondaryFilterOr.Count > 0)
        {
            // Only the last selector is checked. If it names a card other than this one, the card
            // is not sacrificing itself.
            var sel = SecondaryFilterOr.Last();
            if (!sel.IsThisCard)
                return false;
        }

        //If any of its secondary effects are not destroy do we really want to sacrifice it?
        if (SecondaryEffects.Count > 0)
        {
            // Only the last secondary effect is checked. With both lists empty the method falls
            // through and reports true.
            var eff = SecondaryEffects.Last();
            if (!eff.IsDestroyEffect)
                return false;

        }
        return true;
    }

    /**
     * Returns the difference between Strength/Health on the GC and its definition
     */
    public int AttributesDifference()
    {
        // The strength difference counts in both directions, but health counts only when it is
        // above the definition. Example: defined 3/4 with current 5/2 gives 2 + 0 = 2.
        int difference = 0;
        if (CardDefinition.CombatStrengthNumber != _strength)
        {
            difference += _strength - CardDefinition.CombatStrengthNumber;
        }

        if (CardDefinition.HealthNumber < _health)  // only for clucked chickens are they lower.
        {
            difference += _health - CardDefinition.HealthNumber;
        }

        return difference;
    }

    // MARK: Card functions

    /*
     * Sets up the gamecard with the data passed in.
     * Returns reference to the inited gamecard.  Null if invalid definition passed in
     * */
    public static GameCard CardWithDefinition(IReadOnlyCardDefinition cardDefinition)
    {
        // A null definition is logged and gives null, so callers must check the result before
        // using it.
        if (cardDefinition == null)
        {
            GameLogger.LogError("cardDefinition passed null definition");
            return null;
        }
        GameCard card = new GameCard ();
		card.CardDefinition = cardDefinition;
		// The constructor has already filled the selector dictionary. The reset then loads every
		// attribute from the definition just assigned.
		card.ResetAttributesFromYourDefinition ();
        return card;
    }

    /// <summary>
    /// Does nothing when no listener is attached, so cards without a view can change state safely.
    /// </summary>
    public void MarkCardAsChanged()
    {
        if (OnModelChanged != null)
        {
            OnModelChanged();
        }
    }

    /// <summary>
    /// Reloads every attribute from CardDefinition and drops all replacements, AI selector caches,
    /// parsed effects and the resolved trigger. Continuous buffs are not touched here.
    /// </summary>
    public void ResetAttributesFromYourDefinition()
    {
		actionAttackPath = -1;
        _aiPlaySelector = null;
        _aiPlacementSelector = null;
        _health = CardDefinition.HealthNumber;
        _strength = CardDefinition.CombatStrengthNumber;
        Fast = CardDefinition.QuickNumber > 0;
        // Assigned through the Shield property, which also raises OnModelChanged.
        Shield = CardDefinition.ShieldNumber;
        Agile = CardDefinition.ElusiveNumber > 0;
        CastCost = CardDefinition.CastCostNumber;
        AbilityCost = CardDefinition.AbilityCostNumber;
        // TypeOfCard must be set before Ready is computed below, because IsForce reads it.
        TypeOfCard = CardDatabase.GetCardTypeByString(CardDefinition.CardTypeName);
        Rarity = CardDatabase.GetCardRarityByString(CardDefinition.RarityType);
        Duration = CardDefinition.DurationNumber;
        TriggerTiming = CardDefinition.TriggerTiming;
        AbilityText = LocalizationManager.Instance.GetLocalizedStringForKey(CardDefinition.AbilityText);

        PrimaryEffect = CardDefinition.PrimaryEffect;
        SecondaryEffect = CardDefinition.SecondaryEffect;

        // The selector lists are rebuilt as new lists here, which also detaches any lists shared
        // through ReplaceAbilitiesWith.
        PrimaryFilterAnd = SelectorsFromString(CardDefinition.PrimaryFilterAnd);
        SecondaryFilterAnd = SelectorsFromString(CardDefinition.SecondaryFilterAnd);
        PrimaryCompareFunction = SelectorsFromString(CardDefinition.PrimaryCompareFunction);
        TriggerCompareFunction = SelectorsFromString(CardDefinition.TriggerCompareFunction);
        SecondaryCompareFunction= SelectorsFromString(CardDefinition.SecondaryCompareFunction);

        PrimaryFilterOr = SelectorsFromString(CardDefinition.PrimaryFilterOr);
        SecondaryFilterOr = SelectorsFromString(CardDefinition.SecondaryFilterOr);

        PrimaryTargetType = FilterSetFromString(CardDefinition.PrimaryTargetType);
        SecondaryTargetType = FilterSetFromString(CardDefinition.SecondaryTargetType);

        PrimaryTargetingMethod = CardDefinition.PrimaryTargetingMethod;
        SecondaryTargetingMethod = CardDefinition.SecondaryTargetingMethod;

        Animation = CardDefinition.Animation;
        AnimationSelf = CardDefinition.AnimationSelf;
        AnimationMelee = CardDefinition.AnimationMelee;
        
		Ready = Fast || !IsForce; // FORCES are gettin back-row Cant attack on first turn.
        
		// These values mark the trigger and both effect lists as unresolved, so they are rebuilt
		// from the strings loaded above.
		cardTrigger = GameTrigger.Unknown;
        _primaryEffects = null;
        _secondaryEffects = null;

        effectiveQuick = Fast;
        PosingAs = string.Empty;
        PosingAsSeries = Series.None;
        MarkCardAsChanged();
    }

    /// <summary>
    /// Copies the other card's abilities, keywords and speed while keeping this card's stats and
    /// identity. A null card leaves this card unchanged.
    /// </summary>
    public void ReplaceAbilitiesWith(GameCard card)
    {
        if (card == null)
        {
            return;
        }

        // Copying the other card's resolved AI selectors stores them as non-empty strings, so this
        // card's getters do not rebuild them from its own definition.
        _aiPlaySelector = card.AiPlaySelector;
        _aiPlacementSelector = card.AiPlacementSelector;

        AbilityText = card.AbilityText;
        AbilityCost = card.AbilityCost;

        PrimaryEffect = card.PrimaryEffect;
        SecondaryEffect = card.SecondaryEffect;

        // The selector lists are assigned by reference, so both cards share them; RemoveAllAbilities
        // gives a card new empty lists instead of clearing the shared ones.
        PrimaryFilterAnd = card.PrimaryFilterAnd;
        SecondaryFilterAnd = card.SecondaryFilterAnd;
        PrimaryCompareFunction = card.PrimaryCompareFunction;
         TriggerCompareFunction = card.TriggerCompareFunction;
        PrimaryFilterOr = card.PrimaryFilterOr;
        SecondaryFilterOr = card.SecondaryFilterOr;
           
        PrimaryTargetType = card.PrimaryTargetType;
        SecondaryTargetType = card.SecondaryTargetType;

        PrimaryTargetingMethod = card.PrimaryTargetingMethod;
        SecondaryTargetingMethod = card.SecondaryTargetingMethod;

        // Only the timing string is copied. The trigger is set back to Unknown further down so
        // that it is resolved again from this string.
        TriggerTiming = card.TriggerTiming;
        Agile = card.Agile;
        Shield = card.Shield;

        Animation = card.Animation;
        AnimationSelf = card.AnimationSelf;
        AnimationMelee = card.AnimationMelee;
        ReceivedAnimation = card.ReceivedAnimation;


        // From here on, OurEffectiveQuick returns the copied card's Fast value. ResetContinuous
        // and AdjustReadyIfNeeded then treat that as this card's natural speed.
        abilitiesReplaced = true;
        effectiveQuick = card.Fast;
        Fast = effectiveQuick;

        cardTrigger = GameTrigger.Unknown;
        _primaryEffects = null;
        _secondaryEffects = null;
        MarkCardAsChanged();
    }
	
	/** Replaces power of copied card without overriding original (that is single use) power*/
	public void ReplaceSpecialAbilitiesFrom(GameCard card)
	{
        // Copies the same ability fields as ReplaceAbilitiesWith but leaves Agile, Shield,
        // ReceivedAnimation, Fast and effectiveQuick as they are. The card keeps its own keywords
        // and speed.
        if (card == null)
        {
            return;
        }

        _aiPlaySelector = card.AiPlaySelector;
        _aiPlacementSelector = card.AiPlacementSelector;

        AbilityText = card.AbilityText;
        AbilityCost = card.AbilityCost;

        PrimaryEffect = card.PrimaryEffect;
        SecondaryEffect = card.SecondaryEffect;

        PrimaryFilterAnd = card.PrimaryFilterAnd;
        SecondaryFilterAnd = card.SecondaryFilterAnd;
		PrimaryCompareFunction = card.PrimaryCompareFunction;
         TriggerCompareFunction = card.TriggerCompareFunction;
        PrimaryFilterOr = card.PrimaryFilterOr;
        SecondaryFilterOr = card.SecondaryFilterOr;
           
        PrimaryTargetType = card.PrimaryTargetType;
        SecondaryTargetType = card.SecondaryTargetType;

        PrimaryTargetingMethod = card.PrimaryTargetingMethod;
        SecondaryTargetingMethod = card.SecondaryTargetingMethod;

        TriggerTiming = card.TriggerTiming;

        Animation = card.Animation;
        AnimationSelf = card.AnimationSelf;
        AnimationMelee = card.AnimationMelee;

        // abilitiesReplaced is set here without changing effectiveQuick, so OurEffectiveQuick
        // returns whatever effectiveQuick already held.
        abilitiesReplaced = true;

        cardTrigger = GameTrigger.Unknown;
        _primaryEffects = null;
        _secondaryEffects = null;
        MarkCardAsChanged();
	}

    /// <summary>
    /// Abilities are copied first, then the other card's base health and strength. Continuous buffs
    /// on this card are kept and still add on top.
    /// </summary>
    public void ReplaceAllWith(GameCard card)
    {
        ReplaceAbilitiesWith(card);
        _health = card.UnderlyingHealthPoints;
        _strength = card.UnderlyingStrengthPoints;

        MarkCardAsChanged();
    }

    /// <summary>
    /// Strips every ability and keyword and leaves the card with empty selector lists, no effects
    /// and no trigger. Stats are kept.
    /// </summary>
    public void RemoveAllAbilities()
    {
        cardTrigger = GameTrigger.Unknown;
        TriggerTiming = string.Empty;
        AbilityText = string.Empty;
        PrimaryTargetingMethod = string.Empty;
        SecondaryTargetingMethod = string.Empty;
        Agile = false;
        Shield = 0;
        abilitiesReplaced = true;
        effectiveQuick = false;
        Fast = false;

        PrimaryEffect = string.Empty;
        // New lists are assigned rather than clearing the old ones, so lists shared with another
        // card through ReplaceAbilitiesWith are left intact.
        PrimaryCompareFunction = new List<BaseSelector>();
        PrimaryFilterAnd = new List<BaseSelector>();
        PrimaryFilterOr = new List<BaseSelector>();
        PrimaryTargetType = new List<string>();

        SecondaryEffect= string.Empty;
        TriggerCompareFunction = new List<BaseSelector>();
        SecondaryFilterAnd = new List<BaseSelector>();
        SecondaryFilterOr = new List<BaseSelector>();
        SecondaryTargetType = new List<string>();

        // If the caches are null, these reads first parse the effect strings emptied above, which
        // yields empty lists. Clear then runs on those lists.
        PrimaryEffects.Clear();
        SecondaryEffects.Clear();

        // Empty selector strings are not treated as cached, so the next read of either getter
        // rebuilds them from the definition.
        _aiPlacementSelector = string.Empty;
        _aiPlaySelector = string.Empty;
        MarkCardAsChanged();
    }

    /// <summary>
    /// Clears all continuous buffs and status flags and sets Fast back to the card's natural speed.
    /// The continuous totals can then be recomputed from scratch.
    /// </summary>
    public void ResetContinuous()
    {
        UnableToAttack = false;
        Unblockable = false;
        // Restores the speed from the definition, or from the replacement speed if abilities were
        // replaced, and drops any temporary quick granted since.
        Fast = OurEffectiveQuick();

        ContinuousHealth = 0;
        ContinuousStrength = 0;
        ContinuousShield = 0;
        MarkCardAsChanged();
    }

    /// <summary>
    /// Example: a slow card given Fast keeps a Fast that differs from its natural speed, so it
    /// becomes ready at once. A card whose Fast matches its natural speed keeps its Ready state.
    /// </summary>
    public void AdjustReadyIfNeeded()
    {
        if (Fast != OurEffectiveQuick())
            SetReady(Fast);

        // Runs whether or not readiness changed, so the player always records this card as the
        // last one cast.
        Player.LastCastCardName = Name;
    }

    /// <summary>
    /// Sets a new duration only when the current one is zero or less. Example: Duration -2 and
    /// amount 3 first add 2 to reach 0 and then add 3, which gives 3. A current Duration of 1
    /// ignores the call.
    /// </summary>
    public void SetDurationAmount(int amount)
    {
        if (Duration > 0) // cant overwrite existing duration
        {
            return;
        }
        if (Duration < 0) // reset a negative duration before applying the new amount
        {
            IncrementDuration(-Duration);
        }

        IncrementDuration(amount);
    }

    public void IncrementDuration(int points)
    {
        Duration += points;
        MarkCardAsChanged();
    }

    /// <summary>
    /// This method changes only the base value and does not raise OnModelChanged itself.
    /// </summary>
    public void IncrementHealthWith(int points)
    {
        _health += points;
    }

    /// <summary>
    /// The base strength is clamped at zero. Example: base 2 with points -5 gives 0.
    /// </summary>
    public void IncrementStrengthWith(int points)
    {
        _strength += points;
        if (_strength < 0)
            _strength = 0;
        MarkCardAsChanged();
    }

    public void SetFast(bool fast)
    {
        Fast = fast;
        MarkCardAsChanged();
    }

    public void SetAgile(bool agile)
    {
        Agile = agile;
        MarkCardAsChanged();
    }

    /// <summary>
    /// The first parenthesised span in the ability text is rewritten to show the new cost. Example:
    /// with cost 3, "Activate (2): ..." becomes "Activate (3): ...".
    /// </summary>
    public void SetAbilityCost(int cost)
    {
        AbilityCost = cost;

        int openIndex = AbilityText.IndexOf('(');
        int closeIndex = AbilityText.IndexOf(')');
        if (openIndex >= 0 && closeIndex >= 0)
        {
            // Replace rewrites every occurrence of the matched span, not only the first one.
            string toReplace = AbilityText.Substring(openIndex, closeIndex - openIndex + 1);
            AbilityText = AbilityText.Replace(toReplace, string.Format("({0})", AbilityCost));
        }
        MarkCardAsChanged();
    }

    /// <summary>
    /// SetReady and the setters below route through MarkCardAsChanged, so the view refreshes on
    /// each change.
    /// </summary>
    public void SetReady(bool ready)
    {
        Ready = ready;
        MarkCardAsChanged();
    }

    /// <summary>
    /// Continuous adders accumulate. Several effects applying +1 each add up until ResetContinuous
    /// clears them.
    /// </summary>
    public void AddContionuousStrength(int amount)
    {
        ContinuousStrength += amount;
        MarkCardAsChanged();
    }

    public void AddContinuousHealth(int amount)
    {
        ContinuousHealth += amount;
        MarkCardAsChanged();
    }

    public void AddContinuousShield(int amount)
    {
        ContinuousShield += amount;
        MarkCardAsChanged();
    }

    /**
     * Disables the trap
     */
    public void DisableTrap()
    {
		// Setting None rather than Unknown makes the Trigger getter return None at once and stops
		// it from resolving TriggerTiming again.
		cardTrigger = GameTrigger.None;
		GameLogger.Log(String.Format("DisableTrap: {0}", this));
    }

    /// <summary>
    /// Natural speed of the card: the definition's quick number, or after any ability replacement
    /// the effectiveQuick value stored at that time.
    /// </summary>
    private bool OurEffectiveQuick()
    {
        if (abilitiesReplaced)
        {
            return effectiveQuick;
        }

        return CardDefinition.QuickNumber > 0;
    }

    //MARK: - Filters

    /*
	     * Takes in a string like "{ effect1, somethingelse, effect2 }" and parses it into a list of <Effect>
	     * */
    private List<Effect> EffectsFromString(string effectString)
    {

        // A null or empty string gives a new empty list, which callers may clear or extend.
        if (string.IsNullOrEmpty(effectString))
            return new List<Effect>(0);
        // Splitting on both comma and space means braces and empty pieces also reach
        // EffectWithString.
        string[] paramsStrings = effectString.Split(new char[] { ',', ' ' });
        var parameters = new List<Effect>();

        foreach (string paramString in paramsStrings)
        {
            // Pieces for which EffectWithString returns null are skipped, so unparseable tokens
            // drop out silently.
            Effect param = Effect.EffectWithString(paramString);
            if (param != null)
                parameters.Add(param);
        }

        return parameters;
    }

    /// <summary>
    /// Parses a selector list the same way effects are parsed: split on comma and space, keep the
    /// non-null results. A null or empty input gives an empty list.
    /// </summary>
    private List<BaseSelector> SelectorsFromString(string filtersString)
    {
        if (string.IsNullOrEmpty(filtersString))
            return new List<BaseSelector>(0);
        string[] paramsStrings = filtersString.Split(new char[] { ',', ' ' });
        var parameters = new List<BaseSelector>();

        foreach (string paramString in paramsStrings)
        {
            var param = BaseSelector.BaseSelectorWithString(paramString);
            if (param != null)
                parameters.Add(param);
        }

        return parameters;
    }

    private List<string> FilterSetFromString(string filtersString)
    {
        if (string.IsNullOrEmpty(filtersString))
            return new List<string>(0);
        // ", " is listed first so that "a, b" gives "a" and "b". Empty pieces are dropped.
        return new List<string>(filtersString.Split(new string[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Uses the buffed Strength and Health. An unrecognised attribute name gives -1.
    /// </summary>
    public int AttributeFromString(string attr)
    {
        switch (attr)
        {
            case "CastCost":
                return CastCost;
            case "Strength":
                return Strength;
            case "Health":
                return Health;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Non-rangers give an empty string. For rangers, the first color in the array that appears in
    /// the lowercased name wins. Example: a name containing both "black" and "gold" gives "black".
    /// </summary>
    public string RangerColor()
    {
        if (!IsRanger)
            return String.Empty;
        String[] possibleColors = new string[] { "blue", "yellow", "red", "pink", "black", "green", "silver", "gold" };
        String color = String.Empty;

        foreach (String col in possibleColors)
        {
            if (Name.ToLower().Contains(col))
            {
                color = col;
                break;
            }
        }

        return color;
    }

    //this is so "OR" filters work
    public bool FilterORAgainstCard(GameCard card, List<BaseSelector> filterSet)
    {
        // Any on an empty filter set gives false, so an empty OR filter matches no card.
        return filterSet.Any(sel => RunFilterFunction(sel.SelectorIsName, card));
    }

    //this is so "AND" filters work
    public bool FilterANDAgainstCard(GameCard card, List<BaseSelector> filterSet)
    {
        // All on an empty filter set gives true, so an empty AND filter matches every card.
        return filterSet.All(sel => RunFilterFunction(sel.SelectorIsName, card));
    }

    /// <summary>
    /// Evaluates the other card's trigger compare selectors through this card's predicates, with
    /// the other card as argument. A card with no trigger selectors always matches.
    /// </summary>
    public bool IsMatchingAllTriggerCompareFunctionsOfCard(GameCard filterCard)
    {
        List<BaseSelector> filterSet = filterCard.TriggerCompareFunction;
        if (filterSet.Count == 0)
            return true;
        return filterSet.All(sel => RunFilterFunction(sel.SelectorIsName, filterCard));
    }

    /// with it's stats and identifier.
    public override string ToString()
    {
		// Example output: "Rdy Name 12 3/4 ContainerName". Stats appear only for forces and the
		// location only when a container is set.
		string extra = string.Format("{0} {1} {2}", Ready ? "Rdy" : "NotRdy", Name, CardTag.ToString());
        // stats
        if (IsForce)
        {
            extra += " " + string.Format("{0}/{1}", Strength.ToString(), Health.ToString());
        }

        // Location
        if (Container != null)
        {
            extra += " " + (Container as GameCardContainer).ContainerName;
        }

        return extra;
    }

    /// <summary>
    /// An unknown selector name is logged and treated as passing. It then never blocks an AND
    /// filter and on its own satisfies an OR filter.
    /// </summary>
    public bool RunFilterFunction(string funcName, GameCard card)
    {
        if (funcsDictionary.ContainsKey(funcName))
            return funcsDictionary[funcName](card);
        GameLogger.LogWarning(String.Format("Card Compare func \"{0}\" was not found", funcName));
        return true;
    }

    //These account for variations in the naming among card definitions
    //MARK: Type Filters
    private bool IsNotPower(GameCard cardToFilter)
    {
        return TypeOfCard != CardType.Edge;
    }

    //MARK: State Filters
    private bool IsNotReady(GameCard cardToFilter)
    {
        return !Ready;
    }

    //Other Filters
    private bool IsPath(GameCard cardToFilter)
    {
        // Two negative paths count as the same path. Example: an action card with no attack path
        // (-1) and a card off the board both match.
        var otherPath = cardToFilter.CardPath();
        var ownPath = CardPath();
        return otherPath < 0 && ownPath < 0 || otherPath == ownPath;
    }

    private bool IsAdjacentPath(GameCard cardToFilter)
    {
        var otherPath = cardToFilter.CardPath();
        var ownPath = CardPath();
        // Adjacent means the indices differ by exactly one, such as paths 2 and 3. Both negative
        // also counts as adjacent.
        return otherPath < 0 && ownPath < 0 || UnityEngine.Mathf.Abs(otherPath - ownPath) == 1;
    }

    /// <summary>
    /// Compares this card's type with the card in the opposite slot. An empty opposite slot gives
    /// false here and true in the OrEmpty version.
    /// </summary>
    private bool IsMatchingOpposite(GameCard cardToFilter)
    {
        var oppSlot = Player.Opponent.Board.SlotOpposingSlot(Container as GameSlot);
		GameLogger.Log(String.Format("IsMatchingOpposite: {0} with {1}", this, oppSlot));
        if (oppSlot.Card == null)
            return false;
        return TypeOfCard == oppSlot.Card.TypeOfCard;
    }

    private bool IsMatchingOppositeOrEmpty(GameCard cardToFilter)
    {
        var oppSlot = Player.Opponent.Board.SlotOpposingSlot(Container as GameSlot);
		GameLogger.Log(String.Format("IsMatchingOppositeOrEmpty: {0} with {1}", this, oppSlot));
        if (oppSlot.Card == null)
            return true;
        return TypeOfCard == oppSlot.Card.TypeOfCard;
    }

    private bool IsOpposingRanger(GameCard cardToFilter)
    {
        var oppSlot = Player.Opponent.Board.SlotOpposingSlot(Container as GameSlot);
		GameLogger.Log(String.Format("IsOpposingRanger: {0} with {1}", this, oppSlot));
        if (oppSlot.Card == null)
            return false;
        return oppSlot.Card.IsRanger;
    }

    /// <summary>
    /// Tests only this card against the engine's current attacker. The argument is not used.
    /// </summary>
    private bool IsCurrentAttackingCard(GameCard gameCard)
    {
        return this == Player.Engine.CurrentAttackingCard;
    }

    /// <summary>
    /// True only when both cards are forces and IsPath puts them in the same path.
    /// </summary>
    private bool IsOpposing(GameCard cardToFilter)
    {
        if (IsForce && cardToFilter.IsForce && IsPath(cardToFilter))
            return true;
        return false;
    }

    /// <summary>
    /// Uses the front slot facing this card's container. It is false when there is no such slot or
    /// the slot holds no card.
    /// </summary>
    private bool IsHasOpposing(GameCard gameCard)
    {
		var oppSlot = Player.Opponent.Board.FrontSlotOpposingSlot(Container as GameSlot);
        if (oppSlot == null)
            return false;
        return !(oppSlot.Card == null);
    }

    /// <summary>
    /// Strictly more buffed health than the front opposing card is required. Equal health gives
    /// false.
    /// </summary>
    private bool IsHasOpposingWithLessHealth(GameCard gameCard)
    {
        var oppSlot = Player.Opponent.Board.FrontSlotOpposingSlot(Container as GameSlot);
        if (oppSlot == null || oppSlot.Card == null)
            return false;
        return Health > oppSlot.Card.Health;
    }

    public bool IsOpposingEmptySlot(GameCard cardToFilter)
    {
        var oppSlot = Player.Opponent.Board.EmptySlotOpposingSlot(Container as GameSlot);
        return !(oppSlot == null);
    }

    /// <summary>
    /// Unlike the neighbouring checks, this one looks from the argument card's side, asking its
    /// opponent's board for a slot facing the argument's container.
    /// </summary>
    private bool IsThisCardOpposingEmptySlot(GameCard cardToFilter)
    {
        var oppSlot = cardToFilter.Player.Opponent.Board.AvaliableSlotOpposingSlot(cardToFilter.Container as GameSlot);
        return !(oppSlot == null);
    }

    /// <summary>
    /// Compares buffed strength with the front opposing card. A missing slot or card gives false.
    /// </summary>
    private bool IsOpposingStrongerEnemy(GameCard cardToFilter)
    {
        var oppSlot = Player.Opponent.Board.FrontSlotOpposingSlot(Container as GameSlot);
        return ((oppSlot != null) && (oppSlot.Card != null) && oppSlot.Card.Strength > Strength);
    }

    /// <summary>
    /// Both cards must be on their own player's board, so a card in hand or in the discard pile is
    /// never in range, whatever its path.
    /// </summary>
    private bool IsOneRange(GameCard cardToFilter)
    {
        if (!cardToFilter.Player.Board.ContainsCard(cardToFilter) || !Player.Board.ContainsCard(this))
            return false;
        return IsPath(cardToFilter) || IsAdjacentPath(cardToFilter);
    }

    //MARK: Card Filters
    private bool IsDamaged(GameCard cardToFilter)
    {
        // Compares the base health with the definition, so continuous buffs or debuffs do not make
        // a card count as damaged.
        return UnderlyingHealthPoints < CardDefinition.HealthNumber;
    }

    private bool IsThisCard(GameCard cardToFilter)
    {
        return cardToFilter == this;
    }

	private bool IsCastCard(GameCard cardToFilter)
	{
		return Player.Engine.CardForCast == this;
	}

	
	private bool IsTriggeringCard(GameCard cardToFilter)
	{
		// True when the argument card's TriggeringCard is this card, which links a reacting card
		// to the card that set it off.
		return cardToFilter.TriggeringCard == this;
	}
	
	private bool IsDestroyedCard(GameCard cardToFilter)
	{
		return Player.Engine.DestroyedCard == this;
	}

    private bool IsNotThisCard(GameCard cardToFilter)
    {
        return !IsThisCard(cardToFilter);
    }

	/// <summary>
	/// Asks this card's own container whether this card is on top, so Container must be set.
	/// </summary>
	private bool IsTopCard(GameCard cardToFilter)
	{
		return Container.IsTopCard(this);
	}

    private bool IsQuick(GameCard cardToFilter)
    {
        return Fast;
    }
    private bool IsNotQuick(GameCard cardToFilter)
    {
        return !Fast;
    }

    private bool IsUnique(GameCard cardToFilter)
    {
        return Unique;
    }

    private bool IsElusive(GameCard cardToFilter)
    {
        return Agile;
    }

    private bool IsNotElusive(GameCard cardToFilter)
    {
        return !Agile;
    }

    private bool IsWithDuration(GameCard cardToFilter)
    {
        return IsDuration;
    }

    private bool IsNotDuration(GameCard cardToFilter)
    {
        return !IsDuration;
    }

    private bool IsSamurai(GameCard cardToFilter)
    {
        return Series == Series.Samurai;
    }

    private bool IsNotSamurai(GameCard cardToFilter)
    {
        return Series != Series.Samurai;
    }

    public bool IsMegaforce(GameCard cardToFilter)
    {
        return Series == Series.Megaforce;
    }

    private bool IsNotMegaforce(GameCard cardToFilter)
    {
        return Series != Series.Megaforce;
    }

    private bool IsSuperMegaforce(GameCard cardToFilter)
    {
        return Series == Series.SuperMegaforce;
    }

    private bool IsNotSuperMegaforce(GameCard cardToFilter)
    {
        return Series != Series.SuperMegaforce;
    }

    private bool IsMightyMorphin(GameCard cardToFilter)
    {
        return Series == Series.MightyMorphin;
    }

    private bool IsNotMightyMorphin(GameCard cardToFilter)
    {
        return Series != Series.MightyMorphin;
    }

    private bool IsNotGoldSamuraiRanger(GameCard cardToFilter)
    {
        return !Name.Equals("Gold Samurai Ranger");
    }

    private bool IsDinoCharge(GameCard cardToFilter)
    {
        return Series == Series.DinoCharge;
    }

    private bool IsNotDinoCharge(GameCard cardToFilter)
    {
        return Series != Series.DinoCharge;
    }

    /// <summary>
    /// Strict comparisons on the current CastCost. Example: cost 4 passes isUnder5Cost but not
    /// isUnder4Cost.
    /// </summary>
    private bool IsUnder5Cost(GameCard cardToFilter)
    {
        return CastCost < 5;
    }

    private bool IsUnder4Cost(GameCard cardToFilter)
    {
        return CastCost < 4;
    }

    private bool IsUnder3Cost(GameCard cardToFilter)
    {
        return CastCost < 3;
    }

    private bool IsUnder2Cost(GameCard cardToFilter)
    {
        return CastCost < 2;
    }

    private bool IsOver0Cost(GameCard cardToFilter)
    {
        return CastCost > 0;
    }

    private bool IsOver1Cost(GameCard cardToFilter)
    {
        return CastCost > 1;
    }

    private bool IsOver2Cost(GameCard cardToFilter)
    {
        return CastCost > 2;
    }

    //[Filters] Forces

	private bool IsZeroCastCost(GameCard cardToFilter)
	{
		return CastCost == 0;
	}
	
    /// <summary>
    /// Health thresholds use the buffed Health, so continuous debuffs can bring a card under them.
    /// </summary>
    private bool IsUnder4Health(GameCard cardToFilter)
    {
        return Health < 4;
    }
    private bool IsUnder3Health(GameCard cardToFilter)
    {
        return Health < 3;
    }
    private bool IsUnder2Health(GameCard cardToFilter)
    {
        return Health < 2;
    }
    private bool IsOver2Strength(GameCard cardToFilter)
    {
        return Strength > 2;
    }

    /// not in use
    private bool IsOver3Strength(GameCard cardToFilter)
    {
        return Strength > 3;
    }

    private bool IsOver4Health(GameCard cardToFilter)
    {
        return Health > 4;
    }

    private bool IsCombatStrengthMoreThanZero(GameCard cardToFilter)
    {
        return Strength > 0;
    }


    //MARK: [Filters] Edge
    private bool IsPulserCard(GameCard cardToFilter)
    {
        return Name.Equals("Pulser");
    }

    private bool IsWolfCard(GameCard cardToFilter)
    {
        return Name.Contains("Wolf");
    }

    private bool IsRazorSharkCard(GameCard cardToFilter)
    {
        return Name.Equals("Razor Sharks");
    }

    /// <summary>
    /// True when this card costs no more than the argument card, equal costs included.
    /// </summary>
    private bool IsSameCastLower(GameCard cardToFilter)
    {
        return CastCost <= cardToFilter.CastCost;
    }

    private bool IsKoboInName(GameCard cardToFilter)
    {
        return Name.ToLower().Contains("kobo");
    }

    private bool IsTritonInName(GameCard cardToFilter)
    {
        return Name.ToLower().Contains("triton");
    }

    //MARK: isCardType( X )
    private bool IsCardTypeRanger(GameCard cardToFilter)
    {
        return IsRanger;
    }

    private bool IsCardTypeGear(GameCard cardToFilter)
    {
        return IsGear;
    }

    private bool IsCardTypeTactic(GameCard cardToFilter)
    {
        return IsTactic;
    }

    private bool IsCardTypeEdge(GameCard cardToFilter)
    {
        return IsEdge;
    }

    private bool IsCardTypeAction(GameCard cardToFilter)
    {
        return IsAction;
    }

    private bool IsCardTypeForces(GameCard cardToFilter)
    {
        return IsForce;
    }

    /// <summary>
    /// Compares the owners by reference, so the result depends only on which player holds each
    /// card.
    /// </summary>
    private bool IsCardOfOpponent(GameCard cardToFilter)
    {
        return Player.Opponent == cardToFilter.Player;
    }

    private bool IsCardOfSelf(GameCard cardToFilter)
    {
        return Player == cardToFilter.Player;
    }

    private bool IsRangerOrGear(GameCard cardToFilter)
    {
        return IsRanger || IsGear;
    }

    private bool IsCardTypeActionOrEdge(GameCard cardToFilter)
    {
        return IsAction || IsEdge;
    }

    private bool IsInSamePath(GameCard cardToFilter)
    {
        return IsPath(cardToFilter);
    }

    private bool IsEnemyInSamePath(GameCard cardToFilter)
    {
        // Returns false when this card sits on the argument card's own board, so only cards on the
        // other side can match by path.
        if (cardToFilter.Player.Board.ContainsCard(this))
            return false;
        return IsPath(cardToFilter);
    }

    private bool IsQuickCard(GameCard cardToFilter)
    {
        return Fast;
    }

    /// <summary>
    /// Reads the owning player's life total, not any stat of the card.
    /// </summary>
    private bool IsMyLifeUnder5(GameCard cardToFilter)
    {
        return Player.Life < 5;
    }

    // Turbo Vampire Bat
    private bool KillsOpposing(GameCard cardToFilter)
    {
        // True only when the argument card is the engine's current attacker and also opposes this
        // card by path and type.
        if (Player.Engine.CurrentAttackingCard == cardToFilter && IsOpposing(cardToFilter))
        {
            GameLogger.Log(String.Format("{0} killed opposing {1}", cardToFilter.Name, Name));
            return true;
        }

        return false;
    }

    private bool IsNotNerodark(GameCard cardToFilter)
    {
        return !Name.Equals("Nerodark");
    }

    //Wild Force
    private bool IsCardTypeZordOrMegazord(GameCard cardToFilter)
    {
        return TypeOfCard == CardType.MegaZord || TypeOfCard == CardType.Zord;
    }

    private bool IsCardTypeGearOrTactic(GameCard cardToFilter)
    {
        return TypeOfCard == CardType.Tactic || TypeOfCard == CardType.Gear;
    }

    private bool IsCardTypeGearOrTacticOrEdge(GameCard cardToFilter)
    {
        return IsCardTypeGearOrTactic(cardToFilter) || TypeOfCard == CardType.Edge;
    }

    //Miniforce cards
    private bool IsCardNamePoisandra(GameCard cardToFilter)
    {
        return Name.Equals("Poisandra");
    }

    private bool IsCardNameVivix(GameCard cardToFilter)
    {
        return Name.Equals("Vivix");
    }

    /// <summary>
    /// Substring test on the localized ability text, so it depends on that text containing
    /// "Activate".
    /// </summary>
    private bool IsHasActivationCost(GameCard cardToFilter)
    {
        return AbilityText.Contains("Activate");
    }

    /// <summary>
    /// Estimates how many attacks this card needs to defeat the enemy card from the strength
    /// difference and the enemy's health.
    /// </summary>
    public int NumberOfAttacksToKill(GameCard enemyCard)
    {
        int numberOfAttack = 0;
        // A difference of zero or less is reported as 5 attacks, which also avoids a division by
        // zero below.
        int strengthDifference = (this.Strength - enemyCard.Strength);
        if (strengthDifference <= 0)
        {
            numberOfAttack = 5;
        }
        else
        {
            // Integer division, plus one attack if the enemy has a shield. Example: strength 5
            // against 2 gives a difference of 3. Enemy health 7 gives 7 / 3 = 2, plus 1 for the
            // shield, for 3 attacks. Enemy health 2 gives 0.
            numberOfAttack = enemyCard.Health / strengthDifference;
            if (enemyCard.Shield > 0)
            {
                numberOfAttack += 1;
            }
        }

        return numberOfAttack;
    }

    /// <summary>
    /// Reuses the enemy's kill estimate against this card as the number of attacks this card
    /// survives.
    /// </summary>
    public int NumberOfAttacksSurvivingAgainst(GameCard enemyCard)
    {
        int numberOfAttack = 0;
        numberOfAttack = enemyCard.NumberOfAttacksToKill(this);
        // A zero estimate, which comes from integer division when the enemy's health is below the
        // strength difference, is raised to 1.
        if (numberOfAttack == 0)
            return 1; // you survive if you were just going to die anyway.
        return numberOfAttack;
    }
}
