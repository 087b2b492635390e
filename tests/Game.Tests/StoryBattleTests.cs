using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Story mode, a battle against the AI and the end of battle, driven with the player's commands
/// (story list, campaign, battle map, mission start, drags onto slots, the turn button).
/// </summary>
public class StoryBattleTests
{
	private const string Story = "UI Root/StoryModeScreen(Clone)";
	private const string Map = Story + "/BattleSelectionScreen/BattlesScrollView/BattlesContainer(Clone)/Battles/";
	private const string Game = "UI Root/GameScreen(Clone)";
	private const string WinBox = "UI Root/WinScreenPanel(Clone)/WinBox";

	/// <summary>A fresh start whose player has won the given (story, campaign, battle)s.</summary>
	private static GameSession Start(int seed, params (int story, int campaign, int battle)[] won)
	{
		UnityEngine.Random.InitState(seed);
		var game = new GameSession().ToMainMenu();
		game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 30");
		foreach (var (story, campaign, battle) in won)
		{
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
		SkipCutScene(game);
		game.Do("click " + Story + "/CampaignSelectionScreen/CampaignsScrollView/CampaignsGrid/Campaign" + campaign);
		SkipCutScene(game);
	}

	private static void SkipCutScene(GameSession game)
	{
		game.Wait(3);
		if (game.Screen().Contains("CutScenesManager(Clone)/SkipButton"))
		{
			game.Do("click UI Root/CutScenesManager(Clone)/SkipButton");
		}
		game.Wait(2);
	}

	private static string Node(int battle)
	{
		return Map + "BattlePrefab(Clone)" + (battle > 1 ? "#" + battle : "");
	}

	private static void StartBattle(GameSession game, int battle)
	{
		game.Do("click " + Node(battle));
		game.Wait(1);
		game.Do("click " + Story + "/MissionStartBattleScreen/MissionStart/StartBattleButton");
		SkipCutScene(game);
		game.Wait(8);
	}

	private static List<string> Clickable(string screen, string under)
	{
		return screen.Split('\n').Select(l => l.Trim())
			.Where(l => l.StartsWith("click  " + under) && l.IndexOf('/', ("click  " + under).Length) < 0)
			.Select(l => l.Substring("click  ".Length)).ToList();
	}

	private static bool Shows(GameSession game, string path)
	{
		return game.Screen().Split('\n').Any(l => l.Trim() == "click  " + path);
	}

	private static string TurnButton(string screen)
	{
		var line = screen.Split('\n').FirstOrDefault(l => l.Contains(Game + "/TurnButton/TextImage/Label = "));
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
		var own = Enumerable.Range(0, 5).SelectMany(i => new[] { Game + "/Player/FirstLine/Slot" + i, Game + "/Player/SecondLine/Slot" + i });
		var targets = own.Concat(Enumerable.Range(0, 5).Select(i => Game + "/Opponent/FirstLine/Slot" + i)).Select(Commands.Find).ToList();
		for (int turn = 0; turn < 60 && !game.Screen().Contains(WinBox); turn++)
		{
			for (int wait = 0; wait < 120 && TurnButton(game.Screen()) == "WAIT"; wait++)
			{
				game.Wait(1);
			}
			var screen = game.Screen();
			var cards = Clickable(screen, Game + "/Player/Hand/").Concat(own.SelectMany(s => Clickable(screen, s + "/"))).Select(Commands.Find).ToList();
			foreach (var view in cards.Where(v => v != null))
			{
				var from = view.transform.parent;
				if (from.name != "Hand")
				{
					UICamera.Notify(view, "OnDoubleClick", null);
				}
				foreach (var slot in targets.TakeWhile(s => view != null && view.transform.parent == from))
				{
					Commands.Drag(view, slot);
				}
			}
			while (TurnButton(game.Screen()) == "DISCARD")
			{
				game.Do("drag " + Clickable(game.Screen(), Game + "/Player/Hand/")[0] + " " + Game + "/Player/DiscardPile");
			}
			if (Shows(game, Game + "/TurnButton"))
			{
				game.Do("click " + Game + "/TurnButton");
			}
			game.Wait(3);
		}
	}

	[Fact]
	public void StoryBattleIsPlayedFromThePlayersMovesToAWinThatOpensTheNextBattle()
	{
		using (var game = Start(7, (0, 0, 0)))
		{
			var player = MainController.GameData.Player;
			int gold = player.Gold;
			OpenMap(game, 1, 1);
			Assert.Contains(Node(3) + "/Lock/Text = LOCKED", game.Screen());
			StartBattle(game, 2);
			var opening = game.Screen(); System.IO.File.WriteAllText("/tmp/sb/opening.txt", opening);
			Assert.Equal(5, Clickable(opening, Game + "/Player/Hand/").Count);

			PlayToTheEnd(game);

			var screen = game.Screen(); System.IO.File.WriteAllText("/tmp/sb/end.txt", screen);
			Assert.Contains(WinBox + "/ResultText", screen);
			Assert.True(player.GetBattleState(0, 0, 1));
			Assert.Equal(gold + 30, player.Gold);
			Assert.Contains(WinBox + "/Rewards/Coins/CoinsCount = 30", screen);
			Assert.Equal(player.GetStarsNumberForBattle(0, 0, 1), new[] { "OneStar", "TwoStars", "ThreeStars" }.Count(s => screen.Contains(WinBox + "/Stars/" + s)));

			game.Do("click " + WinBox + "/NextBattleButton");
			game.Wait(3);
			Assert.DoesNotContain(Node(3) + "/Lock", game.Screen());
			Assert.Equal(gold + 30, DataSaver.LoadData(string.Empty).Player.Gold);
		}
	}
}
