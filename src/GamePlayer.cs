/*
 * Models one side of a card battle: life, power points, per-turn flags set by card effects, and
 * the deck, hand, board and discard pile, all created by the two factory methods. Game code calls
 * StartTurn each turn and routes damage through AttackedByCard or ChangeLifeBy; each life change
 * ends in the engine's win check. Listeners learn of changes through the three callback actions.
 * Cards are re-tagged into a per-player registry when ownership moves. When a match ends,
 * RecordWinAgainstOpponent or RecordLossAgainstOpponent updates the stored profile and returns a
 * result dictionary for the report screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GamePlayer {
		/// <summary>
		/// Cap on power points restored at the start of a normal turn; ResetContinuous puts
		/// MaxPower back to this value.
		/// </summary>
		public const int DefaultMaxPowerPoints = 5;
		/// <summary>
		/// MustDiscard treats this many points as enough to avoid discarding, whatever the hand
		/// holds.
		/// </summary>
		public const int PowerPointsCostForCardDraw = 2;
		/// <summary>
		/// SetupCards grants the all-minions flag only when the force count equals this number
		/// exactly.
		/// </summary>
		public const int DefaultDeckCount = 40;

		public System.Action OnModelChanged;
		public System.Action OnEnergyChanged;
		public System.Action OnDPChanged;
	
		/// <summary>
		/// Starts true and is cleared by CompleteChangeLife on the first negative life change.
		/// </summary>
		private bool AchievementNoPlayerDamage = true;
		/// <summary>
		/// Set by RankIncreaseCalculation when this player's rank is lower than the opponent's.
		/// </summary>
		private bool AchievementBeatHigherRankPvP = false;
		
		public GamePlayer() {
				MaxLife = ParseData.PlayerDefaultLife;
				Life = MaxLife;
				MaxPower = DefaultMaxPowerPoints;
		
				//Achievement
				AchievementNoPlayerDamage = true;
				// The compare helper is built around this instance, so IsPassingCompareFunction
				// always evaluates against this player.
				compareFuncs = new PlayerCompareFunctions(this);
		}
	
		public GamePlayer Opponent { get; set; }
		public GameEngine Engine{ get; set;	}

		public GameDeck Deck { get; private set; }
		public GameBoard Board { get; private set; }
		public GameHand Hand { get; private set; }
		public GameDiscardPile DiscardPile { get; private set; }
	
		public string PlayerName { get; private set; }
		public int Life{ get; private set; }
	
		public int MaxLife{ get; private set; }
		public int MaxPower{ get; set; }
		public int PowerPoints{ get; private set; }
		public int Turns{ get; private set; }
	
		public bool StartedFirst{ get; set; }

		public int PlayerRank { get; private set; }
		
		public int PlayerLevel {
				get { return _storedPlayer.PlayerLevel; }
		}
		
		//Achievements
		public string LastCastCardName{ get; set; }
		public bool Achievement30DiscardPile { get; private set; }
		public bool Achievement20DiscardMinions{ get; private set; }
		public bool AchievementDeckAllMinions{ get; private set; }
		public bool AchievementDeckNoMinions{ get; private set; }
		public bool AchievementDeck20Items{ get; private set; }
		
		public bool AchievementStrength10Minion { get; private set; }

		public bool AchievementOverProtective { get; private set; }
		
		public int AchievementReanimatedMinionCount { get; set; }
		
		//Infulences
		public bool HasAttackedThisTurn{ get; set; }
	
		public bool IsTheAI{ get; private set; }
		public bool IsTheActivePlayer{ get; private set; }
		public bool IsMyTurn { get { return this.Engine.IsMyTurn (); } }
	
		/// <summary>
		/// Two step boss
		/// </summary>
		/// <value><c>true</c> if immune to damage; otherwise, <c>false</c>.</value>
		public bool ImmuneToDamage{ get; set; }
		public bool DisableDraw{ get; set; }
		public bool PreventLifeGain{ get; set; }
		public bool BarriersCanAttack{ get; set; }
		public bool IgnoreFirstDamagePerTurn{ get; set; } //Monktor
		public bool WinWhenNoCardsLeft{ get; set; }//Heck El
		public bool GivesBackOneDamage{ get; set; } //Lost Soul
		public int ExtraDamage{ get; set; }//When a card effect makes all cards stronger
		
		/// <summary>
		/// Builds the local player from the stored profile. The Elo rating is truncated to an int
		/// for PlayerRank, and every container is flagged as belonging to the active player.
		/// </summary>
		public static GamePlayer CreateActivePlayer(GameEngine engine, StoredPlayer storedPlayer ){
			GamePlayer player = new GamePlayer ();
				player.Engine = engine;
				player._storedPlayer = storedPlayer;
				player.PlayerRank = (int)player._storedPlayer.EloRating.CurrentRating;
				player.PlayerName = player._storedPlayer.PlayerName;

				player.Deck = new GameDeck ();
				player.Deck.BelongsToActivePlayer = true;

				player.DiscardPile = new GameDiscardPile ();
				player.DiscardPile.BelongsToActivePlayer = true;
		
				player.Board = GameBoard.CreateSelfGameBoard ();
				player.Hand = new GameHand ();
				player.Hand.BelongsToActivePlayer = true;
		
				player.IsTheActivePlayer = true;
				
				return player;
		}
	
		/// <summary>
		/// Name and rank are applied only when both are given with rank above zero; otherwise
		/// PlayerName stays null and PlayerRank stays 0, which is why BattleAttributes falls back
		/// to empty strings.
		/// </summary>
		public static GamePlayer CreateOpponentPlayer(GameEngine engine, string name = "", int rank = 0) {
			GamePlayer player = new GamePlayer ();
				player.Engine = engine;
				
				if (!string.IsNullOrEmpty(name) && rank > 0) {
					player.PlayerRank = rank;
					player.PlayerName = name;
				}
				
				player.Deck = new GameDeck ();
				player.Deck.BelongsToActivePlayer = false;
		
				player.DiscardPile = new GameDiscardPile();
				player.DiscardPile.BelongsToActivePlayer = false;
		
				player.Board = GameBoard.CreateOpponentBoard ();
				player.Hand = new GameHand ();
				player.Hand.BelongsToActivePlayer = false;

      	return player;
		}
	
		/// <summary>
		/// Each card is re-owned, getting a new tag in this player's registry, before it enters the
		/// deck. The force and gear counts drive the deck achievements, and the deck is shuffled
		/// once all cards are in.
		/// </summary>
		public void SetupCards(IReadOnlyCardDeck cardDeck){
				_currentCardDeck = cardDeck;
				this.Deck.DeckSeries = cardDeck.PrimarySeries;
				int forceCount = 0;
				int gearCount = 0;
				
				foreach (var cardName in cardDeck.GetCardNames()) {
						var card = CardDatabase.GetCardByName(cardName);
						this.CheckAndAssignOwnerOf (card);
						this.Deck.AddCard (card);
						if(card.IsForce) forceCount++;
						if(card.IsGear) gearCount++;
				}
				if(forceCount == GamePlayer.DefaultDeckCount) AchievementDeckAllMinions = true;
				if(forceCount == 0) AchievementDeckNoMinions = true;
				if(gearCount >= 20) AchievementDeck20Items = true;
				
				this.ShuffleDeck();
		}
		
		public void ShuffleDeck(){
				// The flag is true exactly when Engine.IsPlayer1 matches whether this is
				// PlayerSelf. For example, on player 1's side its own deck gets true and its
				// opponent's deck gets false.
				this.Deck.Shuffle (!(Engine.IsPlayer1 ^ (Engine.PlayerSelf == this)));
		}
	
		public void SetAsAi(){
				this.IsTheAI = true; 
		}
		
		public void SetPowerPoints(int points){
				// Clamps to MaxPower. With MaxPower 5, a request for 7 stores 5 and a request for
				// 3 stores 3. Listeners are notified even when the value is unchanged.
				this.PowerPoints = (points <= MaxPower)? points : MaxPower;
				MarkEnergyAsChanged();
		}
		
		/// <summary>
		/// Restores every continuous-effect flag and modifier to its default, including the hand
		/// size limit, then sends one model notification.
		/// </summary>
		public void ResetContinuous(){
				this.ImmuneToDamage = false;
				this.DisableDraw = false;
				this.MaxPower = DefaultMaxPowerPoints;
				this.Hand.MaxHand = GameHand.DefaultMaxHand;
				this.PreventLifeGain = false;
				this.IgnoreFirstDamagePerTurn = false;
				this.WinWhenNoCardsLeft = false;
				this.GivesBackOneDamage = false;
				this.BarriersCanAttack = false;
				this.ExtraDamage = 0;
				MarkModelAsChanged();
		}
	
		public void StartTurn(bool multiplayStartCall = false){
				if (IsTheActivePlayer) {
          AudioController.Instance.PlaySound ("MyTurnStart");
        } else {
					AudioController.Instance.PlaySound ("OpponentTurnStart");
        }
	
				// Turns is still 0 here only on this player's first turn, because it is
				// incremented below. The starting player, or a multiplayer start call, gets 3
				// points; SetPowerPoints still clamps that, so a MaxPower of 2 yields 2.
				if ((this.Turns == 0 && StartedFirst) || multiplayStartCall){
					SetPowerPoints(3);
				}else{
						SetPowerPoints(this.MaxPower);
				}
			  this.Turns += 1;
				this.Board.ReadyYourCards ();
				HasAttackedThisTurn = false;
				
				//Achievements
				Achievement30DiscardPile = (DiscardPile.Count >= 30)? true : false;
				Achievement20DiscardMinions = (DiscardPile.CountOfRangers >= 20)? true : false;
				AchievementStrength10Minion = Board.AllForcesExceptActionImmune().Any( c => c.Strength >= 10 );
				
				//Influences
				MarkModelAsChanged();
		}
		
		//Is board ready to attack whole oponnent
		public bool IsReadyToAttack {
				// Needs both the per-turn attack flag to be clear and the board to report
				// readiness; StartTurn clears the flag.
				get { return !HasAttackedThisTurn && this.Board.IsBoardReadyForAttack; }
		}

		/// <summary>
		/// With at least PowerPointsCostForCardDraw points there is no need to discard. Otherwise
		/// the answer is true when no hand card costs at most the current points. For example, 1
		/// point with hand costs 2 and 3 gives true, and an empty hand also gives true.
		/// </summary>
		public bool MustDiscard {
				get {
						//If have points to play any card return false
						if (PowerPoints >= PowerPointsCostForCardDraw) return false;
						//If can play exact card return false
						return !Hand.Cards.Any (c => c.CastCost <= PowerPoints);
				}
		}
	
		/// <summary>
		/// Damage is negative, and ExtraDamage makes it more negative: strength 3 with ExtraDamage
		/// 1 applies -4. Life only changes when the damage animation completes, after the thrust
		/// animation that un-readies the attacker. Both damage triggers fire at once, before either
		/// animation finishes. A card with strength 0 or less does nothing, and only immunity is
		/// logged.
		/// </summary>
		public void AttackedByCard(GameCard card) {
			if (card.Strength > 0 && !ImmuneToDamage) {
				var damage = -card.Strength;
				damage-=ExtraDamage;
				GameLogger.Log(string.Format("{0} damages {1} by {2}", card.Name, card.Player.Opponent, damage));
							
				AnimationEffect thrustEffect = new AnimationEffect() {
					TypeOfAnimation = AnimationType.AnimateCardThrust,
					VictimOfAnimation =  card,
					AnimationCompleteAction = ()=>{
						card.SetReady(false);
					}
				};
				AnimationController.Instance.AddNewAnimationEffect(thrustEffect);
				
				AnimationEffect damageEffect = new AnimationEffect() {
							TypeOfAnimation = AnimationType.AnimateEffectPlayer,
							HealthChange = damage.ToString(),
							TargetPlayer =  this,
							AnimationCompleteAction = ()=>{
								ChangeLifeBy(damage);
							}
					};
					AnimationController.Instance.AddNewAnimationEffect(damageEffect);
					
					Engine.TriggerEvent(GameTrigger.DamagingSelf, card, this);
					Engine.TriggerEvent(GameTrigger.DamagingOpponent, card, this);	
					
					// With this flag set, the attacking card takes one damage back through the
					// engine, using the slice animation.
					if (GivesBackOneDamage) {
							card.ReceivedAnimation = "Slice1";
							Engine.OneDamage(card);
					}
				
			} else {
				if(ImmuneToDamage) GameLogger.Log("Player is immune to any damage due to continuous ability");
			}
	 }
 
		//Get cards from friend and oponents
	  //Returning new list of game cards
		public List<GameCard> AllCardsForPathIndex(int pathIndex){
				// The opponent's cards for the same path index are appended after this player's
				// cards.
				var result = this.Board.CardsForPathIndex(pathIndex);
				result.AddRange(this.Opponent.Board.CardsForPathIndex(pathIndex));
				
				return result;
		}
		
		/// <summary>
		/// Only gains are blocked by PreventLifeGain; losses still go through. With an animation
		/// the change is deferred until the effect completes, and the early return keeps it from
		/// being applied twice.
		/// </summary>
		public void ChangeLifeBy(int changeAmount, bool withAnimation = false, string animationName = null) {
				if (PreventLifeGain && changeAmount > 0) return;
			
				if (withAnimation) {
						AnimationEffect animationEffect = new AnimationEffect() {
								TypeOfAnimation = AnimationType.AnimateEffectPlayer,
								HealthChange = string.Format("{0}", changeAmount),
								TargetPlayer =  this,
								AnimationName = animationName,
								AnimationCompleteAction = ()=>{
									CompleteChangeLife(changeAmount);
								}
						};
						AnimationController.Instance.AddNewAnimationEffect(animationEffect);
						return;
				}
				CompleteChangeLife(changeAmount);
		}

		/// <summary>
		/// Every life change passes through here, so it is the single place that clears the
		/// no-damage achievement, notifies listeners and asks the engine to check for a win. Life
		/// has no clamp, so it can go below zero or above MaxLife.
		/// </summary>
		private void CompleteChangeLife(int changeAmount){
				Life += changeAmount;
				if (changeAmount < 0) {
						AchievementNoPlayerDamage = false;
				}
				MarkModelAsChanged();
				Engine.CheckForWin();
		}
		
		/// <summary>
		/// Expects a signed number string. Text that is not a number parses as 0 and gives no
		/// sound. Losses are capped at 3: "-2" gives "PlayerDamage2" and "-5" gives
		/// "PlayerDamage3".
		/// </summary>
		public string SoundForHealthChange(string change){
			int value = 0;
			int.TryParse(change, out value);
			if (value >= 0) {
					return string.Empty;
			}else{
				if (value < -3) {
						value = 3;
				}
				return string.Format("PlayerDamage{0}",Mathf.Abs(value));
			}	
		}
	
		public void MarkModelAsChanged() {
			if (OnModelChanged != null) OnModelChanged.Invoke();
		}

		public void MarkEnergyAsChanged() {
			if(OnEnergyChanged != null) OnEnergyChanged.Invoke();
		}
	
	  public void MarkDPAsChanged() {
			if(OnDPChanged != null) OnDPChanged.Invoke();
		}
	
		//MARK: Compare Functions
		PlayerCompareFunctions compareFuncs;
		
		/// <summary>
		/// An empty filter set passes. Otherwise every selector name must pass its compare
		/// function, and evaluation stops at the first failure.
		/// </summary>
		public bool IsPassingCompareFunction(List<BaseSelector> filterSet) {
			if (filterSet.Count == 0) return true;
    
		  return filterSet.All (sel => compareFuncs.RunCompareFunc (sel.SelectorName));
		}
	
		//Cards registry, i did not found better solution
		private uint nextCardTag = 0;	
		public uint NewCardTag() {
				return (++nextCardTag);
		}
		
		Dictionary<uint, GameCard> cardRegistry = new Dictionary<uint,GameCard>();
		
		/// <summary>
		/// Returns early when this player already owns the card. Otherwise the card leaves the
		/// previous owner's registry when that owner has an opponent set, gets a fresh tag from
		/// this player's counter and is registered here. Dictionary.Add would throw on a repeated
		/// tag, which the increasing counter avoids.
		/// </summary>
		public void CheckAndAssignOwnerOf(GameCard card) {
				if (this == card.Player) return;

				if (card.Player != null && card.Player.Opponent != null) {
						card.Player.RemoveCardFromRegistry (card);
				}
				
				uint oldTag = card.CardTag;
				card.CardTag = NewCardTag();
				card.Player = this;
				cardRegistry.Add(card.CardTag, card);
				
				GameLogger.Log(string.Format("{0} now belongs to {1}, the tag changed from {2} to {3}", 
				                             card, this, oldTag.ToString(), card.CardTag));
		}
		
		public void RemoveCardFromRegistry (GameCard card) {
			// First throws when the card is not in this registry, so callers must only remove
			// cards registered here.
			var entry = cardRegistry.First ((p) => p.Value == card);
			cardRegistry.Remove(entry.Key);
		}
		
		/// <summary>
		/// Returns null for an unknown tag instead of throwing.
		/// </summary>
		public GameCard GetPlayerCardByTag(uint tag) {
				if (cardRegistry.ContainsKey(tag)) {
						return cardRegistry[tag];
				}
				
				return null;
		}


    /// <summary>
    /// A colour counts once if any board card name contains it as a substring, so the result ranges
    /// from 0 to 8. A card whose name contains two colour words counts for both.
    /// </summary>
    public int CountOfDifferentColourRangers() {
		    var colors = new List<string>(){"Black", "Yellow", "Blue", "Pink", "Red", "Green", "Gold", "Silver"};
		    var count = 0;
        foreach (var color in colors) {
            
            if (Board.Cards.Any (card => card.Name.Contains (color))) {
                count++;
            }
            
        }
        return count;
    }

		/// <summary>
		/// Starts from this player's life and subtracts the strength of each opponent front-row
		/// force whose card reports IsOpposingEmptySlot. For example, life 20 with such cards of
		/// strength 3 and 5 scores 12.
		/// </summary>
		public int OutcomeAssessmentScore() {
				var score = this.Life;
				
				foreach (var slot in this.Opponent.Board.FrontRow) {
						if (!slot.IsCardForces) continue;

						if (slot.Card.IsOpposingEmptySlot (slot.Card)) {
								score -= slot.Card.Strength;
						}
				}

				return score;								
		}
		
//MARK: RANK calculation
	private void CompareRanks(List<int> playerA, List<int>playerB) {
		// Pairs entries by index and assumes playerB is at least as long as playerA. It only logs
		// the computed gain, and the loss is -1 when the gain is below 3, otherwise 0.
		for (int i = 0; i < playerA.Count; i++) {
			var scoreA = playerA[i];
			var scoreB = playerB[i];
			var diff = RankIncreaseCalculation(scoreA, scoreB);
			GameLogger.Log(string.Format("Rank {0} beat {1} and increased by {2}", scoreA, scoreB, diff));

			diff = (diff < 3)? -1 : 0;
			GameLogger.Log(string.Format("Rank {0} lost to {1} and decreased by {2}", scoreA, scoreB, diff));
		}
	}
	
	/// <summary>
	/// Runs the table in both directions so the log shows gains for higher-ranked and lower-ranked
	/// winners.
	/// </summary>
	public void TestRankCalculation() {
		List<int> left = new List<int>() { 1,3,4,6,12,20,40,80};
		List<int> right = new List<int>() {1,1,1,2,3,4,4,4};
		
		CompareRanks(left, right);
		CompareRanks(right, left);
	}

#region TEST

	public List<int> TestAchievements() {
		return new List<int>();

	}
	
	/// <summary>
	/// The slot index advances before any skip, so blank or unknown names leave their slot empty:
	/// ["A", "", "B"] puts A in slot 0 and B in slot 2. More names than slots would index past the
	/// list.
	/// </summary>
	private void AddNamedCardsFrom(List<string> cardNames, List<GameSlot> slots) {
			var slotIndex = -1;
			foreach (var cardName in cardNames) {
				slotIndex++;
				if (string.IsNullOrEmpty (cardName)) continue;

				var card = CardDatabase.GetCardByName (cardName);
				if (card == null) {
            continue;
        }
				 
				this.CheckAndAssignOwnerOf (card);
						slots [slotIndex].AddCard (card);
						var animationEffect = new AnimationEffect () {
								TypeOfAnimation = AnimationType.AnimateToBoard,
								VictimOfAnimation = card,
								MoveTo = slots [slotIndex]
						};					
						AnimationController.Instance.AddNewAnimationEffect (animationEffect);
			}
			
			GameLogger.Log("Create test cards from: " + GameTools.GetStringForList(cardNames));
			GameLogger.Log("In Slots: " + GameTools.GetStringForList(slots));
	}
	
	/// <summary>
	/// Deck cards are added without animation. Hand cards animate from the deck to the hand's last
	/// drawn index, and discard cards use the destroy animation, which fires MarkDPAsChanged when
	/// done.
	/// </summary>
	private void ConfigureContainer(GameCardContainer container, List<string> names, AnimationType animName){
			foreach (var cardName in names) {
				if (string.IsNullOrEmpty (cardName)) continue;

				var card = CardDatabase.GetCardByName (cardName);
				if (card == null) {
            continue;
        }
				 
				this.CheckAndAssignOwnerOf (card);
				container.AddCard(card);
				if(container is GameDeck) continue;
				
				var lastDrawCardIndex = -1;
				GameCardContainer moveFromContainer = null;
				if(animName == AnimationType.AnimateToHand){
						moveFromContainer = Deck;
						lastDrawCardIndex = (container as GameHand).IndexOfLastDrawCard;
				}
				System.Action animationCompletionAction = null;
				if(animName == AnimationType.AnimateDestroyCard){
						animationCompletionAction = MarkDPAsChanged; //Initial Data DP Amount set
				}
				var animationEffect = new AnimationEffect() {
						TypeOfAnimation = animName,
						VictimOfAnimation = card,
						MoveFrom = moveFromContainer,
						MoveTo = container,
						IndexInHand = lastDrawCardIndex,
						AnimationCompleteAction = animationCompletionAction
				};
				AnimationController.Instance.AddNewAnimationEffect(animationEffect);
			}
	}

	public void ConfigureFrom(PlayerData playerData){
			// Animations are queued while paused, and nothing in this method resumes them.
			AnimationController.Instance.PauseAnimations = true;
			
			if(playerData.FrontRow != null)
					AddNamedCardsFrom(playerData.FrontRow, this.Board.FrontRow);
			
			if(playerData.BackRow != null)
					AddNamedCardsFrom(playerData.BackRow, this.Board.BackRow);
			
			//Init hand
			if(playerData.Hand != null)
					ConfigureContainer(this.Hand, playerData.Hand, AnimationType.AnimateToHand);
			//Init deck
			if(playerData.Deck != null)
					ConfigureContainer(this.Deck, playerData.Deck, AnimationType.AnimateToDeck);
			
			// A negative Life means "keep the current value". Assigning Life directly skips
			// ChangeLifeBy, so no listener is notified and no win check runs.
			if(playerData.Life >= 0)
					this.Life = playerData.Life;
	}
	
	public void ConfigureTestingFrom(Dictionary<string,object> config) {
			AnimationController.Instance.PauseAnimations = true;
			
			// The board entry must contain both frontRow and backRow lists; a missing key throws
			// from the dictionary indexer.
			if (config.ContainsKey("board")) {
				var line = (Dictionary<string, object>)config["board"];
					
				List<string> input = ((List<object>)line["frontRow"]).ConvertAll(new System.Converter<object, string>(ToStringConverter));
				AddNamedCardsFrom(input, this.Board.FrontRow);
						
				input = ((List<object>)line["backRow"]).ConvertAll(new System.Converter<object, string>(ToStringConverter));
				AddNamedCardsFrom(input, this.Board.BackRow);
			}
			
			string key;
			List<string> cardNames;
			//Init hand
			if(config.ContainsKey("hand")) {
					key = "hand";
					cardNames = ((List<object>)config[key]).ConvertAll(new System.Converter<object, string>(ToStringConverter));
					ConfigureContainer(this.Hand, cardNames, AnimationType.AnimateToHand);
			}
			//Init deck
			if(config.ContainsKey("deck")) {
					key = "deck";
					cardNames = ((List<object>)config[key]).ConvertAll(new System.Converter<object, string>(ToStringConverter));
					ConfigureContainer(this.Deck, cardNames, AnimationType.AnimateToDeck);
			}
		
      //Init discardPile
			if(config.ContainsKey("DiscardPile")) {
          key = "DiscardPile";
          cardNames = ((List<object>)config[key]).ConvertAll(new System.Converter<object, string>(ToStringConverter));
          ConfigureContainer(this.DiscardPile, cardNames, AnimationType.AnimateDestroyCard);
      }
			
			if (config.ContainsKey ("life")) {
					// Expects the life value stored as a string; any other boxed type fails the
					// cast.
					this.Life = int.Parse((string)config["life"]);
			}
	}	
		
#endregion
	
/// <summary>
/// Hand cards come first, then board cards. Each animation name appears once, in the order it is
/// first met.
/// </summary>
public List<string> GetNeededAnimationsList(){
		var result = new List<string> ();
		
		foreach (var card in Hand.Cards) {
				AddAnimationsForCard(card, ref result);
		}

		foreach (var card in Board.Cards) {
				AddAnimationsForCard(card, ref result);
		}
		
		return result;
}
		
private void AddAnimationsForCard(GameCard card, ref List<string> result){
		//self animation
		if(!string.IsNullOrEmpty(card.Animation) 
				&& !result.Contains(card.Animation)) result.Add(card.Animation);
		//melee animation
		if(!string.IsNullOrEmpty(card.AnimationMelee) 
				&& !result.Contains(card.AnimationMelee)) result.Add(card.AnimationMelee);
		//Target animation
		if(!string.IsNullOrEmpty(card.AnimationSelf) 
				&& !result.Contains(card.AnimationSelf)) result.Add(card.AnimationSelf);
	}
		
private string ToStringConverter(object input){
		return (string)input;
}
	
public override string ToString(){
        return string.Format("{0} ({1})", IsTheActivePlayer? "Self" : "Opponent", Life.ToString());
}
		
		public void IncreaseMonsterExtinctUseCount() {
				// Stored statistics count only the local player's actions, so calls on the
				// opponent instance do nothing. The same guard is used by the three counters
				// below.
				if (Engine.PlayerSelf == this) _storedPlayer.IncreaseMonsterExtinctUseCount();
		}
	
		public void IncreasePlayedCardsCount(CardType cardType) {
				if (Engine.PlayerSelf == this) _storedPlayer.IncreasePlayedCardCount(cardType);
		}
	
		public void IncreasePowerFromCardsCounter(int amount) {
				if (Engine.PlayerSelf == this) _storedPlayer.IncreasePowerFromCardsCounter(amount);

		}
		
		public void IncreaseMorphCount() {
				if (Engine.PlayerSelf == this) _storedPlayer.IncreaseMorphCount();
		}

	/// <summary>
	/// Uses exact equality, so the level achievements are returned only when the current level is
	/// exactly one of these values.
	/// </summary>
	public List<Achievements> AchievementsAfterBattle() {
			var returnedAchievements = new List<Achievements>();
			if(_storedPlayer.PlayerLevel == 75) returnedAchievements.Add(Achievements.Level75);
			if(_storedPlayer.PlayerLevel == 50) returnedAchievements.Add(Achievements.Level50);
			if(_storedPlayer.PlayerLevel == 40) returnedAchievements.Add(Achievements.Level40);
			if(_storedPlayer.PlayerLevel == 20) returnedAchievements.Add(Achievements.Level20);
			return returnedAchievements;
	}

#region GAME OVER AND RECORDING
		StoredPlayer _storedPlayer;
		IReadOnlyCardDeck _currentCardDeck;
		
		Dictionary<string,object> RecordWinAgainstAI() {
				var currentStoryID = MainController.CurrentStoryId;
				var currentCampaignID = MainController.CurrentCampaignId;
				var currentBattleNumber = MainController.CurrentBattleNumber;
				
				var returnedValue = new Dictionary<string, object>();
				returnedValue.Add ("WinResult", true);
				//Determine reward whether we can increase coins number
				int stars = 0;
								// Life 15 or more gives 3 stars, 7 to 14 gives 2, and anything
								// lower gives 1; for example, Life 10 earns 2.
								if (Life > 14) {
										stars = 3;
								} else if (Life > 6) {
										stars = 2;
								} else {
										stars = 1;
								}
				returnedValue.Add ("CountOfStars", stars);
		
				_storedPlayer.ReportMissionStars ();
				_storedPlayer.UnlockStoriesAchievements (currentStoryID, currentCampaignID);
				// Read before SetBattleState marks the battle as won below, so coins and reward
				// cards are granted only on the first win of a battle.
				bool needAddReward = !_storedPlayer.GetBattleState (currentStoryID, currentCampaignID, currentBattleNumber);
				returnedValue.Add ("NeedAddRewards", needAddReward);
		
				if(needAddReward){
						var campaign = ConfigsReader.Instance.StoriesData.Stories[currentStoryID].CampaignsDatas[currentCampaignID];
						MissionType missionType = (MissionType)System.Enum.Parse(typeof(MissionType) , campaign.MissionsList[currentBattleNumber].MissionType);
						returnedValue.Add("MissionType", missionType);
						//Add Bonus reward
						if (missionType == MissionType.Reward) {
								var cardRarity = campaign.MissionsList [currentBattleNumber].RewardCardRarity;
						
								// RewardCardRarity can name a specific card. When it does, that
								// card is granted; otherwise the value is treated as a rarity and
								// a card is chosen by RewardCardWithRarity.
								var rewardCard = CardDatabase.GetCardByName(cardRarity);
								string cardName = "";
								if (rewardCard != null) {
										cardName = cardRarity;
								}else{
										cardName = RewardCardWithRarity(cardRarity);
								}
								CardDatabase.AddCountForCard (cardName, 1);
								returnedValue.Add ("rewardCard", cardName);
						}
						
						//Add coins reward
						var coins = campaign.MissionsList[currentBattleNumber].RewardsCoins;
						_storedPlayer.UpdateGoldBy (coins);
						returnedValue.Add ("Gold", coins);
				}
				
				_storedPlayer.SetBattleState (currentStoryID, currentCampaignID, currentBattleNumber, true, stars);
				Analytics.Flurry.Instance.LogEvent("Won AI Match");
				Fabric.Answers.Answers.LogLevelEnd("AI", stars, true, null);
				
				return returnedValue;			
		}
		
		//Normalization calculation
		int RankIncreaseCalculation(int ownRank, int opponentRank) {
				int result = 0;
				if (ownRank <= opponentRank / 4) {
						result = 4;
				}else if(ownRank <= opponentRank / 2){
						result = 3;
				}else if(ownRank <= opponentRank * 2){
						result = 2;	
				}else if(ownRank <= opponentRank * 5){
						result = 1;
				}else if (ownRank <= opponentRank * 10) {
						result = (Random.Range(0,2) >= 1) ? 0 : 1;
				}else if(ownRank <= opponentRank * 20){
						result = (Random.Range(0,4) >= 1) ? 0 : 1;
				}
				
				//Beat higher rank
				if (ownRank < opponentRank) {
						AchievementBeatHigherRankPvP = true;
				}
				
				return result;
		}
		
		Dictionary<string,object> RecordWinAgainstHuman() {
				_storedPlayer.IncreasePvPVictoryForFaction (Deck.DeckSeries);
		
				var returnedValue = new Dictionary<string, object> ();
				returnedValue.Add ("WinResult", true);
				returnedValue.Add ("CountOfStars", 3);
				returnedValue.Add ("NeedAddRewards", true);
		
				//Increase rank
				_storedPlayer.EloRating.AddWinWithOpponentRating (Opponent.PlayerRank);
				PlayerRank = _storedPlayer.PlayerRank;
				GameLogger.Log("Before reporting rank " + PlayerRank);

        GameManager.Instance.ReportPlayerRank(PlayerRank, true);
				returnedValue.Add ("Rank", PlayerRank);
				
				//Add coins reward
				var coins = ParseData.WinCoinsPVP;
				_storedPlayer.UpdateGoldBy (coins);
				returnedValue.Add ("Gold", coins);
				returnedValue.Add ("DeckFaction", Deck.DeckSeries);
		
				Analytics.Flurry.Instance.LogEvent("Won PvP Match");
				Fabric.Answers.Answers.LogLevelEnd("MP", PlayerRank, true, null);
				
				return returnedValue;
		}
		
		/// <summary>
		/// Series are ordered by their count of missing copies, and cards from every series with a
		/// nonzero count are pooled before one is drawn at random. Returns null when no card of
		/// that rarity is still short of four copies.
		/// </summary>
		string RewardCardWithRarity(string rarity) {
				var cardsForCardsWithRarity = CardsForRewardsWithRarity (rarity);
		
				var sortedArrayOfValues = new List<SeriesCollection> ();
				foreach (var pairValue in cardsForCardsWithRarity) {
						sortedArrayOfValues.Add (pairValue.Value);
				}
		
				//Sort card by count of cards with needed rarity
				sortedArrayOfValues = sortedArrayOfValues.OrderBy (collection => {
						return collection.TotalCount;							
				}).ToList ();

				var candidates = new List<IReadOnlyCardDefinition>();
				foreach (var value in sortedArrayOfValues) {
						if(value.TotalCount == 0) continue;
						candidates.AddRange (value.CardList);
				}

				if (candidates.Count == 0){
						GameLogger.Log(string.Format("Count of candidates for reward = 0, \nCards count for reward with rarity {0} = {1}. Sorted count = {2}",
                                         rarity, cardsForCardsWithRarity.Sum ((pair)=>{ return pair.Value.TotalCount;}), 
                                         sortedArrayOfValues.Count));
            
            return null;
        } //Nobody have 4 and less number for any card with needed rarity
				
				return GameTools.RandomEntry (candidates).Name;
		}

		/// <summary>
		/// The rarity comparison ignores case, and cards already owned four or more times are
		/// skipped. TotalCount adds the missing copies: a series with cards owned 1 and 3 times
		/// totals 3 + 1 = 4.
		/// </summary>
		Dictionary<Series, SeriesCollection> CardsForRewardsWithRarity(string rarity) {
				
				var result = new Dictionary<Series, SeriesCollection>();
				var cards = CardDatabase.GetAllPlayerCollectableCards ();
				
				foreach (var card in cards) {
						if(!(card.RarityType.ToLower ().Equals (rarity.ToLower ()))) continue;

						var ownedCardCount = _storedPlayer.OwnedForCard (card.Name);
						if (ownedCardCount >= 4) {
								continue;
						}
						var countOfIncrement = 4 - ownedCardCount;
						SeriesCollection collection = result.ContainsKey(card.Series) ? result[card.Series] : null;
						if (collection == null) {
								collection = new SeriesCollection { TotalCount = 0, CardList = new List<IReadOnlyCardDefinition>() };
								result.Add (card.Series, collection);
						}
						collection.CardList.Add (card);
						collection.TotalCount += countOfIncrement;
				}
		
				return result;
		}
		
		/// <summary>
		/// Groups reward candidates of one series, with TotalCount holding the copies still missing
		/// up to four per card.
		/// </summary>
		class SeriesCollection {
			public int TotalCount;
			public List<IReadOnlyCardDefinition> CardList;	
		}
				
		Dictionary<string,object> BattleAttributes(){
				var result = new Dictionary<string, object>();
				// Opponent instances created without a name have a null PlayerName, so both names
				// fall back to empty strings.
				result.Add("Winner", PlayerName ?? string.Empty);
				result.Add("Loser", this.Opponent.PlayerName ?? string.Empty);
				result.Add("Turns", Turns);
				
				return result;
		}
		
		//Return dictionary with properties for report
		public Dictionary<string,object> RecordWinAgainstOpponent() {
				// Profile achievement progress is applied only when this is the local player. The
				// AI or human branch below runs either way and reads the stored profile.
				if (Engine.PlayerSelf == this) {
					
						_storedPlayer.IncreaseWinAchievementsIfNeed (_currentCardDeck);
						_storedPlayer.IncreaseWinWithGreenRangerAchievementIfNeed(Board.Cards);
						_storedPlayer.CheckMonsterExtinctUseCounter();
					
						//Increase ach:  Win a battle with 20 or more Life Points
						if (Life >= 20) {
								_storedPlayer.IncreaseWinWith20OrMoreLife();
						}
				}
		
				Dictionary<string,object> returnedValue;
				
				if (Opponent.IsTheAI) {
						returnedValue = RecordWinAgainstAI();
				}else{
						returnedValue = RecordWinAgainstHuman();
				}
				
				return returnedValue;
		}
		
		public Dictionary<string,object> RecordLossAgainstOpponent() {
				var returnedValue = new Dictionary<string, object> () { { "WinResult", false } };
           
				// An AI loss counts only as a campaign loss. A PvP loss updates the Elo rating,
				// re-reads the rank, reports it and adds it to the result.
				if (this.Opponent.IsTheAI) {
						_storedPlayer.IncreaseCampainLosses ();
						Analytics.Flurry.Instance.LogEvent("Lost AI Match");
						Fabric.Answers.Answers.LogLevelEnd("AI", 0, false, null);
				} else {
						_storedPlayer.EloRating.AddLossWithOpponentRating (Opponent.PlayerRank);
						PlayerRank = _storedPlayer.PlayerRank;
					  GameLogger.Log("Before reporting rank " + PlayerRank);
            GameManager.Instance.ReportPlayerRank(PlayerRank, true);
						returnedValue.Add ("Rank", _storedPlayer.PlayerRank);
				
						Analytics.Flurry.Instance.LogEvent("Lost PvP Match");
						Fabric.Answers.Answers.LogLevelEnd("MP", 0, false, null);
				}
				return returnedValue;
		}
#endregion
}
