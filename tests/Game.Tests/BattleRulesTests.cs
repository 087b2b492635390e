// The rules a battle against the AI rests on, tried through the game's own classes: the battle is
// started as MainController.StartGame starts it (GameController.StartGameWithAi with battle data,
// then Show with its opening draw and coin flip), the position is set with the engine's own test
// setup (GamePlayer.ConfigureTestingFrom), and the player acts through the GameController handlers
// that GameView calls.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class BattleRulesTests
{
	/// <summary>
	/// Subclass of the game controller that exposes its protected engine and both players and keeps
	/// the result handed to FinishGame, so a test can drive a battle and then read its outcome.
	/// </summary>
	sealed class Battle : GameController
	{
		public readonly GameSession Game;
		public Dictionary<string, object> Result;

		/// <summary>
		/// Private, so a battle is only made through Start, which also brings it to the player's
		/// first turn.
		/// </summary>
		Battle(GameSession game) : base(MainController.Instance) { Game = game; }

		public GameEngine Engine { get { return _engine; } }
		public GamePlayer Self { get { return _engine.PlayerSelf; } }
		public GamePlayer Ai { get { return _engine.PlayerOpponent; } }
		/// <summary>
		/// The handlers are reached through the listener interface, the same way the view reaches
		/// them.
		/// </summary>
		public IGameListener View { get { return this; } }

		/// <summary>
		/// Tests read the "WinResult" entry of the kept result: true for a battle the player won,
		/// false for one the player lost.
		/// </summary>
		protected override void FinishGame(Dictionary<string, object> result)
		{
			Result = result;
			base.FinishGame(result);
		}

		/// <summary>The first story's second battle against an AI holding only cards it can't pay for; returns on the player's first turn.</summary>
		public static Battle Start(GameSession game, int selfDeck = 40, int aiDeck = 30)
		{
			// These ids match the story, campaign and battle numbers that GetBattleState and
			// StartGameWithAi receive below.
			MainController.CurrentStoryId = 0;
			MainController.CurrentCampaignId = 0;
			MainController.CurrentBattleNumber = 1;
			// The story map reads the progress (filling it from the stories) before it opens a battle.
			MainController.GameData.Player.GetBattleState(0, 0, 1);
			// Each deck is selfDeck or aiDeck copies of a single card; the deck-out test passes 7
			// and 7 so that emptying a deck takes few draws.
			var deck = new CardDeck();
			deck.AddCards(Enumerable.Repeat("Putty Patroller", selfDeck));
			var data = new BattleData { BattleNumber = 2, SelfData = new PlayerData(),
				OpponentData = new PlayerData { Deck = Enumerable.Repeat("Dino Megazord Battle Mode", aiDeck).ToList() } };
			var battle = new Battle(game);
			battle.StartGameWithAi(0, 0, data, deck);
			// Seeding Unity's random generator just before Show, which makes the opening draw and
			// the coin flip, gives the same start on every run.
			UnityEngine.Random.InitState(1);
			battle.Show();
			battle.WaitForOwnTurn();
			return battle;
		}

		void WaitForOwnTurn()
		{
			// Polls at most 100 times, half a second of game time each, so 50 seconds at most,
			// until the game has started, the turn is the player's and no animation is left; it
			// gives up silently, leaving a stuck battle to fail on the test's own asserts.
			for (int i = 0; i < 100 && !(Engine.IsGameStarted && Engine.IsMyTurn() && AnimationController.Instance.IsAnimationsFinished); i++)
			{
				Game.Wait(0.5f);
			}
		}

		/// <summary>Ends the turn and waits for the AI's turn to pass.</summary>
		public void EndTurn()
		{
			View.Turn();
			// The turn must first leave the player; without this wait WaitForOwnTurn would return
			// at once, since right after the click the turn is still the player's.
			for (int i = 0; i < 100 && Engine.IsMyTurn(); i++)
			{
				Game.Wait(0.5f);
			}
			WaitForOwnTurn();
		}

		/// <summary>Adds cards (comma lists, an empty name leaves its slot empty) and lets their moves play.</summary>
		public void Arrange(GamePlayer player, string front = "", string back = "", string hand = null)
		{
			// Each row is a list of names by slot index, so a later slot needs leading commas:
			// ",,Vivix" puts Vivix in slot 2 and leaves slots 0 and 1 as empty names.
			var config = new Dictionary<string, object> {
				{ "board", new Dictionary<string, object> { { "frontRow", Names(front) }, { "backRow", Names(back) } } } };
			// Without a hand argument the config carries no "hand" key at all.
			if (hand != null)
			{
				config["hand"] = Names(hand);
			}
			player.ConfigureTestingFrom(config);
			// Animations are unpaused and started so the moves of the added cards play, abilities
			// with a cost are rechecked for the new position, and the 3 seconds of waiting let all
			// of it end before the test reads the board.
			AnimationController.Instance.PauseAnimations = false;
			AnimationController.Instance.StartAnimations();
			Engine.ResetContinuousAbilitiesWithCost(false);
			Game.Wait(3);
		}

		static List<object> Names(string names)
		{
			// Split keeps empty entries: "Vivix" gives one name, "a,,b" gives three with an empty
			// one in the middle.
			return names.Split(',').Select(name => (object)name).ToList();
		}

		public static GameCard InHand(GamePlayer player, string name)
		{
			// Takes the last match in hand order and throws if there is none; the player's deck is
			// all Putty Patroller, so the opening hand may already hold copies of that name.
			return player.Hand.Cards.Last(card => card.Name == name);
		}
	}

	/// <summary>
	/// Rows read as card, slot type, index, existing front row, power and whether it is placed: a
	/// unit goes to the front and Coin Blaster to the back, only on the player's own side; 0 power
	/// refuses it; a second Mighty Morphin Green is refused even into empty slot 1 while one stands
	/// in slot 0; a Vivix in the slot is replaced.
	/// </summary>
	[Theory]
	[InlineData("Putty Patroller", SlotType.OurFront, 0, "", 5, true)]
	[InlineData("Putty Patroller", SlotType.OurFront, 0, "", 0, false)]
	[InlineData("Putty Patroller", SlotType.OurBack, 0, "", 5, false)]
	[InlineData("Coin Blaster", SlotType.OurFront, 0, "", 5, false)]
	[InlineData("Coin Blaster", SlotType.OurBack, 0, "", 5, true)]
	[InlineData("Putty Patroller", SlotType.OpponentFront, 0, "", 5, false)]
	[InlineData("Mighty Morphin Green", SlotType.OurFront, 1, "Mighty Morphin Green", 5, false)]
	[InlineData("Putty Patroller", SlotType.OurFront, 0, "Vivix", 5, true)]
	public void PlacingACardPaysItsCostIntoASlotOfItsRowOnItsOwnSide(string name, SlotType slotType, int index, string front, int power, bool placed)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, front, "", name);
			var card = Battle.InHand(b.Self, name);
			// The opponent-front row is looked up on the AI's board, every other row on the
			// player's.
			var slot = (slotType == SlotType.OpponentFront ? b.Ai : b.Self).Board.SlotOfTypeInIndex(slotType, index);
			var before = slot.Card;
			// Power is set after Arrange so the test alone decides what the placement can spend.
			b.Self.SetPowerPoints(power);

			Assert.Equal(placed, b.View.CardPlaced(card, index, slotType));
			game.Wait(3);

			// With 5 power a placement leaves 5 minus the cast cost; a refused one leaves the
			// power at 5, or at 0 in the row that starts with none.
			Assert.Equal(placed ? power - card.CastCost : power, b.Self.PowerPoints);
			Assert.Equal(placed, slot.Card == card);
			Assert.Equal(!placed, b.Self.Hand.ContainsCard(card));
			// Only the Vivix row has an occupant before placing, and that card must end in the
			// player's discard pile.
			if (placed && before != null)
			{
				Assert.True(b.Self.DiscardPile.ContainsCard(before));
			}
		}
	}

	/// <summary>
	/// Mighty Morphin Blue in slot 0 moves to slot 2 when that slot is empty or holds Samurai Blue,
	/// in which case the two swap; a Vivix there refuses the move.
	/// </summary>
	[Theory]
	[InlineData("", true)]
	[InlineData("Samurai Blue", true)]
	[InlineData("Vivix", false)]
	public void AReadyElusiveCardMovesForFreeAndIsThenSpent(string occupant, bool moved)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "Mighty Morphin Blue,," + occupant);
			// Cards are readied first, since the move needs a ready card and then spends it.
			b.Self.Board.ReadyYourCards();
			// Power is 0 before and after, so the move must cost nothing.
			b.Self.SetPowerPoints(0);
			var elusive = b.Self.Board.FrontRow[0].Card;
			var other = b.Self.Board.FrontRow[2].Card;

			Assert.Equal(moved, b.View.MoveElusiveCard(elusive, 2, SlotType.OurFront));
			game.Wait(3);

			Assert.Equal(moved ? elusive : other, b.Self.Board.FrontRow[2].Card);
			Assert.Equal(moved ? other : elusive, b.Self.Board.FrontRow[0].Card);
			Assert.Equal(!moved, elusive.Ready);
			Assert.Equal(0, b.Self.PowerPoints);
			// With an empty slot 2 there is no other card; a swapped Samurai Blue is spent along
			// with the mover, and a Vivix that refused the move stays ready.
			if (other != null)
			{
				Assert.Equal(!moved, other.Ready);
			}
		}
	}

	/// <summary>
	/// Coin Blaster in the back row picks the AI's Putty Patroller in front slot 2, the AI's empty
	/// slot 3, or the player's own Vivix in front slot 2; only the first is a viable target.
	/// </summary>
	[Theory]
	[InlineData(SlotType.OpponentFront, 2, true)]
	[InlineData(SlotType.OpponentFront, 3, false)]
	[InlineData(SlotType.OurFront, 2, false)]
	public void AnActivatedCardPaysItsAbilityAndHitsOnlyAViableTarget(SlotType slotType, int index, bool hit)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, ",,Vivix", "Coin Blaster");
			b.Arrange(b.Ai, ",,Putty Patroller");
			b.Self.SetPowerPoints(5);
			var blaster = b.Self.Board.BackRow[0].Card;
			Assert.True(b.Engine.CanActivate(blaster));

			// Activation comes first and the target pick second, the order the view uses.
			b.View.CardActivated(blaster);
			Assert.Equal(hit, b.View.SelectTarget(blaster, index, slotType));
			game.Wait(3);

			// A hit costs 1 of the 5 power, takes the Putty Patroller from 2 health to 1 and
			// spends the blaster so it cannot be activated again; a refused pick changes nothing
			// and the player's Vivix keeps its 2.
			Assert.Equal(hit ? 4 : 5, b.Self.PowerPoints);
			Assert.Equal(!hit, blaster.Ready);
			Assert.Equal(hit ? 1 : 2, b.Ai.Board.FrontRow[2].Card.Health);
			Assert.Equal(2, b.Self.Board.FrontRow[2].Card.Health);
			Assert.Equal(!hit, b.Engine.CanActivate(blaster));
		}
	}

	/// <summary>
	/// Spark Bolt onto the AI's Thorn Beast in front slot 1 with or without Spell Ward in the AI's
	/// hand, and a Putty Patroller placed on the player's own side while the ward waits.
	/// </summary>
	[Theory]
	[InlineData("Spark Bolt", SlotType.OpponentFront, "Spell Ward", true)]
	[InlineData("Spark Bolt", SlotType.OpponentFront, "", false)]
	[InlineData("Putty Patroller", SlotType.OurFront, "Spell Ward", false)]
	public void ASpellWardCountersTheEnemysSpellsOnly(string name, SlotType slotType, string ward, bool countered)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "", name);
			b.Arrange(b.Ai, ",Thorn Beast", ward);
			b.Self.SetPowerPoints(5);
			var card = Battle.InHand(b.Self, name);
			var target = b.Ai.Board.FrontRow[1].Card;

			Assert.True(b.View.CardPlaced(card, 1, slotType));
			game.Wait(4);

			Assert.Equal(5 - card.CastCost, b.Self.PowerPoints);
			// An action card goes to the discard pile whether it lands or not, and so does a
			// countered card; a placed Putty Patroller stays on the board.
			Assert.Equal(countered || card.IsAction, b.Self.DiscardPile.ContainsCard(card));
			// Thorn Beast starts at 4: an uncountered bolt takes it to 2, while a countered bolt
			// or a unit placement leaves it at 4.
			Assert.Equal(countered || !card.IsAction ? 4 : 2, target.Health);
			// A counter uses up the ward, which ends in the AI's discard pile.
			Assert.Equal(countered, ward != "" && b.Ai.DiscardPile.Cards.Any(c => c.Name == ward));
		}
	}

	[Fact]
	public void ADrawSpellDrawsACardAndTurnsObserveOnlyBackOff()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "", "Second Wind");
			var hand = b.Self.Hand.Count;
			var deck = b.Self.Deck.Count;

			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Second Wind"), 0, SlotType.OurBack));
			game.Wait(4);

			// The hand loses the spell and gains the drawn card, so its size is unchanged while
			// the deck is one card shorter.
			Assert.Equal(hand, b.Self.Hand.Count);
			Assert.Equal(deck - 1, b.Self.Deck.Count);
			// ObserveOnly is false once the spell has resolved, so the player can act again.
			Assert.False(b.ObserveOnly);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ACastWatcherActsOnceForEachSpellWhoeverCastsIt(bool aiCasts)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			var caster = aiCasts ? b.Ai : b.Self;
			// War Drum sits in the player's back row in both rows of data; Rally Cry is given to
			// whichever side casts.
			b.Arrange(b.Self, "", "War Drum");
			b.Arrange(caster, "", "", "Rally Cry");
			var spell = Battle.InHand(caster, "Rally Cry");

			if (aiCasts)
			{
				// The AI casts through its own AI player, not through a view handler.
				b.Engine.AiPlayer.CastPowerCard(spell);
			}
			else
			{
				Assert.True(b.View.CardPlaced(spell, 0, SlotType.OurBack));
			}
			game.Wait(6);

			// From 20 life each, the player's cast ends at player 24 and AI 20, the AI's cast at
			// player 21 and AI 23.
			Assert.Equal(aiCasts ? 21 : 24, b.Self.Life);
			Assert.Equal(aiCasts ? 23 : 20, b.Ai.Life);
			Assert.True(caster.DiscardPile.ContainsCard(spell));
		}
	}

	[Theory]
	[InlineData(2, true)]
	[InlineData(1, false)]
	public void ADrawFromTheDeckCostsTwoPowerAndSetsOffTheEnemysTraps(int power, bool drawn)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			// Ambush Net in the AI's back row is the trap that a paid draw sets off.
			b.Arrange(b.Ai, "", "Ambush Net");
			b.Self.SetPowerPoints(power);
			var hand = b.Self.Hand.Count;

			b.View.OnDeckClicked();
			game.Wait(4);

			// With 2 power the draw spends both, adds one card and springs the net, taking the
			// player from 20 to 18 life and sending the net to the AI's discard pile; with 1 power
			// nothing happens.
			Assert.Equal(drawn ? hand + 1 : hand, b.Self.Hand.Count);
			Assert.Equal(drawn ? 0 : 1, b.Self.PowerPoints);
			Assert.Equal(drawn ? 18 : 20, b.Self.Life);
			Assert.Equal(drawn, b.Ai.DiscardPile.Cards.Any(c => c.Name == "Ambush Net"));
		}
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(1, true)]
	public void OnlyAHandOverItsLimitMayDiscardAndItMustBeforeTheTurnEnds(int overLimit, bool discarded)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			var hand = b.Self.Hand;
			// The hand is trimmed through the engine rather than the player's discard handler
			// until it holds MaxHand plus overLimit cards.
			while (hand.Count > hand.MaxHand + overLimit)
			{
				b.Engine.MoveCardToDiscardPile(hand.Cards[0]);
			}
			if (hand.Count < hand.MaxHand + overLimit)
			{
				// A smaller hand is filled with Vivix: if MaxHand were 7 with overLimit 1, a hand
				// of 5 would get 3.
				b.Arrange(b.Self, "", "", string.Join(",", Enumerable.Repeat("Vivix", hand.MaxHand + overLimit - hand.Count)));
			}
			game.Wait(2);
			var card = hand.Cards[0];
			// The discard label of the turn button is looked up through the localization, so the
			// check matches whatever text the screen shows.
			var turnButton = LocalizationManager.Instance.GetLocalizedStringForKey("@Game.TurnButton.textDiscard");
			b.View.UpdateTurnButton();
			// The discard label shows only while the hand is over its limit.
			Assert.Equal(discarded, game.Screen().Contains(turnButton));

			Assert.Equal(discarded, b.View.MoveCardToDiscardPile(card));
			game.Wait(2);

			Assert.Equal(discarded, b.Self.DiscardPile.ContainsCard(card));
			// Either way the hand ends at exactly MaxHand: a hand one over discards one card, a
			// hand at the limit refuses and keeps it.
			Assert.Equal(hand.MaxHand, hand.Count);
			Assert.DoesNotContain(turnButton, game.Screen());
		}
	}

	[Fact]
	public void FacingUnitsFightByStrengthDifferenceShieldsSoakAndOpenSlotsHitThePlayer()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			// Slots pair by index: Iron Strider faces Putty Patroller, Vivix faces Rust Brute,
			// XBorgs faces an empty slot, Iron Strider faces Mighty Morphin Black, and XBorgs
			// faces XBorgs.
			b.Arrange(b.Self, "Iron Strider,Vivix,XBorgs,Iron Strider,XBorgs");
			b.Arrange(b.Ai, "Putty Patroller,Rust Brute,,Mighty Morphin Black,XBorgs");
			b.Self.Board.ReadyYourCards();
			var front = b.Self.Board.FrontRow.Select(s => s.Card).ToList();
			var enemy = b.Ai.Board.FrontRow.Select(s => s.Card).ToList();

			// AttackForPlayer is a coroutine, so it is started on MainController and given 10
			// seconds to finish.
			MainController.StartPersonalCoroutine(b.Engine.AttackForPlayer(b.Self));
			game.Wait(10);

			// Putty Patroller and the player's Vivix are destroyed, Rust Brute keeps 4 health, the
			// XBorgs facing the empty slot takes the AI from 20 to 18, Mighty Morphin Black keeps
			// 4 and both XBorgs end at 2.
			Assert.True(b.Ai.DiscardPile.ContainsCard(enemy[0]));
			Assert.True(b.Self.DiscardPile.ContainsCard(front[1]));
			Assert.Equal(4, b.Ai.Board.FrontRow[1].Card.Health);
			Assert.Equal(18, b.Ai.Life);
			Assert.Equal(4, enemy[3].Health);
			Assert.Equal(2, enemy[4].Health);
			Assert.Equal(2, front[4].Health);
			// Every attacker that survives is spent; Vivix is left out because it was destroyed.
			Assert.All(new[] { front[0], front[2], front[3], front[4] }, card => Assert.False(card.Ready));
			Assert.True(b.Self.HasAttackedThisTurn);
		}
	}

	/// <summary>
	/// Mighty Morphin Red's placement takes the AI from 20 to 19; Mighty Morphin Pink's takes the
	/// player from 20 to 22.
	/// </summary>
	[Theory]
	[InlineData("Mighty Morphin Red", 20, 19)]
	[InlineData("Mighty Morphin Pink", 22, 20)]
	public void ACardsOwnCastTriggerActsWhenItIsPlaced(string name, int selfLife, int aiLife)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "", name);
			b.Self.SetPowerPoints(5);

			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, name), 0, SlotType.OurFront));
			game.Wait(4);

			Assert.Equal(selfLife, b.Self.Life);
			Assert.Equal(aiLife, b.Ai.Life);
		}
	}

	/// <summary>
	/// Spark Bolt hits a ready AI unit in front slot 0: Thorn Beast survives and the player ends at
	/// 19, Doom Beacon is destroyed and the player ends at 18; the AI keeps 20 in both.
	/// </summary>
	[Theory]
	[InlineData("Thorn Beast", 19, false)]
	[InlineData("Doom Beacon", 18, true)]
	public void AHitOrDestroyedCardsTriggerActs(string target, int selfLife, bool destroyed)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "", "Spark Bolt");
			b.Arrange(b.Ai, target);
			b.Ai.Board.ReadyYourCards();
			var card = b.Ai.Board.FrontRow[0].Card;

			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Spark Bolt"), 0, SlotType.OpponentFront));
			game.Wait(4);

			Assert.Equal(selfLife, b.Self.Life);
			Assert.Equal(destroyed, b.Ai.DiscardPile.ContainsCard(card));
			Assert.Equal(20, b.Ai.Life);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheDamagedPlayersOwnCardsReactToTheDamage(bool byAttack)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "Grudge Totem");
			// The AI has XBorgs to attack with and Ambush Net to spring on a paid draw, and each
			// side has a Grudge Totem.
			b.Arrange(b.Ai, "XBorgs", "Grudge Totem,Ambush Net");

			// Ending the turn lets the AI attack; the other branch pays 2 power for a draw that
			// springs the net.
			if (byAttack)
			{
				b.EndTurn();
			}
			else
			{
				b.Self.SetPowerPoints(2);
				b.View.OnDeckClicked();
			}
			game.Wait(6);

			// Both ways the player ends at 19 and the AI keeps 20, so the AI's own totem does not
			// react to the player's damage.
			Assert.Equal(19, b.Self.Life);
			Assert.Equal(20, b.Ai.Life);
		}
	}

	[Fact]
	public void ATurnStartRefillsThePowerAndSetsOffTheOwnersStartCards()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			// The player who starts begins with 3 power, the other with 5.
			Assert.Equal(b.Self.StartedFirst ? 3 : 5, b.Self.PowerPoints);
			b.Arrange(b.Self, "Watch Sentry,Mighty Morphin Green");
			b.Arrange(b.Ai, "Rust Brute", "Shadow Cannon");
			var sentry = b.Self.Board.FrontRow[0].Card;
			var brute = b.Ai.Board.FrontRow[0].Card;
			// Power is zeroed so the refill at the next turn start shows.
			b.Self.SetPowerPoints(0);

			b.EndTurn();

			// After the AI's turn the player's power is back at the default maximum, the player is
			// at 19 life, Watch Sentry at 4 health and the AI's Rust Brute at 3.
			Assert.Equal(GamePlayer.DefaultMaxPowerPoints, b.Self.PowerPoints);
			Assert.Equal(19, b.Self.Life);
			Assert.Equal(20, b.Ai.Life);
			Assert.Equal(4, sentry.Health);
			Assert.Equal(3, brute.Health);
		}
	}

	[Fact]
	public void AContinuousCardWithADurationBuffsUntilItRunsOut()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "Vivix", "", "Fossil Shield");
			b.Self.SetPowerPoints(5);
			var vivix = b.Self.Board.FrontRow[0].Card;
			var shield = Battle.InHand(b.Self, "Fossil Shield");

			Assert.True(b.View.CardPlaced(shield, 0, SlotType.OurBack));
			// Fossil Shield raises Vivix from 2 health to 3 as soon as it is placed.
			Assert.Equal(3, vivix.Health);

			b.EndTurn();
			// One full round later the shield has 1 turn left and the buff still holds.
			Assert.Equal(1, shield.Duration);
			Assert.Equal(3, vivix.Health);

			b.EndTurn();
			// After the second round it runs out, goes to the discard pile, and Vivix falls back
			// to 2.
			Assert.True(b.Self.DiscardPile.ContainsCard(shield));
			Assert.Equal(2, vivix.Health);
		}
	}

	[Fact]
	public void CardsTurnIntoOthersByTheirEffects()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "Tommy,Putty Patroller", "", "Unmorph Beam,Dragon Call");
			b.Arrange(b.Ai, "Mighty Morphin Red");
			b.Self.Board.ReadyYourCards();
			b.Self.SetPowerPoints(5);
			var tommy = b.Self.Board.FrontRow[0].Card;

			// Activating Tommy needs no target pick; it turns him into Mighty Morphin Green with 4
			// strength.
			b.View.CardActivated(tommy);
			// Unmorph Beam turns the AI's Mighty Morphin Red into Jason, and Dragon Call turns the
			// Putty Patroller in slot 1 into Ember Dragon.
			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Unmorph Beam"), 0, SlotType.OpponentFront));
			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Dragon Call"), 1, SlotType.OurFront));
			game.Wait(4);

			Assert.Equal("Mighty Morphin Green", tommy.Name);
			Assert.Equal(4, tommy.Strength);
			Assert.Equal("Jason", b.Ai.Board.FrontRow[0].Card.Name);
			Assert.Equal("Ember Dragon", b.Self.Board.FrontRow[1].Card.Name);
			// The activation and both spells together use up all 5 power.
			Assert.Equal(0, b.Self.PowerPoints);
		}
	}

	[Fact]
	public void ASpawnedCardKeepsItsShield()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "", "Weed Sower");
			b.Self.SetPowerPoints(5);

			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Weed Sower"), 2, SlotType.OurFront));
			game.Wait(3);

			var razorweed = b.Self.Board.Cards.Single(c => c.Name == "Razorweed");
			// Razorweed must appear next to the Weed Sower's slot 2, that is in slot 1 or slot 3.
			Assert.Equal(1, System.Math.Abs(b.Self.Board.PathOfCard(razorweed) - 2));
			Assert.Equal(1, razorweed.Shield);
		}
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void TheBattleEndsWhenALifeReachesZero(bool selfHit, bool won)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			var hit = selfHit ? b.Self : b.Ai;

			// Life is cut by its whole value so it reaches exactly 0; the player wins only when
			// the AI's life is the one cut.
			hit.ChangeLifeBy(-hit.Life, true);
			game.Wait(3);

			Assert.True(b.Engine.GameOver);
			Assert.Equal(won, b.Result["WinResult"]);
		}
	}

	// A deck runs out on a paid draw (the player's deck click, or the opponent's sent by the network)
	// or on a draw of the turn or an effect (DrawForPlayer); Endless Scroll turns the loss into a win.
	[Theory]
	[InlineData(true, true, false, false)]
	[InlineData(true, true, true, true)]
	[InlineData(true, false, true, true)]
	[InlineData(false, true, false, true)]
	[InlineData(false, true, true, false)]
	[InlineData(false, false, false, true)]
	[InlineData(false, false, true, false)]
	public void AnEmptyDeckLosesTheBattleUnlessAScrollSaysOtherwise(bool selfDraws, bool paid, bool scroll, bool won)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			// 7-card decks keep the emptying loop short.
			var b = Battle.Start(game, 7, 7);
			var drawer = selfDraws ? b.Self : b.Ai;
			if (scroll)
			{
				b.Arrange(drawer, "", "Endless Scroll");
			}
			// The drawer's deck is drawn dry with plain draws, which must not end the battle while
			// cards remain.
			while (drawer.Deck.Count > 0)
			{
				b.Engine.DrawForPlayer(drawer);
			}
			// 5 power lets a paid draw go ahead, so the empty deck is what stops it.
			drawer.SetPowerPoints(5);

			if (paid && selfDraws)
			{
				b.View.OnDeckClicked();
			}
			else if (paid)
			{
				b.Engine.DrawCardForPlayerWithCost(drawer, true);
			}
			else
			{
				b.Engine.DrawForPlayer(drawer);
			}
			game.Wait(2);

			// Seen from the player: the side that draws from an empty deck loses, so the player
			// wins when the AI runs out, unless an Endless Scroll on the drawer's board turns the
			// result round.
			Assert.True(b.Engine.GameOver);
			Assert.Equal(won, b.Result["WinResult"]);
		}
	}

	// No card in the data calls a random unique villain, takes a destroyed ally's slot or swaps places
	// with another unit, so those tests give a card's definition the effect before the card comes into
	// play.
	[Theory]
	[InlineData("", 1)]
	[InlineData("Grim Marauder", 2)]
	[InlineData("Vivizord", 2)]
	[InlineData("Grim Marauder,Vivizord", 2)]
	public void ACalledUniqueVillainIsOneNotYetOnTheBoard(string front, int villains)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			// The definition is changed before Arrange so the Hex Caster it builds carries the
			// effect.
			CardDatabase.GetCardDefinitionByName("Hex Caster").PrimaryEffect = "spawnRandomUniqueVillain";
			b.Arrange(b.Self, front, "", "Hex Caster");
			b.Self.SetPowerPoints(5);

			// The cast goes to slot 4; any villains already on board come from front, in slots 0
			// and 1.
			Assert.True(b.View.CardPlaced(Battle.InHand(b.Self, "Hex Caster"), 4, SlotType.OurFront));
			game.Wait(4);

			// With none on board one villain comes; with one, the other is called; with both, none
			// is called; in each case no name repeats.
			var names = b.Self.Board.Cards.Select(c => c.Name).Where(name => name == "Grim Marauder" || name == "Vivizord").ToList();
			Assert.Equal(villains, names.Count);
			Assert.Equal(villains, names.Distinct().Count());
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ACardThatLosesCopiedAbilitiesLeavesTheSourceItsOwn(bool special)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "Vivix", "Coin Blaster");
			b.Arrange(b.Ai, ",,Putty Patroller");
			var vivix = b.Self.Board.FrontRow[0].Card;
			var blaster = b.Self.Board.BackRow[0].Card;
			if (special)
			{
				// Either copy path gives Vivix the blaster's abilities, and then Vivix loses all
				// of them.
				vivix.ReplaceSpecialAbilitiesFrom(blaster);
			}
			else
			{
				vivix.ReplaceAbilitiesWith(blaster);
			}
			vivix.RemoveAllAbilities();
			b.Self.SetPowerPoints(5);

			b.View.CardActivated(blaster);
			Assert.True(b.View.SelectTarget(blaster, 2, SlotType.OpponentFront));
			game.Wait(3);

			// The blaster still fires afterwards, taking the AI's Putty Patroller from 2 health to
			// 1.
			Assert.Equal(1, b.Ai.Board.FrontRow[2].Card.Health);
		}
	}

	[Fact]
	public void ACardTakesTheSlotOfAnAllyThatLeftItWhenDestroyed()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			var strider = CardDatabase.GetCardDefinitionByName("Iron Strider");
			// The rewritten Iron Strider, when a card on its own side is destroyed, sends that
			// card to its owner's hand and moves itself into the freed slot.
			strider.TriggerTiming = "onDestroyed";
			strider.TriggerCompareFunction = "cardOfSelf";
			strider.PrimaryTargetType = strider.SecondaryTargetType = "Board";
			strider.PrimaryTargetingMethod = strider.SecondaryTargetingMethod = "auto";
			strider.PrimaryFilterAnd = "triggeringCard";
			strider.PrimaryEffect = "moveToOwnerHand";
			strider.SecondaryFilterAnd = "thisCard";
			strider.SecondaryEffect = "moveToReplace";
			b.Arrange(b.Self, "Vivix,,Iron Strider");
			var vivix = b.Self.Board.FrontRow[0].Card;
			var card = b.Self.Board.FrontRow[2].Card;

			b.Engine.Destroy(vivix);
			game.Wait(3);

			Assert.True(b.Self.Hand.ContainsCard(vivix));
			Assert.Equal(card, b.Self.Board.FrontRow[0].Card);
			// Vivix from slot 0 ends in the hand, the strider moves from slot 2 to slot 0, and
			// slot 2 is left empty.
			Assert.Null(b.Self.Board.FrontRow[2].Card);
		}
	}

	[Theory]
	[InlineData("", 1)]
	[InlineData("Vivix", 0)]
	public void ACastCardSwapsPlacesWithAnotherUnitOfItsRowIfThereIsOne(string front, int index)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			var brute = CardDatabase.GetCardDefinitionByName("Rust Brute");
			// Rust Brute is given a cast trigger that swaps it with a random unit of its row.
			brute.TriggerTiming = "onCast";
			brute.PrimaryTargetType = "Board";
			brute.PrimaryTargetingMethod = "auto";
			brute.PrimaryFilterAnd = "thisCard";
			brute.PrimaryEffect = "swapWithRandomMinion";
			b.Arrange(b.Self, front, "", "Rust Brute");
			var other = b.Self.Board.FrontRow[0].Card;
			var card = Battle.InHand(b.Self, "Rust Brute");
			b.Self.SetPowerPoints(5);

			Assert.True(b.View.CardPlaced(card, 1, SlotType.OurFront));
			game.Wait(4);

			// Placed in slot 1 with no other unit, it stays there and slot 0 stays empty; with
			// Vivix in slot 0 the two swap, putting the brute at 0 and Vivix at 1.
			Assert.Equal(card, b.Self.Board.FrontRow[index].Card);
			Assert.Equal(other, b.Self.Board.FrontRow[1 - index].Card);
		}
	}

	[Fact]
	public void ACardWhoseTargetIsRefusedWaitsForAnotherPick()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			b.Arrange(b.Self, "", "Coin Blaster");
			b.Arrange(b.Ai, ",,Putty Patroller");
			b.Self.SetPowerPoints(5);
			// Prefix of the screen's object paths, used to name the blaster and the target slots
			// for the scripted input.
			const string Game = "UI Root/GameScreen(Clone)/";
			var blaster = Game + "Player/SecondLine/Slot0/Coin Blaster";

			// A double click activates the blaster, the first drag onto the AI's empty slot 3 is
			// refused, and the second onto slot 2 is taken.
			game.Do("dclick " + blaster);
			game.Do("drag " + blaster + " " + Game + "Opponent/FirstLine/Slot3");
			game.Do("drag " + blaster + " " + Game + "Opponent/FirstLine/Slot2");
			game.Wait(3);

			Assert.Equal(1, b.Ai.Board.FrontRow[2].Card.Health);
			// Only one payment is made: power goes from 5 to 4 and the Putty Patroller from 2
			// health to 1.
			Assert.Equal(4, b.Self.PowerPoints);
		}
	}

	// An effect that changes a card with no view (one in the deck, or drawn out of it, or one in the
	// discard pile) shows over the deck or the pile; its action runs once and the queue goes on.
	[Theory]
	[InlineData(false, false)]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void AnEffectOnACardWithoutAViewActsOnceAndTheQueueGoesOn(bool discarded, bool fromDeck)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var b = Battle.Start(game);
			// By default the target is the first card of the deck; the discarded case uses the
			// first hand card instead, moved to the discard pile and given 3 seconds to settle.
			var card = b.Self.Deck.Cards[0];
			if (discarded)
			{
				card = b.Self.Hand.Cards[0];
				b.Engine.MoveCardToDiscardPile(card);
				game.Wait(3);
			}
			int acted = 0;

			// The effect lowers health by 1 and raises strength by 1, and with fromDeck it is
			// shown coming out of the player's deck; the complete action only counts its calls.
			AnimationController.Instance.AddNewAnimationEffect(new AnimationEffect {
				TypeOfAnimation = AnimationType.AnimateEffect, VictimOfAnimation = card, HealthChange = "-1",
				StrengthChange = "1", MoveFrom = fromDeck ? b.Self.Deck : null, AnimationCompleteAction = () => acted++ });
			game.Wait(3);

			// The action ran exactly once and nothing is left waiting in the animation queue.
			Assert.Equal(1, acted);
			Assert.True(AnimationController.Instance.IsAnimationsFinished);
		}
	}
}
