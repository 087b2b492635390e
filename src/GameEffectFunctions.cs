/*
 * Turns effect names from card data into actions on cards and players, through two string-keyed
 * dispatch tables built in the constructor. Most handlers do not change state at once: they queue
 * an AnimationEffect, directly or through engine.AddAnimationEffectForCard, and put the change in
 * its completion action, so state moves on only as the animation queue plays. Handlers read
 * context from the engine: CurrentCardFilter, CurrentAttackingCard, CardForCast and DestroyedCard.
 * Card moves all go through MoveCard, which shares oldCardContainer with callers that empty a
 * container before moving. FightEachOther keeps its first card in a list until a second call
 * arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameEffectFunctions {
	/// <summary>
	/// Supplies the context cards and the destroy, remove, draw and trigger operations that most
	/// handlers call.
	/// </summary>
	private GameEngine engine;
	/// <summary>
	/// Effect name to card handler, filled once in the constructor and read only by
	/// RunCardEffectFunction. Keys are matched with the default case-sensitive comparer, so names
	/// in card data must match exactly.
	/// </summary>
	private Dictionary<string,System.Action<GameCard>> cardEffectFunctions;
	/// <summary>
	/// Effect name to player handler; same lookup rules as the card table, read only by
	/// RunPlayerEffectFunction.
	/// </summary>
	private Dictionary<string,System.Action<GamePlayer>> playerEffectFunctions;
	/// <summary>
	/// Source container for the next MoveCard animation. Callers that remove a card from its
	/// container before moving it set this first; MoveCard fills it from card.Container when it is
	/// null and sets it back to null once the move is queued. MoveCard returns before that reset
	/// when the target is null, so a preset value then carries into the next move.
	/// </summary>
	private GameCardContainer oldCardContainer;
	
	/// <summary>
	/// Card name to the name of the card it becomes, read only by Morph. A name missing here leaves
	/// Morph with an empty target name.
	/// </summary>
	private readonly Dictionary<string, string> _morphDictionary = new Dictionary<string, string>
	{
		// Mighty Morphin Rangers
		{ "Tommy", "Mighty Morphin Green" },
		{ "Zack", "Mighty Morphin Black"},
		{ "Billy", "Mighty Morphin Blue"},
		{ "Kimberly", "Mighty Morphin Pink"},
		{ "Jason", "Mighty Morphin Red"},
		{ "Trini", "Mighty Morphin Yellow"},
		// Samurai
		{ "Antonio", "Samurai Gold" },
		{ "Kevin", "Samurai Blue" },
		{ "Mike", "Samurai Green" },
		{ "Mia", "Samurai Pink" },
		{ "Jayden", "Samurai Red" },
		{ "Emily", "Samurai Yellow" },
		// Megaforce
		{ "Noah", "Megaforce Blue" },
		{ "Troy", "Megaforce Red" },
		{ "Emma", "Megaforce Pink" },
		{ "Jake", "Megaforce Black" },
		{ "Gia", "Megaforce Yellow" },
		// Super Megaforce
		{ "Orion SMF", "Super Megaforce Silver" },
		{ "Noah SMF", "Super Megaforce Blue" },
		{ "Troy SMF", "Super Megaforce Red" },
		{ "Emma SMF", "Super Megaforce Pink" },
		{ "Jake SMF", "Super Megaforce Green" },
		{ "Gia SMF", "Super Megaforce Yellow" },
		// Dino Charge
		{ "Dino Megazord Tank Mode", "Dino Megazord Battle Mode"}, 
		{ "Shelby", "Dino Charge Pink" },
		{ "Riley", "Dino Charge Green" },
		{ "Koda", "Dino Charge Blue" },
		{ "Chase", "Dino Charge Black" },
		{ "Tyler", "Dino Charge Red" }
	};

	/// <summary>
	/// Holds the first card of a FightEachOther pair between calls; the list is cleared whenever a
	/// second card arrives, so it never grows past two.
	/// </summary>
	private readonly List<GameCard> _fightEachOtherList = new List<GameCard>(2);

	public GameEffectFunctions (GameEngine engine)
	{
		// The handler method groups below are bound to this instance, so they all use this engine.
		this.engine = engine;

		// This has gotten a bit unwieldy, but im not quite sure its possible to call these methods without parsing a string 
		// Also, its nice to have one spot to look for all the methods, so thats ok!
		cardEffectFunctions = new Dictionary<string,System.Action<GameCard>>(){
			{"destroy", Destroy},
			{"discard", Discard},
			{"remove", Remove},
			{"removeWithAnimation", RemoveWithAnimation},
			{"destroyWithAnimation", DestroyWithAnimation},
			{"discardWithAnimation", DiscardWithAnimation},
			{"oneDamage", OneDamage},
			{"twoDamage", TwoDamage},
			{"threeDamage", ThreeDamage},
			{"fourDamage", FourDamage},
			{"fiveDamage", FiveDamage},
			{"sixDamage", SixDamage},
			{"sevenDamage", SevenDamage},
			{"eightDamage", EightDamage},
			{"nineDamage", NineDamage},
			{"oneDamageOpposing", OneDamageOpposing},
			{"twoDamageOpposing", TwoDamageOpposing},
			{"threeDamageOpposing", ThreeDamageOpposing},
			{"fourDamageOpposing", FourDamageOpposing},
			{"fiveDamageOpposing", FiveDamageOpposing},
			{"damageOpposingByStrength", DamageOpposingByStrength},
			{"minusOneMinusOne", MinusOneMinusOne},
			{"minusOneMinusTwo", MinusOneMinusTwo},
			{"minusOneZero", MinusOneZero},
			{"minusOneOne", MinusOneOne},
			{"minusTwoZero", MinusTwoZero},
			{"oneMinusOne", OneMinusOne},
			{"oneOne", OneOne},
			{"twoTwo", TwoTwo},
			{"oneZero", OneZero},
			{"twoZero", TwoZero},
			{"twoOne", TwoOne},
			{"zeroMinusOne", ZeroMinusOne},
			{"zeroMinusTwo", ZeroMinusTwo},
			{"zeroOne", ZeroOne},
			{"zeroTwo", ZeroTwo},
			{"zeroThree", ZeroThree},
			{"zeroFour", ZeroFour},
			{"zeroFive", ZeroFive},
			// agile, fast?
			{"addAgile", AddAgile},
			{"removeAgile", RemoveAgile},
			// duration
			{"increaseDurationTwo", IncreaseDurationTwo},
			{"increaseDurationOne", IncreaseDurationOne},	
			{"reduceDurationOne", ReduceDurationOne},	
			{"resetDuration", ResetDuration},	
			{"removeAllAbilities", RemoveAllAbilities},	
			{"replaceWithStatue", ReplaceWithStatue},	
			{"restoreDefaults", RestoreDefaults},
			{"adjustReadyIfNeeded", AdjustReadyIfNeeded},
			{"makeReady", MakeReady},
			{"makeStrengthZero", MakeStrengthZero},
			// moving
			{"moveToPlayerHand", MoveToPlayerHand},
			{"moveToOwnerHand",	MoveToOwnerHand},
			{"moveToOpponentHand", MoveToOpponentHand},			
			{"moveToOwnerDeck",	MoveToOwnerDeck},
			{"moveToPlayerDiscardPile", MoveToPlayerDiscardPile},
			{"moveToRandomEmptySlot", MoveToRandomEmptySlot},
			{"moveToRandomAdjacent", MoveToRandomAdjacent},
			{"moveToOpposingSide", MoveToOpposingSide},
			{"moveToOpposingSideOrAny", MoveToOpposingSideOrAny},
			{"swapWithRandomMinion", SwapWithRandomMinion},
			{"swapLocations", SwapLocations},
			{"swapPositionsOfMatch", SwapPositionsOfMatch},
			{"moveToReplace", MoveToReplace},
			{"moveToOpposing", MoveToOpposing},
			{"moveToOppose", MoveToOppose},
			{"moveToOpposeRandomUnopposedMinion", MoveToOpposeRandomUnopposedMinion},
			{"moveToFaceLowestStrengthMinion", MoveToFaceLowestStrengthMinion},
			{"moveToOpposeNewUnit", MoveToOpposeNewUnit},
			// stat switching
			{"gainLifeFromCost", GainLifeFromCost},
			{"exchangeHealthWithOpposing", ExchangeHealthWithOpposing},
			{"exchangeStrengthWithOpposing", ExchangeStrengthWithOpposing},
			{"swapStrengthAndHealth", SwapStrengthAndHealth},
			// replace abilities
			{"replaceAbilitiesFromOpposingMinion", ReplaceAbilitiesFromOpposingMinion},
			{"replaceSpecialAbilityFromOpposing", ReplaceSpecialAbilityFromOpposing},
			// borrow power from discard pile
			{"throwDeadMinionForOneDamage", ThrowDeadMinionForOneDamage},		
			// odd problem effects
			{"replaceWithZombieMob", ReplaceWithZombieMob},
			{"legendaryRangerMorph", LegendaryRangerMorph},
			// combine stats
			{"addStatsFrom", AddStatsFrom},
			// steal
			{"stealOneStrength", StealOneStrength},
			// to me
			{"gainPowerFromStrength", GainPowerFromStrength},
			{"gainLifeFromHealth", GainLifeFromHealth},
			{"stealOneLife", StealOneLife},
			// count of 
			{"gainStrengthEqualToCountOfSame", GainStrengthEqualToCountOfSame},
			{"gainStrengthForEachAdjacentSMFRanger", GainStrengthForEachAdjacentSMFRanger},
			{"incHealthBySeriesForcesCount", IncHealthBySeriesForcesCount},
			// shields
			{"removeShield", RemoveShield},
			// duration setting
			{"addFiveDuration", AddFiveDuration},
			{"addSixDuration", AddSixDuration},
			{"addEightDuration", AddEightDuration},
			{"addTenDuration", AddTenDuration},
			{"addTwelveDuration", AddTwelveDuration},
			{"doubleDuration", DoubleDuration},
			{"addDurationEqualToDoubleHealth", AddDurationEqualToDoubleHealth},
			//misc effects with no grouping yet
			{"removeAndIncHealth", RemoveAndIncHealth},
			{"distributeStrength", DistributeStrength},
			{"playOnSlotBehind", PlayOnSlotBehind},
			{"duplicateToRandomFreeSlot", DuplicateToRandomFreeSlot},
			{"duplicateToOppositeFreeSlotWithDuration", DuplicateToOppositeFreeSlotWithDuration},		
			{"duplicate", Duplicate},
			{"duplicateToHand", DuplicateToHand},		
			{"changeToDragon", ChangeToDragon},		
			{"incPlayerPower", IncPlayerPower},		
			{"oneDamageAllSameNameSameSide", OneDamageAllSameNameSameSide},	
			{"removeAllWithSameName", RemoveAllWithSameName},	
			{"damageOpponentAndDestroy", DamageOpponentAndDestroy},	
			{"spawnAdjacentRazorweed", SpawnAdjacentRazorweed},	
			{"damagePlayerByStrength", DamagePlayerByStrength},	
			{"destroyOpposing", DestroyOpposing},	
			{"oneDamageChance30", OneDamageChance30},	
			{"twoDamageChance75", TwoDamageChance75},	
			{"oneDamagePerFriendlyRanger", OneDamagePerFriendlyRanger},	
			{"damageRandomMinionByStrength", DamageRandomMinionByStrength},	
			// location restrictions
			{"disablePath", DisablePath},
			{"unableToAttack", UnableToAttack},
			{"unblockable", Unblockable},
			// temp modifier
			{"tempRemoveFast", TempRemoveFast},
			// stat sync
			{"checkSurvival", CheckSurvival},
			{"tempMinusOneOne", TempMinusOneOne},
			{"tempMinusOneZero", TempMinusOneZero},
			{"tempOneMinusOne", TempOneMinusOne},
			{"tempOneZero", TempOneZero},
			{"tempOneOne", TempOneOne},		
			{"tempOneTwo", TempOneTwo},
			{"setCombatStrengthMinusFour", SetCombatStrengthMinusFour},
			{"setHealthOne", SetHealthOne},
			{"tempZeroOne", TempZeroOne},
			{"tempZeroTwo", TempZeroTwo},
			{"tempZeroThree", TempZeroThree},
			{"tempTwoTwo", TempTwoTwo},
			// transformation
			{"morph", Morph},
			{"unmorph", Unmorph},
			{"reveal", Reveal},
			{"tempShield", TempShield},
			{"drawOneCopyOfChosenCard", DrawOneCopyOfChosenCard},
			{"setActivationCostZero", SetActivationCostZero},
			{"setActivationCostFive", SetActivationCostFive},
			{"halveHealth", HalveHealth},
			{"replaceFourVivixWithVivizord", ReplaceFourVivixWithVivizord},
			{"replaceImageAndAttackWithRandomRanger", ReplaceImageAndAttackWithRandomRanger},
			{"fightEachOther", FightEachOther},
			{"sacrificeForOneOne", SacrificeForOneOne},
			{"removeForZeroTwo", RemoveForZeroTwo},
		};

		// Player effects follow the same pattern; each handler gets the player the effect is aimed
		// at, not a card.
		playerEffectFunctions = new Dictionary<string,System.Action<GamePlayer>>(){
			{"incLife", IncLife},
			{"incLifeTwo", IncLifeTwo},
			{"incLifeThree", IncLifeThree},
			{"incLifeFour", IncLifeFour},
			{"incPower", IncPower},
			{"incPowerTwo", IncPowerTwo},		
			{"incPowerThree", IncPowerThree},		
			{"incPowerCheckName", IncPowerCheckName},		
			{"oneDamagePlayer", OneDamagePlayer},	
			{"twoDamagePlayer", TwoDamagePlayer},	
			{"threeDamagePlayer", ThreeDamagePlayer},	
			{"fourDamagePlayer", FourDamagePlayer},	
			{"fiveDamagePlayer", FiveDamagePlayer},	
			{"setPowerToZero", SetPowerToZero},
			{"powerPointLife", PowerPointLife},
			{"replaceHand", ReplaceHand},
			{"winGame",	WinGame},	
			{"incCastingPlayerPower", IncCastingPlayerPower},
			{"onePlayerDamagePerWizard", OnePlayerDamagePerWizard},
			{"stealPowerPoints", StealPowerPoints},
			{"fillHand", FillHand},
			{"draw" , Draw },
			{"mixUpAllMinionsAndEmptySlots", MixUpAllMinionsAndEmptySLots},
			// spawn
			{"spawnDeltaRunnerZord", SpawnDeltaRunnerZord},
			{"spawnSmartMine", SpawnSmartMine},
			{"spawnLoogies", SpawnLoogies},
			{"spawnPuttyPatroller", SpawnPuttyPatroller},
			{"spawnXBorgsInAllEmptySlots", SpawnXBorgsInAllEmptySlots},
			{"spawnXBorgs", SpawnXBorgs},	
			{"spawnShadowCannon", SpawnShadowCannon},
			{"spawnArmadaMissile", SpawnArmadaMissile},
			{"spawnRandomUniqueVillain", SpawnRandomUniqueVillain},
			{"spawnRandomUniqueVillainChanceUnder26Percent", SpawnRandomUniqueVillainChanceUnder26Percent},
			{"spawnRandomFavouriteProp", SpawnRandomFavouriteProp},
			{"spawnRandomActionToHand", SpawnRandomActionToHand},
			{"spawnRandomGearToHand", SpawnRandomGearToHand},
			//continuous
			{"minionsOneDamageOpponent", MinionsOneDamageOpponent},
			{"winOnEmptyDeck", WinOnEmptyDeck},
			{"ignoreFirstDamage", IgnoreFirstDamage},
			{"immuneToDamage", ImmuneToDamage},
			{"givesBackOneDamage", GivesBackOneDamage},
			{"decMaxPower", DecMaxPower},
			{"reduceHandSize", ReduceHandSize},
			{"increaseHandSize", IncreaseHandSize},
			{"disableDraw", DisableDraw},
			{"preventLifeGain", PreventLifeGain},
			{"barriersCanAttack", BarriersCanAttack},
			{"drawEqualToRangerColourCount", DrawEqualToRangerColourCount},
			{"gainPowerColourCount",GainPowerColourCount},
		};
	}
	
	// Function methods should _never_ directly add new animations
	// If new animations need to be added they should be added as animation effects that call the necessary on animation complete actions
	
	public void RunCardEffectFunction(string funcName, GameCard card)
	{
		// An unknown name only logs a warning and nothing happens to the card.
		// OneDamagePerFriendlyRanger and FightEachOther re-enter this method with a name built by
		// engine.FuncNameForDamage.
		if(cardEffectFunctions.ContainsKey(funcName)){
			cardEffectFunctions[funcName](card);
		} else {
			GameLogger.LogWarning("Effect with name " + funcName + " was not finded");
		}
	}

	public void RunPlayerEffectFunction(string funcName, GamePlayer player)
	{
		// Same dispatch as for cards: an unknown name logs a warning and has no other effect.
		if(playerEffectFunctions.ContainsKey(funcName)){
			playerEffectFunctions[funcName](player);
		} else {
			GameLogger.LogWarning("Effect with name " + funcName + " was not finded");
		}
	}
	
	private bool CheckForRandomMethods(GameCard card){
		// True only when the card belongs to the opponent player, that player is not flagged as
		// the AI, and the engine has no AI player object; false otherwise.
		if(card.Player == engine.PlayerOpponent && !engine.PlayerOpponent.IsTheAI && engine.AiPlayer == null) {
			return true;
		}
		return false;
	}
	
	private void DamageCard(GameCard card, int damage){
		// Damage is applied when the queued animation completes, so code running right after this
		// call still sees the old health. A null target is ignored without a log line.
		if(card == null)
		{
			return;
		}

		// A card already at zero or below takes no new damage animation, so it is not destroyed a
		// second time.
		if (card.Health <= 0)
		{
			GameLogger.Log($"{card.Name} is already dead, ignoring damage");
			return;
		}

		// Shield absorbs damage point for point and the result is clamped at zero, so damage never
		// heals: 2 damage against shield 3 gives 0, against shield 1 gives 1. Shield is read now,
		// when the effect is queued, not when it completes.
		damage -= card.Shield;
		if(damage < 0){
			damage = 0;
		}

		// The card's ReceivedAnimation is copied into AnimationName here, so callers may clear it
		// right after this method returns.
		AnimationEffect damagedCardAnimation = new AnimationEffect(){
			AnimationName = card.ReceivedAnimation,
			HealthChange = string.Format("-{0}",damage),
			StrengthChange = string.Empty,
			VictimOfAnimation = card,
			TypeOfAnimation = AnimationType.AnimateEffect,
			AnimationCompleteAction = delegate {
				GameLogger.Log(string.Format("DamagedCard: {0} by: {1}", card, damage.ToString()));
				// Health changes only here, inside the completion action, by the shield-reduced
				// amount.
				card.IncrementHealthWith(-damage);
				card.ReceivedAnimation = string.Empty;
				// A card that triggers on taking damage acts at once, before the death check
				// below, and is then set not ready.
				if (card.TriggersOnTakingDamage)
				{
					GameLogger.Log(string.Format("{0} activating on getting damage", card));
					engine.ActionCard(card);
					card.SetReady(false);
				}
				card.MarkCardAsChanged();

				// The TakingDamage trigger fires before the death check, so listeners still see
				// the damaged card on the board.
				engine.TriggerEvent(GameTrigger.TakingDamage, card, null);

				// Death is judged on health as it stands after the damage and any triggered
				// actions have run.
				if (card.Health <= 0)
				{
					engine.Destroy(card, true);
				}
			},
		};

		AnimationController.Instance.AddNewAnimationEffect(damagedCardAnimation);
	}
	
	
	private void DamageOpposing(GameCard card, int damage){
		// The card must be in a GameSlot; the target is the opponent's slot facing it.
		GameSlot oppoSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		GameCard oppoCard = oppoSlot.Card;
		if(oppoCard != null) {
			// The target plays the source's ReceivedAnimation, or the source's own Animation when
			// that is empty. DamageCard copies it into the queued effect, so it can be cleared on
			// the next line.
			oppoCard.ReceivedAnimation = string.IsNullOrEmpty(card.ReceivedAnimation) ? card.Animation : card.ReceivedAnimation;
			DamageCard(oppoCard, damage);
			oppoCard.ReceivedAnimation = string.Empty;
		}
	}
	
	private void AdjustCard(GameCard card, int strengthDelta, int healthDelta){
		// Both deltas are applied in the completion action and a card at zero health or below is
		// destroyed there. A zero delta shows an empty label: AdjustCard(c, -1, 0) shows strength
		// "-1" and no health label.
		if(card == null) {
			GameLogger.Log("Error: null card passed to AdjustCard, ignoring");
			return;
		}
		
		// Taken before queuing, so the check below acts only when the card was alive when this
		// method began.
		bool alreadyDead = (card.Health <= 0);
		
		engine.AddAnimationEffectForCard(card, delegate {
			card.IncrementHealthWith(healthDelta);
			card.IncrementStrengthWith(strengthDelta);
			GameLogger.Log(string.Format("Adjusted {0} by: {1}/{2}", card, strengthDelta, healthDelta));
			
			card.MarkCardAsChanged();
			if(card.Health <= 0){
				engine.Destroy(card, true);
			}
		}, (healthDelta == 0 ? string.Empty : healthDelta.ToString()), (strengthDelta == 0 ? string.Empty : strengthDelta.ToString()), null);
		
		// Destroys at once only when health was above zero on entry and is zero or below at this
		// point; a card that was already dead on entry is left alone.
		if(!alreadyDead && card.Health <= 0){
			engine.Destroy(card, false);
		}
	}
	
	public void MoveCard(GameCard card, ICardContainer container, System.Action actionAfterMove, bool shouldTrigger){
		// Changes the card's container at once but animates later, from oldCardContainer to the
		// target. A null target does nothing. A move into a slot from a discard pile or deck
		// counts as a cast when shouldTrigger is true; every other move fires the movement
		// trigger.
		if(container == null){
			return;
		}

		GameLogger.Log($"{card} to {container} with {container.ReceivingAnimationType} (trigger {shouldTrigger})");
		
		// if any during actions have been queued for the card, add them along the move
		if(!string.IsNullOrEmpty(card.ReceivedAnimation)){
			// Plays any pending received animation on the card before the move animation is
			// queued.
			engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
		}
		
		// Due to recall rule and drawing from deck being in the calling code, we grab
		// the container being moved from so the animation can move correctly
		if(oldCardContainer == null) {
			oldCardContainer = card.Container as GameCardContainer;
		}
		
		// Membership changes before the animation is built, so later effects in the same pass see
		// the card in its new place.
		card.MoveToNewContainer(container);

		// Hand targets pass the hand's index of the last drawn card; other containers pass -1.
		int indexInHand = container is GameHand hand ? hand.IndexOfLastDrawCard : -1;
		AnimationEffect moveCard = new AnimationEffect(){
			MoveFrom = oldCardContainer,
			MoveTo = container as GameCardContainer,
			VictimOfAnimation = card,
			TypeOfAnimation = (container as GameCardContainer).ReceivingAnimationType,
			IndexInHand = indexInHand,
			AnimationCompleteAction = actionAfterMove
		};
		
		AnimationController.Instance.AddNewAnimationEffect(moveCard);
		
		// The source is checked through oldCardContainer, because the card's own Container already
		// points at the target.
		if(shouldTrigger && container is GameSlot && (oldCardContainer is GameDiscardPile || oldCardContainer is GameDeck)) {
			engine.CardForCast = card;
			engine.TriggerOnCastOfCard(card);
			// The reanimation count goes up only for force cards brought back from a discard pile,
			// not for cards from a deck.
			if (oldCardContainer is GameDiscardPile && card.IsForce)
			{
				card.Player.AchievementReanimatedMinionCount += 1;
			}
		}
		else
		{
			engine.TriggerMovementOfCard(card);
		}

		oldCardContainer = null;
		// Cleared so a pending animation is not played again by the next effect on this card.
		card.ReceivedAnimation = string.Empty;
	}
	
	public void MoveCard(GameCard card, ICardContainer container, System.Action actionAfterMove){
		// Short form that allows the cast trigger.
		MoveCard(card, container, actionAfterMove, true);
	}
	
	public void SwapPositionOf(GameCard card, GameCard overCard){
		// Both cards must be on the board; otherwise the state is logged and nothing moves.
		if(!card.IsOnTheBoard || !overCard.IsOnTheBoard) {
			GameLogger.Log(string.Format("SwapPosition: Error - firstCard isOnTheBoard: {0}, secondCard isOnTeBoard: {1}", card.IsOnTheBoard, overCard.IsOnTheBoard));
			return;
		}
		GameLogger.Log($"{card} <-> {overCard}");
		ICardContainer firstContainer = card.Container;
		ICardContainer secondContainer = overCard.Container;
		// Both cards leave their containers before either move, so each one lands in an empty
		// container.
		firstContainer.RemoveCard(card);
		secondContainer.RemoveCard(overCard);
		
		// Preset so each move animates from the card's own former container instead of
		// card.Container. overCard moves first, then card.
		oldCardContainer = secondContainer as GameCardContainer;
		MoveCard(overCard, firstContainer, null);
		
		oldCardContainer = firstContainer as GameCardContainer;
		MoveCard(card, secondContainer, null);
	}
	
	private void ReplaceAllAbilitiesOf(GameCard card, GameCard fromCard){
		// The ability copy runs in the completion action, after the card's queued animation.
		engine.AddAnimationEffectForCard( card, delegate {card.ReplaceAbilitiesWith(fromCard);}, string.Empty, string.Empty, null);
	}
	
	private void ReplaceAllOf(GameCard card, GameCard fromCard){
		// Copies everything from fromCard, in the completion action; DuplicateCard relies on this
		// to clone a card's current state.
		engine.AddAnimationEffectForCard( card, delegate {card.ReplaceAllWith(fromCard);}, string.Empty, string.Empty, null);
	}
	
	private void ReplaceSpecialAbilityOf(GameCard card, GameCard fromCard){
		// Copies only the special abilities, in the completion action.
		engine.AddAnimationEffectForCard( card, delegate {card.ReplaceSpecialAbilitiesFrom(fromCard);}, string.Empty, string.Empty, null);
	}
	
	private GameCard SpawnCardOfName(string cardName, GamePlayer player){
		// Builds a new card from the named definition and gives it an owner, but puts it nowhere:
		// callers must move it into a container.
		GameCard card = GameCard.CardWithDefinition(CardDatabase.CardDefinitionForName(cardName));
		player.CheckAndAssignOwnerOf(card);		
		return card;
	}
	
	private void SetActivationCost(GameCard card, int cost){
		// very strange placing here.
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
		// The cost changes at once; the animation queued just before has no completion action.
		card.SetAbilityCost(cost);
	}
	
	private GameCard DuplicateCard(GameCard card, GamePlayer player){
		// The copy is owned by the given player and takes all of the original's state once its
		// animation completes.
		GameCard newCard = SpawnCardOfName(card.Name, player);
		ReplaceAllOf(newCard, card);
		return newCard;
	}
	
	private void PutCardsNamedToFrontSlot(string cardName, GamePlayer player){
		// Fills every empty front slot with a new card. shouldTrigger is false, so the moves fire
		// the movement trigger and not the cast trigger.
		List<GameSlot> emptySlots = player.Board.EmptyFrontSlots();
		foreach(GameSlot slot in emptySlots) {
			GameCard newCard = SpawnCardOfName(cardName, player);
			MoveCard(newCard, slot, null, false);
			newCard.PlayCastSound();
		}
	}
	
	private void PutCardNamedToRandomFrontSlot(string cardName, GamePlayer player){
		List<GameSlot> emptySlots = player.Board.EmptyFrontSlots();
		// No empty front slot means nothing is spawned.
		if(emptySlots.Count == 0){
			return;
		}
		GameSlot slot = emptySlots[GameRandom.NextValue(0,emptySlots.Count)];
		GameCard newCard = SpawnCardOfName(cardName, player);
		MoveCard(newCard, slot, null, false);
		newCard.PlayCastSound();
	}
	
	private void PutCardNamedToRandomBackSlot(string cardName, GamePlayer player){
		// Same as the front-slot version, but uses empty back slots.
		List<GameSlot> emptySlots = player.Board.EmptyBackSlots();
		if(emptySlots.Count == 0){
			return;
		}
		GameSlot slot = emptySlots[GameRandom.NextValue(0,emptySlots.Count)];
		GameCard newCard = SpawnCardOfName(cardName, player);
		MoveCard(newCard, slot, null, false);
		newCard.PlayCastSound();
	}
	
	private GameCard DuplicateToOppositeFreeSlot(GameCard card){
		// Returns null when there is no facing slot or it is occupied; otherwise the copy belongs
		// to the opponent and is placed in the facing slot.
		GameSlot oppoSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		if(oppoSlot == null || oppoSlot.Card != null) {
			return null;
		}
		GameCard newCard = DuplicateCard(card, card.Player.Opponent);
		MoveCard(newCard, oppoSlot, null, false);
		return newCard;
	}
	
	private void DamagePlayer(GamePlayer player, int damage){
		// An immune player gets no animation and no triggers at all.
		if (player.ImmuneToDamage)
		{
			GameLogger.Log("Player immune to damage due to continuous ability");
			return;
		}
		// Life changes only when the animation completes. CurrentAttackingCard must be set,
		// because its Animation is read here.
		AnimationEffect damagePlayer = new AnimationEffect(){
			TypeOfAnimation = AnimationType.AnimateEffectPlayer,
			HealthChange = string.Format("-{0}", damage),
			TargetPlayer = player,
			AnimationName = engine.CurrentAttackingCard.Animation,
			AnimationCompleteAction = delegate {
				player.ChangeLifeBy(-damage, false, null);
			}
		};
		
		AnimationController.Instance.AddNewAnimationEffect(damagePlayer);

		// Both triggers fire now, before the life loss is applied: DamagingSelf with the attacking
		// card and the damaged player, DamagingOpponent with the filter card and the damaged
		// player's opponent.
		engine.TriggerEvent(GameTrigger.DamagingSelf, engine.CurrentAttackingCard, player);
		engine.TriggerEvent(GameTrigger.DamagingOpponent, engine.CurrentCardFilter, player.Opponent);
	}	

	private void DrawChoosenCardsForPlayer(GamePlayer player, List<GameCard> cards){
		GameLogger.Log(string.Format("Before draw choosen card. Deck state for player {0} : {1}", player.PlayerName, GameTools.ToPrintString(player.Deck.Cards)));
		// Both flags stay set only while these draws run, and are reset afterwards so later draws
		// behave normally.
		AnimationController.Instance.IgnoreDrawQueue = true;
		engine.ObserveOnly = true;
		for(int i=1;i<cards.Count;i++){
			engine.DrawChoosenCardForPlayer(player, cards[i]);	
		}
		AnimationController.Instance.IgnoreDrawQueue = false;
		engine.ObserveOnly = false;		
		GameLogger.Log(string.Format("After draw. Deck state for player {0} : {1}", player.PlayerName, GameTools.ToPrintString(player.Deck.Cards)));
	}
	
	private IEnumerator DrawFreeCardForPlayer(GamePlayer player, float delay){
		// Run as a coroutine so ReplaceHand can stagger draws; after the wait it draws one card
		// with the cost flag set to false, under ObserveOnly.
		yield return new WaitForSeconds(delay);
		engine.ObserveOnly = true;
		engine.DrawCardForPlayerWithCost(player, false);
		engine.ObserveOnly = false;
	}

	private void DrawForPlayerWithDelay(GamePlayer player, int drawCount, float delay)
	{
		// Draws drawCount cards one after another in this call; a count of zero or less draws
		// nothing, because the loop runs from 1 to drawCount.
		GameLogger.Log($"Before draw. Deck state for player {player.PlayerName} : {GameTools.ToPrintString(player.Deck.Cards)}");
		AnimationController.Instance.IgnoreDrawQueue = true;
		engine.ObserveOnly = true;
		for (int i = 1; i <= drawCount; i++)
		{
			engine.DrawForPlayer(player);
		}
		AnimationController.Instance.IgnoreDrawQueue = false;
		engine.ObserveOnly = false;
		GameLogger.Log($"After draw. Deck state for player {player.PlayerName} : {GameTools.ToPrintString(player.Deck.Cards)}");
	}

	
	private void IncPowerBy(int points, GamePlayer player)
	{
		// Sets the new total directly. Only a positive gain fires OwnEnergyGained and adds to the
		// from-cards counter; zero or a negative amount just sets the value.
		player.SetPowerPoints(player.PowerPoints + points);
		if (points > 0)
		{
			engine.Trigger(GameTrigger.OwnEnergyGained, player);
			player.IncreasePowerFromCardsCounter(points);
		}
	}

	private bool HitWithChance(int chance, GameCard card){
		// Used by the chance-based damage handlers, which pass 30 and 75.
		if(GameRandom.NextValue(0,101) < chance){
			return true;
		}
		return false;
	}
	
	// card methods
	
	private void Destroy(GameCard card){
		// Destroys at once, with no animation of its own.
		engine.Destroy(card, false);
	}
	
	private void Discard(GameCard card){
		engine.Discard(card);
	}
	
	private void Remove(GameCard card){
		engine.Remove(card);
	}
	
	private void RemoveWithAnimation(GameCard card){
		// The animation is queued but the card is removed at once; the destroy and discard
		// versions below act only in the completion action.
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
		Remove(card);
	}
	
	private void DestroyWithAnimation(GameCard card){
		// Destroying and then resetting continuous abilities both wait for this card's animation
		// to finish.
		engine.AddAnimationEffectForCard(card, delegate {
			Destroy(card);
			engine.ResetContinuousAbilitiesWithCost(false);
		}, string.Empty, string.Empty, null);
	}
	
	private void DiscardWithAnimation(GameCard card){	
		// Same pattern as DestroyWithAnimation, but the card is discarded.
		engine.AddAnimationEffectForCard(card, delegate {
			Discard(card);
			engine.ResetContinuousAbilitiesWithCost(false);
		}, string.Empty, string.Empty, null);
	}
	
	private void OneDamage(GameCard card){
		// Fixed-amount damage handlers; each goes through DamageCard, so shield and the
		// already-dead check apply.
		DamageCard(card, 1);
	}
	
	private void TwoDamage(GameCard card){
		DamageCard(card, 2);	
	}
	
	private void ThreeDamage(GameCard card){
		DamageCard(card, 3);	
	}
	
	private void FourDamage(GameCard card){
		DamageCard(card, 4);	
	}
	
	private void FiveDamage(GameCard card){
		DamageCard(card, 5);	
	}
	
	private void SixDamage(GameCard card){
		DamageCard(card, 6);
	}
	
	private void SevenDamage(GameCard card){
		DamageCard(card, 7);
	}
	
	private void EightDamage(GameCard card){
		DamageCard(card, 8);
	}
	
	private void NineDamage(GameCard card){
		DamageCard(card, 9);
	}
	
	private void OneDamageOpposing(GameCard card){
		// Damages whatever card faces this one on the opponent's board; an empty facing slot means
		// nothing happens.
		DamageOpposing(card, 1);	
	}
	
	private void TwoDamageOpposing(GameCard card){
		DamageOpposing(card, 2);		
	}
	
	private void ThreeDamageOpposing(GameCard card){
		DamageOpposing(card, 3);		
	}
	
	private void FourDamageOpposing(GameCard card){
		DamageOpposing(card, 4);		
	}
	
	private void FiveDamageOpposing(GameCard card){
		DamageOpposing(card, 5);		
	}
	
	private void DamageOpposingByStrength(GameCard card){
		// Strength is read when the effect runs. Zero or negative strength does no damage, because
		// DamageCard clamps the shield-reduced amount at zero.
		DamageOpposing(card, card.Strength);
	}
	
	
	private void MinusOneMinusOne(GameCard card){
		// Stat handlers name strength first, then health: MinusOneMinusTwo gives strength -1 and
		// health -2, through AdjustCard.
		AdjustCard(card, -1, -1);	
	}
	
	private void MinusOneMinusTwo(GameCard card){
		AdjustCard(card, -1, -2);	
	}
	
	private void MinusOneZero(GameCard card){
		AdjustCard(card, -1, 0);
	}
	
	private void MinusOneOne(GameCard card){
		AdjustCard(card, -1, 1);	
	}
	
	private void MinusTwoZero(GameCard card){
		AdjustCard(card, -2, 0);	
	}
	
	private void OneMinusOne(GameCard card){
		AdjustCard(card, 1, -1);	
	}
	
	private void OneOne(GameCard card){
		AdjustCard(card, 1, 1);
	}
	
	private void TwoTwo(GameCard card){
		AdjustCard(card, 2, 2);
	}	
	
	private void OneZero(GameCard card){
		AdjustCard(card, 1, 0);	
	}
	
	private void TwoZero(GameCard card){
		AdjustCard(card, 2, 0);	
	}
	
	private void TwoOne(GameCard card){
		AdjustCard(card, 2, 1);	
	}
	
	private void ZeroMinusOne(GameCard card){
		AdjustCard(card, 0, -1);	
	}
	
	private void ZeroMinusTwo(GameCard card){
		AdjustCard(card, 0, -2);	
	}
	
	private void ZeroOne(GameCard card){
		AdjustCard(card, 0, 1);
	}
	
	private void ZeroTwo(GameCard card){
		AdjustCard(card, 0, 2);
	}
	
	private void ZeroThree(GameCard card){
		AdjustCard(card, 0, 3);
	}
	
	private void ZeroFour(GameCard card){
		AdjustCard(card, 0, 4);
	}
	
	private void ZeroFive(GameCard card){
		AdjustCard(card, 0, 5);
	}
	
	// fast / agile
	
	private void AddAgile(GameCard card){
		// Agile is granted in the completion action, after the card's animation.
		engine.AddAnimationEffectForCard(card, delegate {
			card.SetAgile(true);
		}, string.Empty, string.Empty, null);
	}
	
	private void RemoveAgile(GameCard card){
		// Agile is removed in the completion action.
		engine.AddAnimationEffectForCard(card, delegate {
			card.SetAgile(false);
		}, string.Empty, string.Empty, null);
	}
	
	// duration
	
	private void IncreaseDurationTwo(GameCard card){
		// A negative duration is first brought up to zero and then raised by two: -3 becomes 0 and
		// then 2, while 4 becomes 6.
		engine.AddAnimationEffectForCard(card, delegate {
			if(card.Duration < 0) {
				card.IncrementDuration(-card.Duration);
			}
			card.IncrementDuration(2);
		}, string.Empty, string.Empty, null);
	}
	
	private void IncreaseDurationOne(GameCard card){
		// Same rule with one: -2 becomes 0 and then 1.
		engine.AddAnimationEffectForCard(card, delegate {
			if(card.Duration < 0) {
				card.IncrementDuration(-card.Duration);
			}
			card.IncrementDuration(1);
		}, string.Empty, string.Empty, null);
	}
	
	private void ReduceDurationOne(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {
			// A card that reaches zero or below expires, so a duration of 1 expires here.
			card.IncrementDuration(-1);
			if(card.Duration <= 0){
				engine.ExpireCard(card);
			}
		}, string.Empty, string.Empty, null);
	}
	
	private void ResetDuration(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {
			// Subtracting the current duration first makes the result equal to the definition's
			// DurationNumber, whatever the duration was before.
			card.IncrementDuration(-card.Duration);
			card.IncrementDuration(card.CardDefinition.DurationNumber);
		}, string.Empty, string.Empty, null);
	}
	
	private void RemoveAllAbilities(GameCard card){
		// The card's own method is passed as the completion action, so abilities go when the
		// animation ends.
		engine.AddAnimationEffectForCard(card, card.RemoveAllAbilities, string.Empty, string.Empty, null);
	}
	
	private void ReplaceWithStatue(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {
			// Strength becomes zero and the type becomes Zord in the completion action; health is
			// not touched.
			card.Strength = 0;
			card.TypeOfCard = CardType.Zord;
		}, string.Empty, string.Empty, null);
	}
	
	private void RestoreDefaults(GameCard card){
		// Every reset here happens at once; the animation is queued afterwards with no completion
		// action.
		card.ReceivedAnimation = string.Empty;
		card.ResetAttributesFromYourDefinition();
		card.ResetContinuous();
		card.SetReady(true);
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
	}
	
	private void AdjustReadyIfNeeded(GameCard card)
	{
		// Passed straight to the card.
		card.AdjustReadyIfNeeded();
	}
	
	// quests
	
	private void MakeReady(GameCard card){
		// Readiness is set in the completion action.
		engine.AddAnimationEffectForCard(card, delegate {
			card.SetReady(true);
		}, string.Empty, string.Empty, null);
	}
	
	private void MakeStrengthZero(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {
			// Strength is set to zero in the completion action.
			card.Strength = 0;
		}, string.Empty, string.Empty, null);
	}
	
	// moving
	
	private void MoveToPlayerHand(GameCard card){
		// The card becomes owned by the filter card's player and goes into that player's hand. The
		// queued animation is given that player's deck as its last argument.
		engine.CurrentCardFilter.Player.CheckAndAssignOwnerOf(card);
		string previousReceivedAnimation = card.ReceivedAnimation;
		card.ReceivedAnimation = previousReceivedAnimation;
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, engine.CurrentCardFilter.Player.Deck);
		MoveCard(card, engine.CurrentCardFilter.Player.Hand, null);
	}
	
	private void MoveToOwnerHand(GameCard card){
		// Ownership is not changed; the card returns to its current player's hand.
		MoveCard(card, card.Player.Hand, null);
	}
	
	private void MoveToOpponentHand(GameCard card){
		GamePlayer oppoPlayer = card.Player.Opponent;
		// The opponent takes ownership before the move, so the card enters a hand of the player
		// who now owns it.
		oppoPlayer.CheckAndAssignOwnerOf(card);
		MoveCard(card, oppoPlayer.Hand, null);
	}

	private void MoveToOwnerDeck(GameCard card){
		// AddCardRandomly is set only for this one move and cleared after, so other additions to
		// the deck are unaffected.
		card.Player.Deck.AddCardRandomly = true;
		MoveCard(card, card.Player.Deck, null);
		card.Player.Deck.AddCardRandomly = false;
	}
	
	private void MoveToPlayerDiscardPile(GameCard card){
		GameLogger.Log(string.Format("MoveToPlayerDiscardPile: {0}", card));
		// Cleared first so MoveCard does not queue a pending received animation before the move.
		card.ReceivedAnimation = string.Empty;
		engine.CurrentCardFilter.Player.CheckAndAssignOwnerOf(card);
		MoveCard(card, engine.CurrentCardFilter.Player.DiscardPile, null);
	}
	
	private void MoveToRandomEmptySlot(GameCard card){
		// When no slot is found the target is null and MoveCard does nothing.
		GameSlot slot = card.Player.Board.RandomEmptySlotForCard(card);
		MoveCard(card, slot, null);
	}
		
	private void MoveToRandomAdjacent(GameCard card){
		// When there is no empty adjacent slot, MoveCard gets null and the card stays where it is.
		GameSlot adjSlot = card.Player.Board.RandomEmptySlotAdjacentToCard(card);
		MoveCard(card, adjSlot, null);
	}
	
	private void MoveToOpposingSide(GameCard card){
		// The target side is fixed by PlayerSelf, not by the card's opponent: a card not on
		// PlayerSelf's side goes to PlayerSelf, a card on it goes to PlayerSelf's opponent.
		GamePlayer oppoPlayer = (card.Player != engine.PlayerSelf) ? engine.PlayerSelf : engine.PlayerSelf.Opponent;
		GameSlot slot = oppoPlayer.Board.RandomEmptySlotForCard(card);
		oppoPlayer.CheckAndAssignOwnerOf(card);
		MoveCard(card, slot, null);
	}
	
	private void MoveToOpposingSideOrAny(GameCard card){
		// Tries the opponent's free slot facing this card first, then a random empty back slot on
		// that side. When neither exists, nothing changes, including ownership.
		GamePlayer oppoPlayer = card.Player.Opponent;
		GameSlot slot = card.Player.Board.SlotForCard(card);
		GameSlot oppoSlot = oppoPlayer.Board.AvaliableSlotOpposingSlot(slot);
		if(oppoSlot == null){
			List<GameSlot> backEmpty = oppoPlayer.Board.EmptyBackSlots();
			if(backEmpty.Count > 0){
				oppoSlot = backEmpty[GameRandom.NextValue(0, backEmpty.Count)];
			}
		}	
		if(oppoSlot != null){
			GameLogger.Log(string.Format("MoveToOpposingSideOrAny: {0} to {1}", card, oppoSlot));
			oppoPlayer.CheckAndAssignOwnerOf(card);
			MoveCard(card, oppoSlot, null);
		}
	}
	
	private void SwapWithRandomMinion(GameCard card){
		ICardContainer cardContainer = card.Container;
		// The partner is a random forces slot on the same board other than this card's; when there
		// is none, nothing moves.
		GameSlot randomOppoSlot = card.Player.Board.RandomForcesSlotNotWithCard(card);
		if(randomOppoSlot == null) {
			return;
		}
		GameCard oppoCard = randomOppoSlot.Card;
		GameLogger.Log(string.Format("SwapWithRandomMinion: {0}, {1}", cardContainer, randomOppoSlot));
		// Both cards are removed before either move so each lands in an empty container;
		// oldCardContainer is preset for each move because Container no longer points at the source.
		cardContainer.RemoveCard(card);
		randomOppoSlot.RemoveCard(oppoCard);
		
		oldCardContainer = randomOppoSlot;
		MoveCard(oppoCard, cardContainer, null);
		oldCardContainer = cardContainer as GameCardContainer;
		MoveCard(card, randomOppoSlot, null);
	}
	
	private void SwapLocations(GameCard card){
		// Only swaps with the filter card when both belong to the same player and are not the same
		// card.
		if(card.Player != engine.CurrentCardFilter.Player){
			GameLogger.Log(string.Format("Error: trying to swap cards that don't belong to the same player: {0}, {1}", card, engine.CurrentCardFilter));
			return;
		}
		if(card == engine.CurrentCardFilter){
			GameLogger.Log(string.Format("Error: ignoring, was trying to swap card with itself {0}", card));
			return;
		}	
		SwapPositionOf(card, engine.CurrentCardFilter);
	}
	
	
	private void SwapPositionsOfMatch(GameCard card){
		// The card must be on its own player's board; otherwise it is logged and nothing moves.
		if(!card.Player.Board.ContainsCard(card)){
			GameLogger.Log(string.Format("Error: {0} not on the board", card));
			return;
		}
		GameSlot cardSlot = card.Container as GameSlot;
		// Exchanges the card with whatever faces it across the board. Each card changes owner to
		// the other side's player, and when the facing slot is empty the card moves over alone.
		GameSlot otherSlot = card.Player.Opponent.Board.SlotOpposingSlot(cardSlot);
		GameCard otherCard = otherSlot.Card;
		cardSlot.RemoveCard(card);
		otherSlot.RemoveCard(otherCard);
		if(otherCard != null){
			otherCard.Player.Opponent.CheckAndAssignOwnerOf(otherCard);
			MoveCard(otherCard, cardSlot, null);
		}
		card.Player.Opponent.CheckAndAssignOwnerOf(card);
		
		MoveCard(card, otherSlot, null);
	}
	
	private void MoveToReplace(GameCard card){
		// Moves the card into the slot engine.DestroyedCard was in; DestroyedCard must be set when
		// this runs.
		GameLogger.Log(string.Format("this destroyed card: {0}", engine.DestroyedCard));		
		// When the destroyed card is no longer found in a slot, the slot it last stood in is used.
		GameSlot slot = engine.DestroyedCard.Player.Board.SlotForCard(engine.DestroyedCard);
		if(slot == null) {
			slot = engine.DestroyedCard.LastSlotBeforeDP as GameSlot;
		}
		// A null card skips the move; the slot lookup above still runs.
		if(card != null) {
			MoveCard(card, slot, null);
		}
	}
	
	private void MoveToOpposing(GameCard card){
		// Targets the slot on the card's own board facing the filter card's slot, and moves only
		// when that slot is empty.
		GameSlot oppoSlot = card.Player.Board.SlotOpposingSlot(engine.CurrentCardFilter.Container as GameSlot);
		if(oppoSlot.IsEmpty) {
			MoveCard(card, oppoSlot, null);
		}
	}
	
	private void MoveToOppose(GameCard card){
		// Moves the filter card, not the argument, to the slot on the filter player's board facing
		// the argument, when that slot is empty.
		GameSlot oppoSlot = engine.CurrentCardFilter.Player.Board.SlotOpposingSlot(card.Container as GameSlot);
		if(oppoSlot.IsEmpty) {
			MoveCard(engine.CurrentCardFilter, oppoSlot, null);
		}
	}
	
	private void MoveToOpposeRandomUnopposedMinion(GameCard card){
		List<GameSlot> emptySlots = card.Player.Board.EmptyFrontSlots();
		if(emptySlots.Count == 0){
			return;
		}
	
		// Candidate slots are this card's empty front slots whose facing slot on the opponent's
		// board holds a forces card; one is picked at random, and with no candidate the card stays
		// put.
		List<GameSlot> opposingUnopposedSlots = emptySlots.Where(
			slot => card.Player.Opponent.Board.SlotOpposingSlot(slot).IsCardForces
		).ToList();
		if(opposingUnopposedSlots.Count > 0){
			GameSlot opposingRandomSlot = opposingUnopposedSlots[GameRandom.NextValue(0, opposingUnopposedSlots.Count)];
			MoveCard(card, opposingRandomSlot, null);
		}
	}
	
	private void MoveToFaceLowestStrengthMinion(GameCard card){
		List<GameSlot> emptySlots = card.Player.Board.EmptyFrontSlots();
		if(emptySlots.Count == 0){
			return;
		}

        // The starting bar is the strength of the force card facing this card now, or int.MaxValue
        // when there is none, so the card moves only to face a strictly weaker forces card.
        int opponentCardStrength = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot).Card is {IsForce: true} opponentCard
                ? opponentCard.Strength
                : int.MaxValue;

		GameSlot indexedSlot = null;
		
		foreach(GameSlot slot in emptySlots) {
			GameSlot opponentSlot = card.Player.Opponent.Board.SlotOpposingSlot(slot);
			// Keeps the first slot with the lowest strength seen: facing strength 3 now, with
			// empty slots facing 2 and 1, the card moves to the slot facing 1. Ties keep the
			// earlier slot.
			if(opponentSlot.IsCardForces && opponentSlot.Card.Strength < opponentCardStrength){
				opponentCardStrength = opponentSlot.Card.Strength;
				indexedSlot = slot;
			}
		}
		
		if(indexedSlot != null){
			MoveCard(card, indexedSlot, null);
		}
	}
	
	private void MoveToOpposeNewUnit(GameCard card){
		GameCard cardForCast = engine.CardForCast;
		// Reacts only when the card just cast belongs to the other player; casts by the card's own
		// player are ignored.
		if(cardForCast.Player == card.Player){
			return;
		}
		GameSlot opposingSlot = card.Player.Board.SlotOpposingSlot(cardForCast.Container as GameSlot);
		if(opposingSlot.IsEmpty){
			MoveCard(card, opposingSlot, null);
		}	
	}
	
	// stats
	
	private void GainLifeFromCost(GameCard card){
		// The attacking card's player gains life equal to the argument's cast cost.
		engine.CurrentAttackingCard.Player.ChangeLifeBy(card.CastCost, true, engine.CurrentAttackingCard == null ? null : engine.CurrentAttackingCard.Animation);
	}
	
	private void ExchangeHealthWithOpposing(GameCard card){
		// Swaps underlying health between the argument and CurrentCardFilter by assigning Health
		// at once, with no animation: filter 2 and card 5 become filter 5 and card 2.
		int cardHealth = engine.CurrentCardFilter.UnderlyingHealthPoints;
		engine.CurrentCardFilter.Health = card.UnderlyingHealthPoints;
		card.Health = cardHealth;
	}
	
	private void ExchangeStrengthWithOpposing(GameCard card){
		// Swaps underlying strength with the card facing this one, at once; an empty facing slot
		// leaves both unchanged.
		GameSlot oppoSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		GameCard oppoCard = oppoSlot.Card;
		if(oppoCard == null){
			return; 
		}
		int cardStrength = oppoCard.UnderlyingStrengthPoints;
		oppoCard.Strength = card.UnderlyingStrengthPoints;
		
		card.Strength = cardStrength;
	}
	
	private void SwapStrengthAndHealth(GameCard card){
		// Swaps at once and then checks survival, so a 0/3 card becomes 3/0 and is destroyed,
		// unless it is the attacking card or its type falls outside CheckSurvival's range.
		int cardHealth = card.UnderlyingHealthPoints;
		int cardStrength = card.UnderlyingStrengthPoints;
		card.Health = cardStrength;
		card.Strength = cardHealth;
		
		CheckSurvival(card);
	}
	
	
	private void ReplaceAbilitiesFromOpposingMinion(GameCard card){
		GameSlot opposingSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		// A full ability copy needs a forces card in the facing slot; the special-ability version
		// below accepts any card there.
		if(opposingSlot.IsCardForces){
			ReplaceAllAbilitiesOf(card, opposingSlot.Card);	
		}
	}
	
	private void ReplaceSpecialAbilityFromOpposing(GameCard card){
		GameSlot opposingSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		if(opposingSlot.Card != null){
			ReplaceSpecialAbilityOf(card, opposingSlot.Card);	
		}
		
	}
	// discard pile
	
	private void ThrowDeadMinionForOneDamage(GameCard card){
		GameLogger.Log(string.Format("ThrowDeadMinionForOneDamage: {0}", card));
		// Takes a random MegaZord-type card from the filter player's discard pile. Only when one
		// exists does the argument take one damage and that discard card get removed.
		GameCard deadMinionCard = engine.CurrentCardFilter.Player.DiscardPile.RandomCardOfType(CardType.MegaZord);
		if(deadMinionCard != null){
			GameLogger.Log(string.Format("ThrowDeadMinionForOneDamage: Found a dead minion to throw: {0}", deadMinionCard));
			OneDamage(card);
			engine.Remove(deadMinionCard);
		}
	}
	
	// odd problem effects
	
	private void ReplaceWithZombieMob(GameCard card){
		// The container is read before Remove, because the new card goes into the place the old
		// card held.
		ICardContainer cardContainer = card.Container;
		engine.Remove(card);
		GameCard newCard = GameCard.CardWithDefinition(CardDatabase.CardDefinitionForName("Zombie Mob"));
		card.Player.CheckAndAssignOwnerOf(newCard);
		cardContainer.AddCard(newCard);
		MoveCard(newCard, cardContainer, null);
	}
	
	private void LegendaryRangerMorph(GameCard card){
		if(!card.IsRanger) {
			return;
		}
		// Colours are tried in this order, and a definition counts under the first one its
		// lowercased name contains.
		string[] colors = new string[]{"blue","yellow","red","pink","black","green", "silver", "gold"};
		// Compared with Equals against the lowercase list, so RangerColor must return lowercase
		// for any match to be found.
		string cardColor = card.RangerColor();
		if(string.IsNullOrEmpty(cardColor)){
			return;
		}
		List<CardDefinition> rangerCardDefs = CardDatabase.FindCardDefinitionByPredicate(delegate(CardDefinition definition) {
			// Only ranger definitions with a cast cost above 1 are candidates.
			return definition.CardTypeName.Equals("ranger") && definition.CastCostNumber > 1;
		});
		List<CardDefinition> acceptedDefs = new List<CardDefinition>();
		foreach(CardDefinition def in rangerCardDefs){
			foreach(string color in colors)	{
				if(def.Name.ToLower().Contains(color)){
					// Accepted only when the definition's first matching colour is the card's
					// colour and its series differs from the card's, so the card never becomes
					// another card of its own series.
					if(color.Equals(cardColor) && def.Series != card.Series) {
						acceptedDefs.Add(def);
					}
					break;
				}
			}
		}
		if(acceptedDefs.Count == 0){
			return;
		}
		CardDefinition newDef = GameTools.RandomEntry(acceptedDefs);
		// The switch happens at once: new definition, reset attributes, ready, cast trigger and
		// cast sound.
		card.CardDefinition = newDef;
		card.ResetAttributesFromYourDefinition();
		card.SetReady(true);
		engine.TriggerOnCastOfCard(card);
		card.PlayCastSound();
	}
	
	// combine stats
	
	private void AddStatsFrom(GameCard card){
		GameLogger.Log(string.Format("AddStatsFrom: {0} to {1}", card, engine.CurrentCardFilter));
		// The argument's stats are added to the filter card in the completion action, each capped
		// at 5. The labels show the unclamped amounts, read now, while the added values are read
		// when the animation completes.
		GameCard mutableCard = engine.CurrentCardFilter;
		engine.AddAnimationEffectForCard(mutableCard, delegate {
			mutableCard.IncrementHealthWith(card.Health);
			// Worked case: filter 3 health and 4 strength plus card 2/2 gives 5 health and 6
			// strength, capped to 5.
			if (mutableCard.Health > 5)
			{
				mutableCard.Health = 5;
			}
			mutableCard.IncrementStrengthWith(card.Strength);
			if (mutableCard.Strength > 5)
			{
				mutableCard.Strength = 5;
			}
		}, card.Health.ToString(), card.Strength.ToString(), null);
	}
	
	// steal
	
	private void StealOneStrength(GameCard card){
		// A card with no positive strength gives nothing.
		if(card.Strength <= 0) {
			return;
		}
		GameCard filterCard = engine.CurrentCardFilter;
		// The filter card plays its own self animation; both changes wait for their animations to
		// complete.
		filterCard.ReceivedAnimation = filterCard.AnimationSelf;
		engine.AddAnimationEffectForCard(filterCard, delegate {filterCard.IncrementStrengthWith(1);}, string.Empty, "1", null);
		engine.AddAnimationEffectForCard(card, delegate{card.IncrementStrengthWith(-1);}, string.Empty, "-1", null);
	}
	
	// to me
	
	private void GainPowerFromStrength(GameCard card){
		if(card.Strength > 0){
			// Adds power straight to the attacking card's player; unlike IncPowerBy, no
			// OwnEnergyGained trigger fires.
			engine.CurrentAttackingCard.Player.SetPowerPoints(engine.CurrentAttackingCard.Player.PowerPoints + card.Strength);
			engine.CurrentAttackingCard.Player.IncreasePowerFromCardsCounter(card.Strength);
		}
	}
	
	private void GainLifeFromHealth(GameCard card){
		// Uses the definition's printed health, not current health, capped at 5: 7 gives 5 life, 3
		// gives 3.
		int cardHealth = card.CardDefinition.HealthNumber;
		int lifeGain = cardHealth <= 5 ? cardHealth : 5;
		engine.CurrentAttackingCard.Player.ChangeLifeBy(lifeGain, true, engine.CurrentAttackingCard == null ? null : engine.CurrentAttackingCard.Animation);
	}
	
	private void StealOneLife(GameCard card){
		// The damage is queued, but the life gain happens at once and does not depend on how much
		// damage the shield let through.
		OneDamage(card);
		engine.CurrentAttackingCard.Player.ChangeLifeBy(1, true, engine.CurrentAttackingCard == null ? null : engine.CurrentAttackingCard.Animation);
	}
	
	// count
	
	private void GainStrengthEqualToCountOfSame(GameCard card){
		List<GameCard> matching = card.Player.Board.CardsMatchingName(card.Name);
		if(matching.Count > 1){
			// Gains one less than the number of same-named cards on the board: 3 matches give +2
			// strength, 1 match gives nothing.
			engine.AddAnimationEffectForCard(card, delegate {card.IncrementStrengthWith(matching.Count - 1);}, string.Empty, (matching.Count - 1).ToString(), null);
		}	
	}
	
	private void GainStrengthForEachAdjacentSMFRanger(GameCard card){
		List<GameSlot> adjacentSlots = card.Player.Board.SlotsAdjacentToCard(card);
		if(adjacentSlots.Count > 0){
			// Counts adjacent rangers whose name contains the given text; zero adjacent matches
			// queue nothing.
			int amount = adjacentSlots.Count(slot => slot.Card != null && slot.Card.IsRanger && slot.Card.Name.Contains("Super Megaforce"));
			if (amount > 0)
			{
				engine.AddAnimationEffectForCard(card, delegate { card.IncrementStrengthWith(amount); }, string.Empty,
					amount.ToString(), null);
			}
		}
	}
	
	private void IncHealthBySeriesForcesCount(GameCard card){
		// Counts every card on the board sharing this card's Series and gains one less than that
		// count as health: 4 cards give +3.
		List<GameCard> seriesList = card.Player.Board.Cards.Where(
			gameCard => gameCard.Series == card.Series
		).ToList();
		if(seriesList.Count > 1){
			engine.AddAnimationEffectForCard(card, delegate {card.IncrementHealthWith(seriesList.Count - 1);}, (seriesList.Count - 1).ToString(), string.Empty, null);
		}
	}
	
	// shields
	
	private void RemoveShield(GameCard card){
		// The shield is zeroed in the completion action.
		engine.AddAnimationEffectForCard(card, delegate {
			card.Shield = 0;
			card.MarkCardAsChanged();
		}, string.Empty, string.Empty, null);	
	}
	
	// duration
	
	private void AddFiveDuration(GameCard card){
		// Each fixed-duration handler passes its number to SetDurationAmount in the completion
		// action.
		engine.AddAnimationEffectForCard(card, delegate {card.SetDurationAmount(5);}, string.Empty, string.Empty, null);
	}
	
	private void AddSixDuration(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {card.SetDurationAmount(6);}, string.Empty, string.Empty, null);
	}
	
	private void AddEightDuration(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {card.SetDurationAmount(8);}, string.Empty, string.Empty, null);
	}
	
	private void AddTenDuration(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {card.SetDurationAmount(10);}, string.Empty, string.Empty, null);
	}
	
	private void AddTwelveDuration(GameCard card){
		engine.AddAnimationEffectForCard(card, delegate {card.SetDurationAmount(12);}, string.Empty, string.Empty, null);
	}

	private void DoubleDuration(GameCard card)
	{
		// Adds the duration it has when the animation completes: 3 becomes 6, -2 becomes -4.
		engine.AddAnimationEffectForCard(card, delegate { card.IncrementDuration(card.Duration); }, string.Empty, string.Empty, null);
	}

	private void AddDurationEqualToDoubleHealth(GameCard card)
	{
		engine.AddAnimationEffectForCard(card, delegate
		{
			// Adds the gap to twice the health, so the result is always 2 × health: health 3 and
			// duration 1 add 5, giving 6.
			int durationDifference = (card.Health*2) - card.Duration;
			card.IncrementDuration(durationDifference);
		}, string.Empty, string.Empty, null);
	}

	private void RemoveAndIncHealth(GameCard card){
		// The argument is removed at once. The health gain is queued for the current filter card,
		// but the action reads engine.CurrentCardFilter again when it completes.
		engine.Remove(card);
		engine.AddAnimationEffectForCard(engine.CurrentCardFilter, delegate {engine.CurrentCardFilter.IncrementHealthWith(1);}, "1", string.Empty, null);
	}

	private void DistributeStrength(GameCard card){
		GameLogger.Log(string.Format("DistributeStrength: {0}", card));
		// Strength is read once. Each point goes as +1/+0 to a random other front-row card, chosen
		// independently each time, so one card can get several. The source keeps its own strength.
		int str = card.Strength;
		List<GameCard> friends = card.Player.Board.FrontRow.Where(
			slot => slot.Card != null && slot.Card != card
		).Select<GameSlot, GameCard>(
			s => s.Card
		).ToList();
		if(friends.Count == 0){
			return;
		}
		for(int i=0;i<str;i++){
			OneZero(friends[GameRandom.NextValue(0, friends.Count)]);
		}
	}

	private void PlayOnSlotBehind(GameCard card){
		GameBoard board = engine.CurrentCardFilter.Player.Board;
		// The filter card's path indexes the back row, and only paths 0 to 4 are used. The
		// argument moves there only when that back slot is empty.
		int path = board.PathOfCard(engine.CurrentCardFilter);
		if(path < 0 || path > 4) {
			return;
		}
		GameSlot backSlot = board.BackRow[path];
		GameLogger.Log(string.Format("PlayOnSlotBehind: {0}, to slot: {1}", card, backSlot));
		if(backSlot.Card == null) {
			MoveCard(card, backSlot, null);
		}
	}
	
	private void DuplicateToRandomFreeSlot(GameCard card){
		GameSlot emptySlot = null;
		// Back-row types look for back slots, other cards for front slots. The copy is a fresh
		// card of the same name, so changed stats are not copied, unlike DuplicateCard.
		List<GameSlot> avaliableSlots = card.IsBackRowType ? 
			card.Player.Board.EmptyBackSlots() : 
			card.Player.Board.EmptyFrontSlots();
		if(avaliableSlots.Count > 0){
			emptySlot = avaliableSlots[GameRandom.NextValue(0, avaliableSlots.Count)];
		}
		
		if(emptySlot == null){
			return;
		}
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
		MoveCard(SpawnCardOfName(card.Name, card.Player), emptySlot, null, false);
	}
	
	private void DuplicateToOppositeFreeSlotWithDuration(GameCard card){
		// The copy carries the original's full state and, when placed, gets AddEightDuration.
		engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
		GameCard newCard = DuplicateToOppositeFreeSlot(card);
		if(newCard == null){
			return;
		}
		AddEightDuration(newCard);
	}
	
	private void Duplicate(GameCard card){
		// A fresh card of the same name, sent to the container the original is in, with no cast
		// trigger.
		MoveCard(SpawnCardOfName(card.Name, card.Player), card.Container, null, false);
	}
	
	private void DuplicateToHand(GameCard card){
		// A fresh copy owned by the opponent goes into the opponent's hand.
		MoveCard(SpawnCardOfName(card.Name, card.Player.Opponent), card.Player.Opponent.Hand, null, false);
	}
	
	private void ChangeToDragon(GameCard card){
		// The definition becomes the dragon card for the card's series in the completion action,
		// and attributes are reset from it.
		engine.AddAnimationEffectForCard(card, delegate {
			card.CardDefinition = CardDatabase.DragonCardForFaction(card.Series);
			card.ResetAttributesFromYourDefinition();
		}, string.Empty, string.Empty, null);
	}

	private void IncPlayerPower(GameCard card)
	{
		// The card's player gains 1 power through IncPowerBy, so the gain trigger fires.
		IncPower(card.Player);
	}

	private void OneDamageAllSameNameSameSide(GameCard card){
		// Hits every card on the card's own board with this name, including the card itself when
		// it is there.
		List<GameCard> cards = card.Player.Board.CardsMatchingName(card.Name);
		foreach(GameCard c in cards){
			OneDamage(c);
		}
	}

	private void RemoveAllWithSameName(GameCard card){
		// Gathers same-named cards from both boards and removes each one at once.
		List<GameCard> cards = card.Player.Board.CardsMatchingName(card.Name);
		if(cards == null){
			cards = card.Player.Opponent.Board.CardsMatchingName(card.Name);
		} else {
			cards.AddRange(card.Player.Opponent.Board.CardsMatchingName(card.Name));
		}
		foreach(GameCard c in cards){
			engine.Remove(c);
		}
	}
	
	private void DamageOpponentAndDestroy(GameCard card){
		// The opponent loses life equal to this card's strength at once, without DamagePlayer, so
		// ImmuneToDamage is not checked here; the card is then destroyed after its animation.
		card.Player.Opponent.ChangeLifeBy(-card.Strength, true, null);
		DestroyWithAnimation(card);
	}
	
	private void SpawnAdjacentRazorweed(GameCard card){
		GameSlot adjSlot = card.Player.Board.RandomEmptySlotAdjacentToCard(card);
		if(adjSlot != null) {
			MoveCard(SpawnCardOfName("Razorweed", card.Player), adjSlot, null, false);
		}
	}
	
	private void DamagePlayerByStrength(GameCard card){
		// Damages the card's own player by the card's strength, through DamagePlayer.
		DamagePlayer(card.Player, card.Strength);
	}
	
	private void DestroyOpposing(GameCard card){
		// Destruction waits for the facing card's animation; its ReceivedAnimation is borrowed
		// from the source card and cleared after queuing.
		GameSlot oppoSlot = card.Player.Opponent.Board.SlotOpposingSlot(card.Container as GameSlot);
		GameCard oppoCard = oppoSlot.Card;
		if(oppoCard != null) {
			oppoCard.ReceivedAnimation = card.ReceivedAnimation;
			DestroyWithAnimation(oppoCard);
			oppoCard.ReceivedAnimation = null;
		}
	}

	private void OneDamageChance30(GameCard card){
		if(HitWithChance(30, card)){
			DamageCard(card, 1);
		} 
	}

	private void TwoDamageChance75(GameCard card){
		if(HitWithChance(75, card)){
			DamageCard(card, 2);
		} 
	}

    private void OneDamagePerFriendlyRanger(GameCard card)
    {
        // Counts rangers on the card player's opponent board, turns that count into a damage
        // effect name through engine.FuncNameForDamage, and dispatches it against this card.
        int rangerCount = card.Player.Opponent.Board.AllRangers().Count;
        string funcName = engine.FuncNameForDamage(rangerCount);
        RunCardEffectFunction(funcName, card);
    }

    private void DamageRandomMinionByStrength(GameCard card){
		// Picks a random forces card on the same board other than this one, skipping action-immune
		// cards, and damages it by this card's strength.
		List<GameCard> allies = card.Player.Board.AllForcesExceptActionImmune();
		allies.Remove(card);
		if(allies.Count == 0) {
			return;
		}
		GameCard randomFriend = allies[GameRandom.NextValue(0,allies.Count)];
		DamageCard(randomFriend, card.Strength);	
	}
	
	private void DisablePath(GameCard card){
		GameLogger.Log(string.Format("Disable parh: for card {0}", card));
		// Disables the path holding the card on its own player's board, at once.
		card.Player.Board.DisablePathContainingCard(card);
	}
	
	private void UnableToAttack(GameCard card){
		// Flags set at once, with no animation.
		card.UnableToAttack = true;
	}
	
	private void Unblockable(GameCard card)	{
		card.Unblockable = true;
	}
	
	private void TempRemoveFast(GameCard card)	{
		// Fast is cleared at once.
		card.SetFast(false);
	}
	// check survival
	private void CheckSurvival(GameCard card)	{
		// The current attacking card is never destroyed here.
		if(card == engine.CurrentAttackingCard) {
			return;
		}
		// Relies on CardType order: only types at or below MegaZord in the enum are destroyed at
		// zero health, so reordering the enum changes which cards this covers.
		if((card.TypeOfCard <= CardType.MegaZord) && card.Health <= 0){
			engine.Destroy(card, false);
		}
	}
	// continuous
	
	private void TempMinusOneOne(GameCard card){
		// Temporary handlers add continuous modifiers at once with no animation, strength first,
		// then health, as in the names.
		card.AddContionuousStrength(-1);
		card.AddContinuousHealth(1);
	}
	
	private void TempMinusOneZero(GameCard card){
		card.AddContionuousStrength(-1);
	}
	
	private void TempOneMinusOne(GameCard card){
		card.AddContionuousStrength(1);
		card.AddContinuousHealth(-1);
	}
	
	private void TempOneZero(GameCard card){
		card.AddContionuousStrength(1);
	}
	
	private void TempOneOne(GameCard card){
		card.AddContionuousStrength(1);
		card.AddContinuousHealth(1);
	}
	
	private void TempOneTwo(GameCard card){
		card.AddContionuousStrength(1);
		card.AddContinuousHealth(2);
	}
	
	private void SetCombatStrengthMinusFour(GameCard card){
		// Lowers continuous strength by 4 rather than setting a value.
		card.AddContionuousStrength(-4);
	}
	
	private void SetHealthOne(GameCard card){
		// Health is set to exactly 1 in the completion action.
		engine.AddAnimationEffectForCard(card, delegate {card.Health = 1;}, string.Empty, string.Empty, null);
	}
	
	private void TempZeroOne(GameCard card){
		card.AddContinuousHealth(1);
	}
	
	private void TempZeroTwo(GameCard card){
		card.AddContinuousHealth(2);
	}
	
	private void TempZeroThree(GameCard card){
		card.AddContinuousHealth(3);
	}
	
	private void TempTwoTwo(GameCard card){
		card.AddContionuousStrength(2);
		card.AddContinuousHealth(2);
	}
	
	private void TempShield(GameCard card){
		card.AddContinuousShield(1);
	}
	
	private void Reveal(GameCard gameCard) {
		if(!(gameCard.Container is GameHand) && !(gameCard.Container is GameSlot)) {
			// this is a spy, should only work on open cards
			return;
		}
		// A reveal animation with no completion action; it changes no card state.
		AnimationEffect revealCard = new AnimationEffect(){
			TargetPlayer = gameCard.Player,
			VictimOfAnimation = gameCard,
			TypeOfAnimation = AnimationType.AnimateReveal,
		};
		AnimationController.Instance.AddNewAnimationEffect(revealCard);
	}

	private void Morph(GameCard gameCard){
		// Taken before the definition changes, so the animation played is the one the card had
		// before the morph.
		string anim = gameCard.Animation;
		string nextName = !_morphDictionary.ContainsKey(gameCard.Name) ? string.Empty : _morphDictionary[gameCard.Name];
		GameLogger.Log(string.Format("Card [{0}] morph to {1}", gameCard, nextName));
		CardDefinition nextCardDef = CardDatabase.GetCardDefinitionByName(nextName);
		// On success the change is immediate and the player's morph count goes up; without a
		// definition only an error is logged.
		if(nextCardDef != null){
			gameCard.Player.IncreaseMorphCount();
			gameCard.CardDefinition = nextCardDef;
			gameCard.ResetAttributesFromYourDefinition();
			gameCard.ReceivedAnimation = anim;
			engine.TriggerOnCastOfCard(gameCard);
			gameCard.PlayCastSound();
		} else {
			GameLogger.Log("Error: did not find morph target for card " + gameCard);
		}
	}
	
	private void Unmorph(GameCard gameCard){
		if(!gameCard.IsRanger) {
			GameLogger.Log("Error: trying to unmorph a card that isn't a Ranger, " + gameCard);
			return;
		}
		// The teen form comes from the configs reader. A missing name or a missing definition logs
		// an error and changes nothing.
		string teenName = ConfigsReader.Instance.GetUnmorphName(gameCard.Name);
		if(string.IsNullOrEmpty(teenName)){
			GameLogger.Log("Error: didn't find " + gameCard.Name + " in Unmorph table.");
			return;
		}
		GameLogger.Log("Unmorph: result teen for " + gameCard.Name + " found - " + teenName);
		CardDefinition teenDefinition = CardDatabase.CardDefinitionForName(teenName);
		if(teenDefinition == null) {
			GameLogger.Log("Error: could not find CardDefinition for " + teenName);
			return;
		}
		// Definition swap, reset, cast trigger and sound all wait for the card's animation.
		engine.AddAnimationEffectForCard(gameCard, delegate {
			gameCard.CardDefinition = teenDefinition;
			gameCard.ResetAttributesFromYourDefinition();
			engine.TriggerOnCastOfCard(gameCard);
			gameCard.PlayCastSound();
		}, string.Empty, string.Empty, null);
	}
	
	private void DrawOneCopyOfChosenCard(GameCard card){
		// The attacking card's player draws one random card from its deck with the same name as
		// the argument; with no such card nothing is drawn.
		GamePlayer player = engine.CurrentAttackingCard.Player;
		List<GameCard> cards = player.Deck.Cards.Where(
			gameCard => gameCard.Name.Equals(card.Name)
		).ToList();
		if(cards.Count == 0) {
			return;
		}
		GameCard cardCopy = GameTools.RandomEntry(cards);

		engine.ObserveOnly = true;
		engine.DrawChoosenCardForPlayer(player, cardCopy);
		engine.ObserveOnly = false;
	}
	
	private void SetActivationCostZero(GameCard card){
		// Both wrappers go through SetActivationCost, so the cost changes at once.
		SetActivationCost(card, 0);
	}

	private void SetActivationCostFive(GameCard card){
		SetActivationCost(card, 5);
	}

	private void HalveHealth(GameCard card)
	{
		// New health is half the underlying health, rounded down by integer division; the label
		// shows the drop from current health. Underlying 5 and health 5 give 2 and label "-3";
		// underlying 1 gives 0 and the card is destroyed.
		int delta = card.UnderlyingHealthPoints;
		delta /= 2;
		int realDelta = card.Health - delta;
		engine.AddAnimationEffectForCard(card, delegate
		{
			card.Health = delta;
			if (card.Health <= 0)
			{
				engine.Destroy(card, true);
			}
		}, (-realDelta).ToString(), string.Empty, null);
	}
	
	private void ReplaceFourVivixWithVivizord(GameCard gameCard){
		// Needs at least four front-row cards with that exact name; fewer means nothing happens.
		List<GameCard> vivices = gameCard.Player.Board.AllFrontRowCards().Where(
			card => card.Name.Equals("Vivix")
		).ToList();
		if(vivices.Count < 4) {
			return;
		}
		// With five matches, one random card is dropped from the list, so it stays on the board;
		// the rest become one target plus three removed.
		if(vivices.Count > 4) {
            // remove a random extra piece
			int vivixIndex = GameRandom.NextValue(0,vivices.Count);
			vivices.RemoveAt(vivixIndex);
		}
        // pick a new target
        int targetIndex = GameRandom.NextValue(0, vivices.Count);

		GameCard targetCard = vivices[targetIndex];
		// remove from the list
		vivices.RemoveAt(targetIndex);
		// remove them all

		foreach(GameCard vivixCard in vivices){
			Remove(vivixCard);
		}
        
		// replace the target
		CardDefinition vivizordDefinition = CardDatabase.GetCardDefinitionByName("Vivizord");
		// The target turns into the new definition at once, plays the source card's animation and
		// fires a cast trigger.
		if(vivizordDefinition != null){
			targetCard.Player.IncreaseMorphCount();
			targetCard.CardDefinition = vivizordDefinition;
			targetCard.ResetAttributesFromYourDefinition();
			targetCard.ReceivedAnimation = gameCard.Animation;
			engine.TriggerOnCastOfCard(targetCard);
			targetCard.PlayCastSound();
		} else {
			GameLogger.Log("Error: did not find card Vivizord");
		}
	}
	
	private void ReplaceImageAndAttackWithRandomRanger(GameCard gameCard){
		// Takes a random ranger definition and builds a card from it only to read image, series
		// and strength. Abilities go at once; the card keeps its own definition and health.
		List<CardDefinition> cards = CardDatabase.FindCardDefinitionByPredicate(
			definition => definition.CardTypeName.Equals("ranger")
		);
		CardDefinition randomDefinition = GameTools.RandomEntry(cards);
		GameCard randomCard = CardDatabase.GetCardByName(randomDefinition.Name);
		
		gameCard.RemoveAllAbilities();
		gameCard.PosingAs = randomCard.CardDefinition.ImageName;
		gameCard.PosingAsSeries = randomCard.Series;
		gameCard.Strength = randomCard.Strength;
		engine.AddAnimationEffectForCard(gameCard, null, string.Empty, string.Empty, null);
	}
	
	private void FightEachOther(GameCard gameCard){
		_fightEachOtherList.Add(gameCard);
		// The first call only stores its card; the second resolves the pair. Pairs must arrive in
		// consecutive calls, because the list is shared by every FightEachOther call.
		if(_fightEachOtherList.Count < 2) {
			return;
		}
		// The stronger card deals the difference to the weaker one: strengths 5 and 2 give 3
		// damage to the 2-strength card. Equal strengths deal nothing, but the list is still
		// cleared.
		int strDiff = Mathf.Abs(_fightEachOtherList[0].Strength - _fightEachOtherList[1].Strength);

		if (strDiff > 0)
		{
			// Ties are excluded above, so these comparisons always pick two different cards.
			GameCard inflictor = _fightEachOtherList[0].Strength <= _fightEachOtherList[1].Strength ? _fightEachOtherList[1] : _fightEachOtherList[0];
			GameCard victim = _fightEachOtherList[0].Strength >= _fightEachOtherList[1].Strength ? _fightEachOtherList[1] : _fightEachOtherList[0];
			inflictor.ReceivedAnimation = engine.CurrentAttackingCard.Animation;
			victim.ReceivedAnimation = engine.CurrentAttackingCard.Animation;

            engine.AddAnimationEffectForCard(inflictor, null, string.Empty, string.Empty, null);
			// Thrust and damage are queued inside the victim's completion action, so they follow
			// both cards' animations.
			engine.AddAnimationEffectForCard(victim, delegate {
				AnimationEffect attackerForwardMotion = new AnimationEffect()
				{
					TypeOfAnimation = AnimationType.AnimateCardThrust,
					VictimOfAnimation = inflictor
				};
				AnimationController.Instance.AddNewAnimationEffect(attackerForwardMotion);
				
				victim.IsUnderCombatAttack = true;
				victim.ReceivedAnimation = inflictor.AnimationMelee;
				RunCardEffectFunction(engine.FuncNameForDamage(strDiff), victim);
				// Cleared after the damage effect is dispatched.
				inflictor.ReceivedAnimation = null;
				victim.ReceivedAnimation = null;
			}, string.Empty, string.Empty, null);
		}
		
		_fightEachOtherList.Clear();
	}
	
	private void SacrificeForOneOne(GameCard gameCard){
		// Discarding waits for the animation, while the attacking card's +1/+1 is queued at once.
		DiscardWithAnimation(gameCard);
		OneOne(engine.CurrentAttackingCard);
	}
	
	private void RemoveForZeroTwo(GameCard gameCard){
		// Removal is immediate; the attacking card gets +0/+2 through ZeroTwo.
		RemoveWithAnimation(gameCard);
		ZeroTwo(engine.CurrentAttackingCard);
	}
	
	// player methods

	private void IncLife(GamePlayer player){
		// Life gain handlers pass their fixed amount to ChangeLifeBy with no animation name.
		player.ChangeLifeBy(1, true, null);
	}

	private void IncLifeTwo(GamePlayer player){
		player.ChangeLifeBy(2, true, null);
	}
	
	private void IncLifeThree(GamePlayer player){
		player.ChangeLifeBy(3, true, null);
	}
	
	private void IncLifeFour(GamePlayer player){
		player.ChangeLifeBy(4, true, null);
	}

	private void IncPower(GamePlayer player){
		// Power handlers go through IncPowerBy, so each gain fires the energy trigger.
		IncPowerBy(1, player);
	}
	
	private void IncPowerTwo(GamePlayer player){
		IncPowerBy(2, player);
	}

	private void IncPowerThree(GamePlayer player){
		IncPowerBy(3, player);
	}
	
	private void IncPowerCheckName(GamePlayer player){
		// Gives 2 power when the player's last cast card has the same name as the card now being
		// cast, otherwise 1.
		if(player.LastCastCardName.Equals(engine.CardForCast.Name)) {
			IncPowerTwo(player);
		} else {
			IncPower(player);
		}
	}

	private void OneDamagePlayer(GamePlayer player){
		// Player damage handlers go through DamagePlayer, so immunity and both damage triggers
		// apply.
		DamagePlayer(player, 1);
	}
	
	private void TwoDamagePlayer(GamePlayer player){
		DamagePlayer(player, 2);
	}
	
	private void ThreeDamagePlayer(GamePlayer player){
		DamagePlayer(player, 3);
	}
	
	private void FourDamagePlayer(GamePlayer player){
		DamagePlayer(player, 4);
	}
	
	private void FiveDamagePlayer(GamePlayer player){
		DamagePlayer(player, 5);
	}
	
	private void SetPowerToZero(GamePlayer player){
		// Sets power to zero with no trigger.
		player.SetPowerPoints(0);
	}
	
	private void PowerPointLife(GamePlayer player){
		// Turns all power into life and then zeroes power: 4 power gives +4 life and leaves 0.
		player.ChangeLifeBy(player.PowerPoints, true, null);	
		player.SetPowerPoints(0);
	}
	
	private void ReplaceHand(GamePlayer player){
		// The count is taken before the attacking card is left out of the return, and that count
		// is how many cards are drawn: a five-card hand holding the attacking card sends four back
		// and draws five.
		int currentCardCount = player.Hand.Count;
		List<GameCard> currentCards = new List<GameCard>(player.Hand.Cards.Where(c=>c!=engine.CurrentAttackingCard));
		player.Deck.AddCardRandomly = true;
		foreach(GameCard card in currentCards){
			card.ReceivedAnimation = string.Empty;
			MoveCard(card, player.Deck, null);	
		}
		player.Deck.AddCardRandomly = false;
		// A new animations queue is added after the returns and before the delayed draws.
		AnimationController.Instance.AddNewAnimationsQueue(new AnimationsQueue());
		for(int i=0; i<currentCardCount;++i){
			// Draws start 0.8 seconds apart: 0, 0.8, 1.6 and so on.
			MainController.StartPersonalCoroutine(DrawFreeCardForPlayer(player, 0.8f*i));
		}
	}
	
	private void WinGame(GamePlayer player){
		// The opponent loses exactly its current life, so it ends at zero.
		player.Opponent.ChangeLifeBy(-player.Opponent.Life, true, engine.CurrentAttackingCard == null ? null : engine.CurrentAttackingCard.Animation);
	}

	private void IncCastingPlayerPower(GamePlayer player){
		// Gives power to the player of the card being cast, not to the player passed in.
		IncPower(engine.CardForCast.Player);
	}
	
	private void OnePlayerDamagePerWizard(GamePlayer player){
		// Counts cards on the opponent's board whose names contain either text; a name holding
		// both is counted twice.
		List<GameCard> mages = player.Opponent.Board.CardsWithNamesContaining("mage");
		List<GameCard> mancers = player.Opponent.Board.CardsWithNamesContaining("mancer");
		
		int wizards = (mages.Count + mancers.Count);
		if(wizards > 0) {
			DamagePlayer(player, wizards);
		}
	}
	
	private void StealPowerPoints(GamePlayer player){
		// All of the player's power goes to the opponent and is added to the opponent's from-cards
		// counter; no gain trigger fires.
		int plyrPower = player.PowerPoints;
		player.SetPowerPoints(0);
		player.Opponent.SetPowerPoints(player.Opponent.PowerPoints + plyrPower);
		player.Opponent.IncreasePowerFromCardsCounter(plyrPower);
	}
	
	private void FillHand(GamePlayer player){
		// Draws enough cards to reach MaxHand; a full or overfull hand draws nothing.
		int needToAdd = player.Hand.MaxHand - player.Hand.Count;
		DrawForPlayerWithDelay(player, needToAdd, 0.8f);
	}
	
	private void Draw(GamePlayer player){
		// Draws one card with ObserveOnly set only for that draw.
		engine.ObserveOnly = true;
		engine.DrawForPlayer(player);
		engine.ObserveOnly = false;
	}
	
	private void MixUpAllMinionsAndEmptySLots(GamePlayer player){
		// Lifts every forces card except action-immune ones, remembering each old slot in
		// LastSlotBeforeDP.
		List<GameCard> minions = player.Board.AllForcesExceptActionImmune();
		foreach(GameCard card in minions) {
			card.LastSlotBeforeDP = card.Container;
			card.Container.RemoveCard(card);
		}
		// The flag passed to Shuffle depends on whether this side is player 1 and whether the
		// affected player is PlayerSelf.
		GameTools.Shuffle(minions, 2, !engine.IsPlayer1 ^ (player == engine.PlayerSelf));
		foreach(GameCard minion in minions) {
			List<GameSlot> slots = player.Board.EmptyFrontSlots();
			// Each card avoids its own former slot, goes back there only when no other empty front
			// slot remains, and has LastSlotBeforeDP cleared before it moves.
			slots.RemoveAll(slot => slot == minion.LastSlotBeforeDP);
			GameSlot slot2place = null;
			if(slots.Count == 0) {
				slot2place = minion.LastSlotBeforeDP as GameSlot;
			} else {
				slot2place = slots[GameRandom.NextValue(0, slots.Count)];
			}
			minion.LastSlotBeforeDP = null;
			MoveCard(minion, slot2place, null);
		}
	}
	
	private void SpawnDeltaRunnerZord(GamePlayer player){
		// Spawn handlers place one named card in a random empty slot of the given row, doing
		// nothing when the row is full.
		PutCardNamedToRandomFrontSlot("Delta Runner Zord", player);
	}
	
	private void SpawnSmartMine(GamePlayer player){
		PutCardNamedToRandomBackSlot("Smart Mine", player);
	}
	
	private void SpawnLoogies(GamePlayer player){
		PutCardNamedToRandomFrontSlot("Loogies", player);
	}
	
	private void SpawnPuttyPatroller(GamePlayer player){
		PutCardNamedToRandomFrontSlot("Putty Patroller", player);
	}
	
	private void SpawnXBorgsInAllEmptySlots(GamePlayer player){
		// Fills every empty front slot with the named card.
		PutCardsNamedToFrontSlot("XBorgs",player);
	}
	
	private void SpawnXBorgs(GamePlayer player){
		PutCardNamedToRandomFrontSlot("XBorgs",player);
	}
	
	private void SpawnShadowCannon(GamePlayer player){
		PutCardNamedToRandomBackSlot("Shadow Cannon", player);
	}
	
	private void SpawnArmadaMissile(GamePlayer player){
		PutCardNamedToRandomBackSlot("Armada Missile", player);
	}
	
	private void SpawnRandomUniqueVillain(GamePlayer player, List<string> excludeList){
		// Candidates are unique force villain definitions not named in excludeList.
		List<CardDefinition> villains = CardDatabase.FindCardDefinitionByPredicate(delegate(CardDefinition definition) {
			return definition.Series == Series.Villain && definition.UniqueNumber == 1 && definition.IsForce && !excludeList.Contains(definition.Name);
		});
		CardDefinition villainDef = villains[GameRandom.NextValue(0, villains.Count)];
		List<CardDefinition> spent = new List<CardDefinition>();
		// Picks again while the board already holds this unique name; when every candidate is
		// there, no villain is spawned.
		while(player.Board.AlreadyContainsUniqueCardName(villainDef.Name)) {
			spent.Add(villainDef);
			villains.Remove(villainDef);
			if(villains.Count == 0) {
				return;
			}
			villainDef = villains[GameRandom.NextValue(0, villains.Count)];
		}
		GameCard card = SpawnCardOfName(villainDef.Name, player);
		
		// With a free front slot the villain goes there. Otherwise a lowest-cost front-row card is
		// discarded and the villain takes its slot.
		List<GameSlot> slots = player.Board.EmptyFrontSlots();
		if(slots.Count > 0){
			GameSlot slot = slots[GameRandom.NextValue(0, slots.Count)];
			MoveCard(card, slot, null, true);
		} else {
			GameCard thrownAway = engine.primaryCompares.LowestCostRandom(player.Board.AllFrontRowCards()).First();
			GameSlot thisSlot = thrownAway.Container as GameSlot;
			Discard(thrownAway);
			MoveCard(card, thisSlot, null, true);
		}

        card.PlayCastSound();

        // The attacking card's animation is replayed on the new villain and then cleared.
        if(!string.IsNullOrEmpty( engine.CurrentAttackingCard.Animation)){
			card.ReceivedAnimation = engine.CurrentAttackingCard.Animation;
			engine.AddAnimationEffectForCard(card, null, string.Empty, string.Empty, null);
			card.ReceivedAnimation = null;
		}
	}
	
	private void SpawnRandomUniqueVillain(GamePlayer player){
		// No names are excluded.
		SpawnRandomUniqueVillain(player, new List<string>());
	}
	
	private void SpawnRandomUniqueVillainChanceUnder26Percent(GamePlayer player){
		// Spawns only when the random value is below 26, and skips the ten listed villains.
		if(GameRandom.NextValue(0,101) < 26){
            SpawnRandomUniqueVillain(player, new List<string>
            {
                "Poisandra",
                "Wrench",
                "Sledge",
                "Curio",
                "Scrapper",
                "Cavity",
                "Slammer",
                "Stingrage",
                "Duplicon",
                "Iceage"
            });
        }
	}
	
	private void SpawnRandomFavouriteProp(GamePlayer player){
		// Needs an empty back slot, then places one prop picked at random from the four names.
		List<GameSlot> slots = player.Board.EmptyBackSlots();
		if(slots.Count == 0) {
			return;
		}
		GameSlot slot = GameTools.RandomEntry(slots);
		string[] favouriteProps = new string[]{
			"Warp Sphere",
			"Black Hole",
			"Portal",
			"Gravity Bubble"
		};
		string propName = GameTools.RandomEntry(favouriteProps);
		GameCard card = SpawnCardOfName(propName, player);
		MoveCard(card, slot, null, false);
		card.PlayCastSound();
	}
	
	private void SpawnRandomGearToHand(GamePlayer player){
        // Candidates are gear definitions that are neither villain nor prop and have UniqueNumber
        // of zero or less.
        List<CardDefinition> properSeriesDefinitions = CardDatabase.FindCardDefinitionByPredicate(
            definition => definition.Series != Series.Villain && definition.Series != Series.Prop && definition.CardTypeName.Equals("gear") && definition.UniqueNumber <= 0
        );
		if(properSeriesDefinitions.Count == 0) {
			return;
		}
		CardDefinition cardDef = GameTools.RandomEntry(properSeriesDefinitions);
		// Picks once more when the first choice shares the attacking card's name; the second pick
		// can still match.
		if(cardDef.Name.Equals(engine.CurrentAttackingCard.Name)) {
			cardDef = GameTools.RandomEntry(properSeriesDefinitions);
		}
		GameCard spwaned = SpawnCardOfName(cardDef.Name, player);
		// The animation name is read now, because the move's completion action runs later.
		string anim = engine.CurrentAttackingCard.Animation;
		MoveCard(spwaned, player.Hand, delegate {
			spwaned.ReceivedAnimation = anim;
			engine.AddAnimationEffectForCard(spwaned, null, string.Empty, string.Empty, null);
			spwaned.ReceivedAnimation = null;
		}, false);
	}
	
	private void SpawnRandomActionToHand(GamePlayer player){

	}
	
	private void MinionsOneDamageOpponent(GamePlayer player){
		// Adds one each call, so repeated effects stack.
		player.ExtraDamage += 1;
	}
	
	private void DrawEqualToRangerColourCount(GamePlayer player){
		// Draws one card for each distinct ranger colour the player has.
		int delta = player.CountOfDifferentColourRangers();
		DrawForPlayerWithDelay(player, delta, 0.8f);
	}
	
	private void GainPowerColourCount(GamePlayer player){
		int delta = player.CountOfDifferentColourRangers();
		// Gains one power per distinct ranger colour; with none, power is set unchanged and no
		// trigger fires.
		IncPowerBy(delta,player);	
	}
	
	private void WinOnEmptyDeck(GamePlayer player){
		// Continuous handlers set player flags at once; setting a flag again has no further
		// effect.
		player.WinWhenNoCardsLeft = true;
	}
	
	private void IgnoreFirstDamage(GamePlayer player){
		player.IgnoreFirstDamagePerTurn = true;
	}
	
	private void ImmuneToDamage(GamePlayer player){
		player.ImmuneToDamage = true;
	}
	
	private void GivesBackOneDamage(GamePlayer player){
		player.GivesBackOneDamage = true;
	}
	
	private void DecMaxPower(GamePlayer player) {
		// Lowers MaxPower by one each call, with no lower bound checked here.
		player.MaxPower -= 1;
	}
	
	private void ReduceHandSize(GamePlayer player){
		// Stops at zero: a hand limit of 0 is left as it is.
		if(player.Hand.MaxHand == 0) {
			return;
		} 
		player.Hand.MaxHand -= 1;
	}
	
	private void IncreaseHandSize(GamePlayer player){
		// Stops at GameHand.HandMaxCount, so the limit never rises past it by this path.
		if(player.Hand.MaxHand == GameHand.HandMaxCount) {
			return;
		}
		player.Hand.MaxHand += 1;
	}
	
	private void DisableDraw(GamePlayer player){
		player.DisableDraw = true;
	}
	
	private void PreventLifeGain(GamePlayer player){
		player.PreventLifeGain = true;
	}
	
	private void BarriersCanAttack(GamePlayer player){
		player.BarriersCanAttack = true;
	}
}
