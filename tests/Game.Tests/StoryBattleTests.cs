/*
 * Plays story mode through GameSession commands and Unity objects, and checks progress, rewards
 * and unlocks in memory, on screen and in the save. Start seeds UnityEngine.Random, answers the
 * age popup and marks chosen battles won; OpenMap and StartBattle then walk the menus and reseed
 * Random where a battle begins, so shuffles and AI choices repeat. Progress indices are zero-based
 * (story, campaign, battle) while menu paths are one-based: Start((0,0,0)) wins the first battle,
 * and OpenMap(game, 1, 1) followed by StartBattle(game, 2) plays the battle saved as (0,0,1). Most
 * tests end a battle with WinCurrentGame, while PlayToTheEnd plays one from the screen dump.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Story mode, a battle against the AI and the end of battle, driven with the player's commands
/// (story list, campaign, battle map, mission start, drags onto slots, the turn button).
/// </summary>
public class StoryBattleTests
{
	private const string Story = "UI Root/StoryModeScreen(Clone)";
	/// <summary>
	/// Battle nodes sit under this path; Node appends the node's name.
	/// </summary>
	private const string Map = Story + "/BattleSelectionScreen/BattlesScrollView/BattlesContainer(Clone)/Battles/";
	private const string Game = "UI Root/GameScreen(Clone)";
	private const string WinBox = "UI Root/WinScreenPanel(Clone)/WinBox";

	/// <summary>A fresh start whose player has won the given (story, campaign, battle)s.</summary>
	private static GameSession Start(params (int story, int campaign, int battle)[] won)
	{
		// Seeding before the session starts makes the start's own random draws, such as the
		// starter deck, repeat between runs.
		UnityEngine.Random.InitState(0);
		var game = new GameSession().ToMainMenu();
		game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 30");
		foreach (var (story, campaign, battle) in won)
		{
			// Each listed battle is marked won before any screen reads the progress.
			MainController.GameData.Player.SetBattleState(story, campaign, battle, true, 3);
		}
		return game;
	}

	/// <summary>Main menu → story → campaign → battle map, skipping the cut scenes shown.</summary>
	private static void OpenMap(GameSession game, int story, int campaign)
	{
		game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
		game.Wait(2);
		game.Do("click " + Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story" + story);
		// Picking a story or a campaign may play a cut scene; SkipCutScene skips it if one
		// appeared.
		SkipCutScene(game);
		game.Do("click " + Story + "/CampaignSelectionScreen/CampaignsScrollView/CampaignsGrid/Campaign" + campaign);
		SkipCutScene(game);
	}

	private static void SkipCutScene(GameSession game, int seed = 0)
	{
		game.Wait(3);
		// The skip button is clicked only when it is listed, so the helper does nothing where no
		// cut scene plays; the reseed comes just before the click because a skip can start the
		// battle.
		if (game.Screen().Contains("CutScenesManager(Clone)/SkipButton"))
		{
			UnityEngine.Random.InitState(seed);
			game.Do("click UI Root/CutScenesManager(Clone)/SkipButton");
		}
		game.Wait(2);
	}

	private static string Node(int battle)
	{
		// Battle 1 is the unnumbered clone and later ones carry #n: Node(1) ends in
		// BattlePrefab(Clone), Node(3) in BattlePrefab(Clone)#3.
		return Map + "BattlePrefab(Clone)" + (battle > 1 ? "#" + battle : "");
	}

	private static void StartBattle(GameSession game, int battle, int seed = 1)
	{
		game.Do("click " + Node(battle));
		game.Wait(1);
		// The battle's shuffles and the AI's choices follow UnityEngine.Random from the moment the battle
		// starts: the start button's click, or the skip of the cut scene that comes before the battle.
		UnityEngine.Random.InitState(seed);
		game.Do("click " + Story + "/MissionStartBattleScreen/MissionStart/StartBattleButton");
		// The same seed is passed on, so a cut scene before the battle reseeds at its skip;
		// Wait(8) gives the battle time to set up and deal before the caller reads the hand.
		SkipCutScene(game, seed);
		game.Wait(8);
	}

	private static List<string> Clickable(string screen, string under)
	{
		// Keeps trimmed click lines directly under the given path. IndexOf looks for a '/' after
		// the prefix, so for under = …/Player/Hand/ a card's line is kept and a line for a child
		// of a card is dropped. The "click  " prefix is cut off, ready for Commands.Find or a drag
		// command.
		return screen.Split('\n').Select(l => l.Trim())
			.Where(l => l.StartsWith("click  " + under) && l.IndexOf('/', ("click  " + under).Length) < 0)
			.Select(l => l.Substring("click  ".Length)).ToList();
	}

	private static bool Shows(GameSession game, string path)
	{
		// Needs an exact match of the click line, so only an object at that very path counts, not
		// its children or labels.
		return game.Screen().Split('\n').Any(l => l.Trim() == "click  " + path);
	}

	private static bool MyTurn(GameSession game)
	{
		var button = TurnButton(game.Screen());
		// ATTACK, END TURN and DISCARD are the labels the turn button shows when the player can
		// act; the win box also ends the wait, so a finished battle does not use up the wait
		// budget.
		return button == "ATTACK" || button == "END TURN" || button == "DISCARD" || game.Screen().Contains(WinBox);
	}

	private static string TurnButton(string screen)
	{
		var line = screen.Split('\n').FirstOrDefault(l => l.Contains(Game + "/TurnButton/TextImage/Label = "));
		// Returns the label text after " = ", or an empty string when the dump holds no turn
		// button label.
		return line == null ? string.Empty : line.Substring(line.IndexOf(" = ") + 3).Trim();
	}

	/// <summary>
	/// Plays the player's turns as a person would: each card of the hand is dragged onto the slots
	/// until one takes it, cards on the board are activated (double click) and dragged onto a target,
	/// a card is discarded while the button asks for it, then attack or end turn; the AI plays its
	/// turns in between. Ends at the win screen.
	/// </summary>
	private static void PlayToTheEnd(GameSession game)
	{
		// Ten own slots, with front and second line paired per index: FirstLine/Slot0,
		// SecondLine/Slot0, FirstLine/Slot1 and so on.
		var own = Enumerable.Range(0, 5).SelectMany(i => new[] { Game + "/Player/FirstLine/Slot" + i, Game + "/Player/SecondLine/Slot" + i });
		// targets holds those ten own slots followed by the five opponent front slots, resolved
		// once with Commands.Find; board cards skip the first ten and try only opponent slots.
		var targets = own.Concat(Enumerable.Range(0, 5).Select(i => Game + "/Opponent/FirstLine/Slot" + i)).Select(Commands.Find).ToList();
		// At most 60 turns, each waiting at most 120 Waits for the player's turn, so a stuck
		// battle ends the loop and the caller's assertions fail rather than the test hanging.
		for (int turn = 0; turn < 60 && !game.Screen().Contains(WinBox); turn++)
		{
			for (int wait = 0; wait < 120 && !MyTurn(game); wait++)
			{
				game.Wait(1);
			}
			var screen = game.Screen();
			// Hand cards and cards in own slots are resolved to objects now, before any is moved,
			// since each move changes the dump.
			var cards = Clickable(screen, Game + "/Player/Hand/").Concat(own.SelectMany(s => Clickable(screen, s + "/"))).Select(Commands.Find).ToList();
			foreach (var view in cards.Where(v => v != null))
			{
				// The parent is kept so the slot loop can tell when the card has left it, which
				// means a drop was taken.
				var from = view.transform.parent;
				if (from.name != "Hand")
				{
					// Cards already on the board are activated by a double click before they are
					// dragged onto an opponent slot.
					UICamera.Notify(view, "OnDoubleClick", null);
				}
				// TakeWhile stops at the first slot that takes the card. view != null uses Unity's
				// overloaded comparison, which also treats a destroyed object as null, so a card
				// used up by the drop stops the loop too.
				foreach (var slot in targets.Skip(from.name != "Hand" ? 10 : 0).TakeWhile(s => view != null && view.transform.parent == from))
				{
					Commands.Drag(view, slot);
				}
			}
			// While the button reads DISCARD, the first hand card is dragged to the discard pile;
			// each drag must change the label or the hand for this loop to end.
			while (TurnButton(game.Screen()) == "DISCARD")
			{
				game.Do("drag " + Clickable(game.Screen(), Game + "/Player/Hand/")[0] + " " + Game + "/Player/DiscardPile");
			}
			// The turn button is clicked only when it is listed as clickable.
			if (Shows(game, Game + "/TurnButton"))
			{
				game.Do("click " + Game + "/TurnButton");
			}
			game.Wait(3);
		}
	}

	[Fact]
	public void StoryBattlePlayedFromThePlayersMovesIsWonAndOpensTheNextBattle()
	{
		using (var game = Start((0, 0, 0)))
		{
			var player = MainController.GameData.Player;
			int gold = player.Gold;
			// The starter deck's series is drawn at the first start; this battle is played with one deck.
			player.SelectedDeck.Clear();
			player.SelectedDeck.AddCards(ConfigsReader.Instance.GetStarterDeck("MightyMorphinStarter1"));
			// Story1/Campaign1 has its first battle won, so Node(2) is open and Node(3) is still
			// locked.
			OpenMap(game, 1, 1);
			Assert.Contains(Node(3) + "/Lock/Text = LOCKED", game.Screen());
			// Seed 30 fixes the shuffles and the AI choices under which the test expects
			// PlayToTheEnd to win with this deck.
			StartBattle(game, 2, 30);
			Assert.InRange(Clickable(game.Screen(), Game + "/Player/Hand/").Count, 5, 6);

			PlayToTheEnd(game);

			var screen = game.Screen();
			Assert.Contains(WinBox + "/ResultText = VICTORY", screen);
			// Node 2 is saved as battle index 1; winning it pays 30 coins, which are shown in the
			// rewards and added to gold.
			Assert.True(player.GetBattleState(0, 0, 1));
			Assert.Equal(gold + 30, player.Gold);
			Assert.Contains(WinBox + "/Rewards/Coins/CoinsCount = 30", screen);
			// Counts which of the three star sprites the win box shows and compares that with the
			// stars stored for the battle.
			Assert.Equal(player.GetStarsNumberForBattle(0, 0, 1), new[] { "OneStar", "TwoStars", "ThreeStars" }.Count(s => screen.Contains(WinBox + "/Stars/" + s)));

			game.Do("click " + WinBox + "/NextBattleButton");
			game.Wait(3);
			Assert.DoesNotContain(Node(3) + "/Lock", game.Screen());
			// Leaving through NextBattleButton must also have saved the new gold.
			Assert.Equal(gold + 30, DataSaver.LoadData(string.Empty).Player.Gold);
		}
	}

	[Fact]
	public void SurrenderFromTheInGameSettingsLosesWithoutReward()
	{
		using (var game = Start((0, 0, 0)))
		{
			var player = MainController.GameData.Player;
			int gold = player.Gold;
			OpenMap(game, 1, 1);
			StartBattle(game, 2);

			// The in-game back button opens the settings screen, which offers SurrenderButton.
			game.Do("click " + Game + "/BackButton");
			game.Do("click UI Root/SettingsScreen(Clone)/Buttons/SurrenderButton");
			game.Wait(1);
			Assert.Contains("UI Root/LostScreen(Clone)", game.Screen());
			// LostScreen comes first; after six more Waits the win box shows DEFEAT with no next
			// battle and no stars.
			game.Wait(6);
			var screen = game.Screen();
			Assert.Contains(WinBox + "/ResultText = DEFEAT", screen);
			Assert.DoesNotContain(WinBox + "/NextBattleButton", screen);
			Assert.DoesNotContain(WinBox + "/Stars/OneStar", screen);

			game.Do("click " + WinBox + "/MainMenuButton");
			game.Wait(2);
			Assert.Contains("click  UI Root/HomeScreen(Clone)/Buttons/StoryModeButton", game.Screen());
			// Surrender neither marks the battle won nor changes the saved gold.
			Assert.False(player.GetBattleState(0, 0, 1));
			Assert.Equal(gold, DataSaver.LoadData(string.Empty).Player.Gold);
		}
	}

	[Fact]
	public void WonRewardMissionShowsStarsCoinsAndItsCardAndSavesThem()
	{
		// Five battles of campaign 1 and the first of campaign 2 are won, so Campaign2's node 2,
		// saved as (0,1,1), is open.
		using (var game = Start((0, 0, 0), (0, 0, 1), (0, 0, 2), (0, 0, 3), (0, 0, 4), (0, 1, 0)))
		{
			var player = MainController.GameData.Player;
			int gold = player.Gold;
			// Counts for every collectable card are taken before the win; the reward card is
			// looked up here, so a reward outside that set fails with a missing key.
			var owned = CardDatabase.GetAllPlayerCollectableCards().ToDictionary(c => c.Name, c => player.OwnedForCard(c.Name));
			OpenMap(game, 1, 2);
			StartBattle(game, 2);

			MainController.Instance.WinCurrentGame();
			game.Wait(2);

			// The win box dump is kept before NextBattleButton is clicked, because its checks are
			// made after leaving it.
			var screen = game.Screen();
			game.Do("click " + WinBox + "/NextBattleButton");
			game.Wait(3);
			Assert.DoesNotContain(Node(3) + "/Lock", game.Screen());
			Assert.Contains(WinBox + "/Stars/ThreeStars", screen);
			Assert.Contains(WinBox + "/Rewards/Coins/CoinsCount = 50", screen);
			// The reward card's name is read from the label line under RandomCardSprite that ends
			// in /Content/Name.
			var card = screen.Split('\n').Select(l => l.Trim())
				.First(l => l.StartsWith("label  " + WinBox + "/Rewards/RandomCardSprite/") && l.Contains("/Content/Name = "));
			var name = card.Substring(card.IndexOf(" = ") + 3);
			Assert.Equal("rare", CardDatabase.CardDefinitionForName(name).RarityType, ignoreCase: true);
			var saved = DataSaver.LoadData(string.Empty).Player;
			Assert.Equal(gold + 50, saved.Gold);
			// Saved gold rises by this mission's 50 coins, the reward card by one copy, and the
			// battle has 3 stars.
			Assert.Equal(owned[name] + 1, saved.OwnedForCard(name));
			Assert.Equal(3, saved.GetStarsNumberForBattle(0, 1, 1));
		}
	}

	[Fact]
	public void LastMissionOpensTheNextCampaignAndTheUnlockMissionTheNextStoryWithItsCutSceneOnce()
	{
		const string story2 = Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story2";
		const string campaign2 = Story + "/CampaignSelectionScreen/CampaignsScrollView/CampaignsGrid/Campaign2";
		// With battles 0 to 3 won, node 5 is the last of campaign 1 and is saved as (0,0,4).
		using (var game = Start((0, 0, 0), (0, 0, 1), (0, 0, 2), (0, 0, 3)))
		{
			OpenMap(game, 1, 1);
			StartBattle(game, 5);
			MainController.Instance.WinCurrentGame();
			game.Wait(2);
			// Winning the last mission of a campaign plays a cut scene over the win box.
			Assert.Contains("UI Root/CutScenesManager(Clone)/SkipButton", game.Screen());
			SkipCutScene(game);
			game.Do("click " + WinBox + "/NextBattleButton");
			game.Wait(2);
			// With campaign 1 finished, Campaign2 is shown without its locked SwipeButton.
			Assert.DoesNotContain(campaign2 + "/SwipeButton", game.Screen());

			game.Do("click " + Story + "/BackButton");
			// Story2 is still locked after campaign 1: its label says LOCKED, it is not clickable,
			// and a click does not open its campaign list.
			Assert.Contains(story2 + "/SwipeButton/Text = LOCKED", game.Screen());
			Assert.False(Shows(game, story2));
			game.Do("click " + story2);
			game.Wait(3);
			Assert.DoesNotContain(Story + "/CampaignSelectionScreen", game.Screen());

			// Marks campaign 2's first two battles won, so node 3, saved as (0,1,2), can be played
			// next; winning it unlocks Story2.
			MainController.GameData.Player.SetBattleState(0, 1, 0, true, 3);
			MainController.GameData.Player.SetBattleState(0, 1, 1, true, 3);
			game.Do("click " + Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story1");
			game.Wait(2);
			game.Do("click " + campaign2);
			SkipCutScene(game);
			StartBattle(game, 3);
			MainController.Instance.WinCurrentGame();
			game.Wait(2);
			// That mission offers no next battle, only the main menu.
			Assert.DoesNotContain(WinBox + "/NextBattleButton", game.Screen());
			game.Do("click " + WinBox + "/MainMenuButton");
			game.Wait(2);

			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			game.Wait(3);
			var screen = game.Screen();
			// The next visit to story mode plays the unlock cut scene with Story2 no longer
			// locked; after skipping and leaving, reopening shows no cut scene.
			Assert.Contains("UI Root/CutScenesManager(Clone)/MsgLabel = With the city safe", screen);
			Assert.DoesNotContain(story2 + "/SwipeButton", screen);
			game.Do("click UI Root/CutScenesManager(Clone)/SkipButton");
			game.Do("click " + Story + "/BackButton");
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			game.Wait(3);
			Assert.DoesNotContain("CutScenesManager", game.Screen());
		}
	}

	[Fact]
	public void MissionStartRefusesRestrictedCardTypesWithTheirFeedbackAndAnIncompleteDeck()
	{
		// (0,1,2) opens Story2, and its first campaign is won through battle index 2, so Story2's
		// campaign 2 map is reachable.
		using (var game = Start((0, 0, 0), (0, 1, 2), (1, 0, 0), (1, 0, 1), (1, 0, 2)))
		{
			OpenMap(game, 2, 2);
			game.Do("click " + Node(1));
			game.Do("click " + Story + "/MissionStartBattleScreen/MissionStart/StartBattleButton");
			// Campaign 2 refuses the deck for holding action cards, gives that reason in a popup
			// and does not start the battle.
			Assert.Contains("UI Root/MessagePopup(Clone)/Message = Action cards are not allowed in this campaign.", game.Screen());
			Assert.DoesNotContain(Game, game.Screen());

			game.Do("click UI Root/MessagePopup(Clone)/Background");
			game.Do("click " + Story + "/BackButton");
			game.Do("click " + Story + "/BackButton");
			game.Do("click " + Story + "/CampaignSelectionScreen/CampaignsScrollView/CampaignsGrid/Campaign1");
			game.Wait(2);
			var deck = MainController.GameData.Player.SelectedDeck;
			// With one card removed the deck is incomplete, so in Campaign1 the refusal comes as
			// FailDeckPopup instead.
			deck.RemoveCard(deck.GetCardNames().First());
			game.Do("click " + Node(1));
			game.Do("click " + Story + "/MissionStartBattleScreen/MissionStart/StartBattleButton");
			Assert.Contains("UI Root/FailDeckPopup(Clone)", game.Screen());
			Assert.DoesNotContain(Game, game.Screen());
		}
	}

	[Fact]
	public void ASaveHoldingFewerStoriesThanTheConfigStillOpensTheStoryList()
	{
		string folder;
		using (var game = Start((0, 0, 0)))
		{
			folder = game.Folder;
		}
		// A save from when the config had one story holds the progress of that story only.
		var data = DataSaver.LoadData(string.Empty);
		// The progress is JSON with a StoriesProgress array, one entry per story; RemoveAt(1)
		// drops the second story's entry.
		var progress = System.Text.Json.Nodes.JsonNode.Parse(data.Player.StoriesProgress.Progress);
		progress["StoriesProgress"].AsArray().RemoveAt(1);
		data.Player.StoriesProgress.Progress = progress.ToJsonString();
		DataSaver.SaveData(data);

		using (var game = new GameSession(folder).ToMainMenu())
		{
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			game.Wait(3);
			// The missing story reads as not won and shows locked, while story 1's won battle is
			// kept.
			Assert.Contains(Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story2/SwipeButton/Text = LOCKED", game.Screen());
			Assert.True(MainController.GameData.Player.GetBattleState(0, 0, 0));
			Assert.False(MainController.GameData.Player.GetBattleState(1, 0, 0));
		}
	}

	[Fact]
	public void ImportedOlderProfileKeepsWhichMissionsWereWon()
	{
		string folder;
		using (var game = Start())
		{
			folder = game.Folder;
			// The older profile's first campaign: mission 1 not won, mission 2 won with two stars.
			const string profile = "<plist version=\"1.0\"><dict><key>Player</key><dict><key>campaignStatus</key><dict><key>Campaign1</key><dict>"
				+ "<key>1</key><dict><key>starCount</key><integer>0</integer></dict>"
				+ "<key>2</key><dict><key>starCount</key><integer>2</integer></dict>"
				+ "</dict></dict></dict></dict></plist>";
			// RNCryptor's Encrypt returns base64 text; its decoded bytes are written as the
			// profile file.
			var encrypted = new RNCryptor.Encryptor().Encrypt(profile, "RNCRYPTOR_KEY_PLACEHOLDER");
			File.WriteAllBytes(Path.Combine(folder, "PlayerData"), Convert.FromBase64String(encrypted));
			// Loading the legacy profile in this session turns it into the current save, which the
			// next start reads.
			MainController.GameData.LoadFromLegacyProfile();
		}

		using (var game = new GameSession(folder).ToMainMenu())
		{
			var player = MainController.GameData.Player;
			// Missions are one-based in the profile and zero-based here: mission 1 with 0 stars is
			// not won, and mission 2 becomes battle (0,0,1) with 2 stars.
			Assert.False(player.GetBattleState(0, 0, 0));
			Assert.True(player.GetBattleState(0, 0, 1));
			Assert.Equal(2, player.GetStarsNumberForBattle(0, 0, 1));
		}
	}

	[Fact]
	public void FractionalMapNodePositionsReadTheSameUnderACommaDecimalCulture()
	{
		string folder;
		using (var game = Start())
		{
			folder = game.Folder;
		}
		// Rewrites the saved node list so one position has fractional coordinates, which the next
		// start must parse.
		SecurePlayerPrefs.SetString("NodeLists.plist", SecurePlayerPrefs.GetString("NodeLists.plist").Replace("{220, 700}", "{220.5, 700.25}"));

		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so a parse that follows the current culture would
		// misread 220.5; the test expects the same values as with a point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using (var game = new GameSession(folder).ToMainMenu())
			{
				var node = ConfigsReader.Instance.StoriesData.Stories[0].CampaignsDatas[0].MissionPositionsList[0];
				// 220.5 and 700.25 are exact in binary floating point, so exact equality can be
				// asserted.
				Assert.Equal(220.5f, node.x);
				Assert.Equal(700.25f, node.y);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// A speaker's box slides in under a UI Root that scales its children, as NGUI's root does on a device,
	/// and comes to rest on its point, after which a tap goes on.
	/// </summary>
	[Fact]
	public void CutSceneMessageBoxSlidesAllTheWayUnderAScaledRoot()
	{
		using (var game = Start())
		{
			// Scales the root by 2 / GameFieldSize.y, for example 0.002 for a field 1000 high.
			UIRoot.list[0].transform.localScale = UnityEngine.Vector3.one * (2f / MainController.GameFieldSize.y);
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			game.Wait(2);
			game.Do("click " + Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story1");
			game.Wait(3);
			// Tapping the screen brings in the speaker's box; five Waits give the slide time to
			// end.
			game.Do("click UI Root/CutScenesManager(Clone)/ScreenButton");
			game.Wait(5);

			var box = UnityEngine.GameObject.Find("UI Root/CutSceneMessageBoxPanel(Clone)/MessageBox").transform;
			var point = UnityEngine.GameObject.Find("UI Root/CutScenesManager(Clone)/MsgBoxPoint").transform;
			// The box's local position must be within 0.01 of MsgBoxPoint's; the failure message
			// shows where it stopped.
			Assert.True((box.localPosition - point.localPosition).magnitude < 0.01f, box.localPosition + " is not at " + point.localPosition);
			game.Do("click UI Root/CutScenesManager(Clone)/ScreenButton");
			game.Wait(1);
			// A second tap ends the cut scene.
			Assert.DoesNotContain("CutScenesManager(Clone)", game.Screen());
		}
	}

	[Fact]
	public void StoryModeOpensAgainAfterTheLastMissionOfTheLastCampaign()
	{
		// All battles through (0,1,1) are won, so node 3 of campaign 2, saved as (0,1,2), is the
		// last mission of the last campaign.
		using (var game = Start((0, 0, 0), (0, 0, 1), (0, 0, 2), (0, 0, 3), (0, 0, 4), (0, 1, 0), (0, 1, 1)))
		{
			OpenMap(game, 1, 2);
			StartBattle(game, 3);
			MainController.Instance.WinCurrentGame();
			game.Wait(2);
			game.Do("click " + WinBox + "/MainMenuButton");
			game.Wait(2);
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			// Story mode after that win plays a cut scene first; two back presses then return to
			// the main menu.
			SkipCutScene(game);
			game.Do("click " + Story + "/BackButton");
			game.Do("click " + Story + "/BackButton");

			OpenMap(game, 1, 1);
			// Story mode still opens, and campaign 1's map shows node 5 as clickable.
			Assert.True(Shows(game, Node(5)));
		}
	}

	[Fact]
	public void SwipingToAnotherCampaignMovesItsArrowsWithIt()
	{
		const string Campaigns = Story + "/CampaignSelectionScreen/";
		using (var game = Start((0, 0, 0)))
		{
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoryModeButton");
			game.Wait(2);
			game.Do("click " + Story + "/StorySelectionScreen/StoriesScrollView/StoriesGrid/Story1");
			SkipCutScene(game);
			// Campaign 1 shows only a next arrow.
			Assert.True(Shows(game, Campaigns + "NextCampaignButton"));

			// Dragging Campaign1 onto Campaign2 swipes the view one campaign over, after which
			// only the previous arrow shows.
			game.Do("drag " + Campaigns + "CampaignsScrollView/CampaignsGrid/Campaign1 " + Campaigns + "CampaignsScrollView/CampaignsGrid/Campaign2");
			game.Wait(1);
			Assert.True(Shows(game, Campaigns + "PreviousCampaignButton"));
			Assert.False(Shows(game, Campaigns + "NextCampaignButton"));

			// The previous arrow swipes back, and after three Waits the arrows match the first
			// campaign again.
			game.Do("click " + Campaigns + "PreviousCampaignButton");
			game.Wait(3);
			Assert.True(Shows(game, Campaigns + "NextCampaignButton"));
			Assert.False(Shows(game, Campaigns + "PreviousCampaignButton"));
		}
	}

	[Fact]
	public void TestPanelWinsUpToTheGivenBattleAndResetsTheBattlesBeyondIt()
	{
		const string Panel = "UI Root/SettingsScreen(Clone)/TestPanel(Clone)/";
		using (var game = Start())
		{
			var player = MainController.GameData.Player;
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/SettingsButton");
			game.Wait(1);
			// Opened as the settings' test panel button opens it (the button is hidden).
			TestPanelView.Create(Commands.Find("UI Root/SettingsScreen(Clone)"));
			game.Wait(1);
			// Battle number 2 is typed into the panel's battle field, whose name is used as the
			// panel spells it.
			game.Do("type " + Panel + "_battleNumbetInput 2");
			// The second story field empty, then past the stories.
			foreach (var secondStory in new[] { null, "7" })
			{
				if (secondStory != null)
				{
					game.Do("type " + Panel + "_storyIdInputField_2 " + secondStory);
				}
				// Battles in campaign 2 and in story 2 are marked won in every round, so the
				// asserts show that the panel reset both.
				player.SetBattleState(0, 1, 0, true, 3);
				player.SetBattleState(1, 0, 0, true, 3);
				game.Do("click " + Panel + "_winBattleButton");
				// After the click, battles up to index 2 of campaign 1 are won and index 3 is not,
				// both for an empty second story field and for 7.
				Assert.True(player.GetBattleState(0, 0, 2));
				Assert.False(player.GetBattleState(0, 0, 3));
				Assert.False(player.GetBattleState(0, 1, 0));
				Assert.False(player.GetBattleState(1, 0, 0));
			}
		}
	}
}
