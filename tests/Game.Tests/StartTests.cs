/*
 * Checks what a first start creates and what a later start reads back from the same folder, both
 * in-process through GameSession and, for the saved age, in a separate player run by RunPlayer.
 * Each session is disposed before its saved data is read with DataSaver.LoadData or reused by a
 * new GameSession on the same folder, so whatever the game writes when it ends is already on disk.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartGivesIdentifierCoinsStarterDeckAndAgeScreen()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var screen = game.Screen();
			Assert.Contains("HomeScreen(Clone)/Buttons/StoryModeButton", screen);
			Assert.Contains("AgeSelectionPopup(Clone)", screen);
			var player = MainController.GameData.Player;
			Assert.False(string.IsNullOrEmpty(player.PlayerIdentifier));
			// A fresh player holds exactly the configured start coins, the deck passes IsCorrect,
			// and every card name in it is owned at least once; the name is passed as the failure
			// message.
			Assert.Equal(ConfigsReader.Instance.StoreData.PlayerStartCoins, player.Gold);
			Assert.True(player.SelectedDeck.IsCorrect);
			foreach (var name in player.SelectedDeck.GetCardNames())
			{
				Assert.True(player.OwnedForCard(name) > 0, name);
			}

			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
			Assert.Equal(25, player.AgeRecorded);
			Assert.DoesNotContain("AgeSelectionPopup(Clone)", game.Screen());
		}
	}

	[Fact]
	public void NextStartReadsBackWhatTheLastOneSaved()
	{
		string identifier;
		int gold;
		string folder;
		using (var game = new GameSession().ToMainMenu())
		{
			folder = game.Folder;
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 30");
			var player = MainController.GameData.Player;
			// Gold and one battle are changed after start-up, so reading them back shows that
			// later changes were saved too.
			player.UpdateGoldBy(7);
			player.StoriesProgress.SetBattleState(1, 0, 0, true, 2);
			identifier = player.PlayerIdentifier;
			gold = player.Gold;
		}

		var saved = DataSaver.LoadData(string.Empty).Player;
		Assert.Equal(identifier, saved.PlayerIdentifier);
		Assert.Equal(gold, saved.Gold);
		Assert.Equal(30, saved.AgeRecorded);
		Assert.True(saved.StoriesProgress.GetBattleState(1, 0, 0));

		// A separate player run waits 8, dumps the screen and quits; with the age recorded, it
		// must show the home screen without the age popup.
		var screen = GameSession.RunPlayer(folder, "wait 8\nscreen\nquit\n");
		Assert.Contains("HomeScreen(Clone)/Buttons/StoryModeButton", screen);
		Assert.DoesNotContain("AgeSelectionPopup", screen);
	}

	[Fact]
	public void NewGameVersionReloadsConfigsFromStreamingAssets()
	{
		string folder;
		using (var game = new GameSession().ToMainMenu())
		{
			folder = game.Folder;
		}
		var data = DataSaver.LoadData(string.Empty);
		// Saving a different version and overwriting PurchaseConfig.plist with "stale" lets the
		// next start show that it noticed the version and replaced the config.
		data.GameVersion = "0.0.1";
		DataSaver.SaveData(data);
		SecurePlayerPrefs.SetString("PurchaseConfig.plist", "stale");

		using (var game = new GameSession(folder).ToMainMenu())
		{
			Assert.Equal(MainController.GameVersion, MainController.GameData.GameVersion);
			Assert.NotEqual("stale", SecurePlayerPrefs.GetString("PurchaseConfig.plist"));
			Assert.True(ConfigsReader.Instance.StoreData.PlayerStartCoins > 0);
		}
	}
}
