/*
 * Plays a first start of story mode end to end. It enters an age, clicks through the menus into
 * the first mission, and then walks the tutorial's dialogues in order. For each dialogue it waits
 * for the dialogue's text and for the object named by the matching Moves entry to answer to touch,
 * then performs that entry. It then uses the free turn and ends turns until the battle is won.
 * Last, it checks that the tutorial-won flag is set in memory and in saved data.
 */
using System.Text.RegularExpressions;
using Xunit;

public class TutorialTests
{
	const string Game = "UI Root/GameScreen(Clone)/";
	const string Villain = "click " + Game + "TutorialScreen(Clone)/VillainDialogueBox(Clone)";
	const string Ranger = "click " + Game + "TutorialScreen(Clone)/RangerDialogueBox(Clone)";
	const string TurnButton = "click " + Game + "TurnButton";
	const string Deck = "click " + Game + "Player/Deck";

	// What each of the tutorial's dialogues asks the player to do, in order; ENEMY is an enemy unit on the board.
	static readonly string[] Moves =
	{
		Villain, Ranger, Ranger,
		"drag " + Game + "Player/Hand/Super Megaforce Red " + Game + "Player/FirstLine/Slot2",
		Ranger, TurnButton, Villain, Ranger,
		"drag " + Game + "Player/Hand/Power Strike ENEMY",
		Deck, Ranger, TurnButton, Villain, Ranger,
		"drag " + Game + "Player/Hand/Jake SMF " + Game + "Player/FirstLine/Slot1",
		"drag " + Game + "Player/Hand/Mentor Ji " + Game + "Player/SecondLine/Slot1",
		Deck, TurnButton, Villain,
		"dclick " + Game + "Player/FirstLine/Slot1/Jake SMF",
		"drag " + Game + "Player/Hand/Samurai Blue " + Game + "Player/FirstLine/Slot3",
		Deck,
		"drag " + Game + "Player/Hand/Power Disc " + Game + "Player/SecondLine/Slot2",
		"dclick " + Game + "Player/SecondLine/Slot1/Mentor Ji",
		"drag " + Game + "Player/Hand/Critical Hit ENEMY",
		TurnButton, Villain, Ranger, Ranger,
	};

	[Fact]
	public void FirstStartPlaysTheTutorialByItsTipsToAWonAndSavedEnd()
	{
		// The session is disposed when the block ends, even if an assertion fails partway.
		using (var game = new GameSession().ToMainMenu())
		{
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 20");
			// The flag must start unset, or the final checks would prove nothing.
			Assert.False(MainController.Instance.GetTutorialWonState());
			const string Story = "UI Root/StoryModeScreen(Clone)/";
			foreach (var click in new[] { "UI Root/HomeScreen(Clone)/Buttons/StoryModeButton",
				Story + "StorySelectionScreen/StoriesScrollView/StoriesGrid/Story1", "UI Root/CutScenesManager(Clone)/SkipButton",
				Story + "CampaignSelectionScreen/CampaignsScrollView/CampaignsGrid/Campaign1", "UI Root/CutScenesManager(Clone)/SkipButton",
				Story + "BattleSelectionScreen/BattlesScrollView/BattlesContainer(Clone)/Battles/BattlePrefab(Clone)",
				Story + "MissionStartBattleScreen/MissionStart/StartBattleButton" })
			{
				game.Do("click " + click);
				// A fixed wait lets each screen or cut scene appear before the next click.
				game.Wait(3);
			}

			var dialogues = ConfigsReader.Instance.StoriesData.Stories[0].CampaignsDatas[0].MissionsList[0].Tutorial.ActionSequence;
			// Moves and dialogues pair one to one, so a count mismatch fails before any move is
			// made.
			Assert.Equal(Moves.Length, dialogues.Count);
			for (int i = 0; i < Moves.Length; i++)
			{
				// Line breaks in the speech are escaped to match how the screen text shows them.
				WaitFor(game, "/Message = " + dialogues[i].Speech.Replace("\n", "\\n"));
				// The screen is blocked while the tip slides in; then the tip and the object it names answer to touch.
				WaitFor(game, "DialogueBox(Clone)\n");
				// Keeps only the first path after the verb and drops a drag target that starts
				// with " UI Root/" or is " ENEMY". For example, "drag …Hand/Power Strike ENEMY"
				// yields "…Hand/Power Strike".
				var item = Regex.Match(Moves[i], @"^\w+ (.+?)( UI Root/.*| ENEMY)?$").Groups[1].Value;
				var screen = WaitFor(game, "click  " + item + "\n");
				// Takes the first touchable unit in the opponent's first line, in screen order, to
				// stand for ENEMY.
				var enemy = Regex.Match(screen, "click  (" + Regex.Escape(Game) + @"Opponent/FirstLine/Slot\d/[^/\n]+)\n").Groups[1].Value;
				game.Do(Moves[i].Replace("ENEMY", enemy));
			}

			// Its free turn: Power Disc's pick refused on an enemy unit, the card answers again; a friendly unit then
			// takes the ability and every card answers again.
			const string Disc = Game + "Player/SecondLine/Slot2/Power Disc", Jake = Game + "Player/FirstLine/Slot1/Jake SMF";
			var foe = Regex.Match(game.Screen(), "click  (" + Regex.Escape(Game) + @"Opponent/FirstLine/Slot\d/[^/\n]+)\n").Groups[1].Value;
			// Double-clicks the disc and drags it first onto the foe, where it is refused, then
			// onto Jake.
			foreach (var target in new[] { foe, Jake })
			{
				game.Do("dclick " + Disc);
				game.Do("drag " + Disc + " " + target);
			}
			game.Wait(2);
			// The ability's effect shows as Jake's Health reading 5, and the hand cards are
			// touchable again.
			Assert.Contains(Jake + "/Content/Health = 5\n", game.Screen());
			Assert.Contains("click  " + Game + "Player/Hand/", game.Screen());

			// The last tip leaves the battle to the player: attack until it is won.
			for (int turn = 0; turn < 20 && !game.Screen().Contains("WinScreenPanel(Clone)"); turn++)
			{
				// The turn button is pressed only while it answers to touch. The loop runs at most
				// 20 rounds of 5 seconds and stops early once the win screen shows.
				if (game.Screen().Contains(TurnButton.Replace("click ", "click  ") + "\n"))
				{
					game.Do(TurnButton);
				}
				game.Wait(5);
			}

			Assert.Contains("WinScreenPanel(Clone)/WinBox/ResultText = VICTORY", game.Screen());
			Assert.True(MainController.Instance.GetTutorialWonState());
			game.Do("click UI Root/WinScreenPanel(Clone)/WinBox/MainMenuButton");
			game.Wait(3);
			Assert.Contains("HomeScreen(Clone)/Buttons/StoryModeButton", game.Screen());
			// Reading the saved data back shows the flag was persisted, not only held by
			// MainController.
			Assert.True(DataSaver.LoadData(string.Empty).Player.IsTutorialWon);
		}
	}

	static string WaitFor(GameSession game, string text)
	{
		// Polls up to 60 times at half-second steps, about 30 seconds in all.
		for (int i = 0; i < 60 && !game.Screen().Contains(text); i++)
		{
			game.Wait(0.5f);
		}
		var screen = game.Screen();
		// On timeout, the failure message carries the whole screen text.
		Assert.True(screen.Contains(text), "no '" + text + "' on the screen:\n" + screen);
		// Returns the snapshot that matched, so callers parse the same text that was checked.
		return screen;
	}
}
