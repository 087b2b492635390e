/*
 * Drives the settings screen and nearby features through a GameSession's text commands, and reads
 * the results from its screen dump, from shared instances such as AudioController and
 * UserSettings, and from files in the session's folder. ToSettings opens a fresh session at the
 * home screen with the age popup answered, and several tests start there. Close then backs out, so
 * the Settings screen is gone before the session is disposed. Online sets GAME_INTERNET for one
 * action only, and tests that change shared state (audio toggles, ad partners) put it back in
 * finally blocks so later tests in the same process start from defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	const string Home = "UI Root/HomeScreen(Clone)";
	const string Settings = "UI Root/SettingsScreen(Clone)";

	static GameSession ToSettings()
	{
		// Typing an age closes the age popup that a fresh start shows (see StartTests), so the
		// Settings button can be clicked next.
		var game = new GameSession().ToMainMenu();
		game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
		game.Do("click " + Home + "/Buttons/SettingsButton");
		game.Wait(1);
		return game;
	}

	static void Online(Action action)
	{
		// The variable is "1" only while action runs; the finally sets it to null, which removes
		// it, so a failing assertion inside action still leaves later code without it.
		Environment.SetEnvironmentVariable("GAME_INTERNET", "1");
		try { action(); }
		finally { Environment.SetEnvironmentVariable("GAME_INTERNET", null); }
	}

	/// <summary>Closes open screens by the back key, as a player leaves them (so none is torn down open).</summary>
	static void Close(GameSession game, int screens)
	{
		// One back press and one Wait per screen the caller opened; LanguageChoiceChangesTheLabels
		// passes 2 for Settings plus the language popup.
		for (int i = 0; i < screens; i++)
		{
			game.Do("back");
			game.Wait(1);
		}
		// Fails when the count was too low and Settings is still listed in the dump.
		Assert.DoesNotContain(Settings, game.Screen());
	}

	[Fact]
	public void TogglesChangeTheAudioAndAreKeptOnQuitForTheNextStart()
	{
		using (var game = ToSettings())
		{
			// The current values are taken first so the finally block can put the shared
			// AudioController and UserSettings.Instance back, whatever the outcome.
			var audio = AudioController.Instance;
			bool music = audio.MusicEnabled, sound = audio.SoundEnabled, animations = UserSettings.Instance.AnimationsEnabled;
			try
			{
				game.Do("click " + Settings + "/Buttons/MusicButton");
				game.Do("click " + Settings + "/Buttons/SoundButton");
				game.Do("click " + Settings + "/Buttons/AnimationsButton");
				Assert.Equal(!music, audio.MusicEnabled);
				Assert.Equal(!sound, audio.SoundEnabled);
				EngineHost.Quit(); // quitting with Settings open: its OnDisable saves the toggles

				// A fresh UserSettings filled by Load sees what was written at quit, not the live
				// instance's fields; music and sound are stored as volumes, so enabled is checked
				// as a volume above 0.
				var next = new UserSettings();
				next.Load();
				Assert.Equal(!music, next.MusicVolume > 0);
				Assert.Equal(!sound, next.SoundsVolume > 0);
				Assert.Equal(!animations, next.AnimationsEnabled);
			}
			finally
			{
				audio.MusicEnabled = music;
				audio.SoundEnabled = sound;
				UserSettings.Instance.AnimationsEnabled = animations;
			}
		}
	}

	[Fact]
	public void LanguageChoiceChangesTheLabels()
	{
		using (var game = ToSettings())
		{
			// The popup lists languages as Lang1, Lang2 and so on, each with a LangName label; the
			// test relies on English being first and French second.
			game.Do("click " + Settings + "/Buttons/LanguageButton");
			game.Wait(1);
			var screen = game.Screen();
			Assert.Contains("Lang1/LangName = English", screen);
			Assert.Contains("Lang2/LangName = Français", screen);

			game.Do("click UI Root/SelectLanguagePopup(Clone)/Languages/Lang2");
			game.Wait(1);
			// Choosing a language relabels the home screen underneath as well, so a home label is
			// checked while the popup is still open.
			Assert.Contains(Home + "/Buttons/StoryModeButton/Label = MODE HISTOIRE", game.Screen());

			// Switching back to Lang1 checks the reverse change and leaves the language English.
			game.Do("click UI Root/SelectLanguagePopup(Clone)/Languages/Lang1");
			game.Wait(1);
			Assert.Contains(Home + "/Buttons/StoryModeButton/Label = STORY MODE", game.Screen());
			// Two screens are open: Settings and the language popup.
			Close(game, 2);
		}
	}

	[Fact]
	public void FeedbackZipsTheKeptLogsOfEarlierStartsAndThisOne()
	{
		// NewFolder gives an empty session folder, so the earlier logs can be planted before the
		// game starts in it.
		var folder = GameSession.NewFolder();
		for (int day = 1; day <= 3; day++)
		{
			// Both the names and the write times put day 1 oldest and day 3 newest, so day 1 is
			// the log the start is expected to drop.
			var log = Path.Combine(folder, "debuglog.2020.1." + day + ".0.0.0.log");
			File.WriteAllText(log, "an earlier start");
			File.SetLastWriteTimeUtc(log, new DateTime(2020, 1, day));
		}
		// The game starts in that folder, so the start sees the three planted logs and adds its
		// own.
		using (var game = new GameSession(folder).ToMainMenu())
		{
			game.Do("click " + Home + "/Buttons/SettingsButton");
			game.Wait(1);
			game.Do("click " + Settings + "/Buttons/FeedbackButton");
			game.Wait(1);

			// Single requires exactly one debuglogs.*.zip in the folder, so none or a second zip
			// fails here; OrderBy makes the check independent of the zip's entry order.
			using (var zip = ZipFile.Read(Directory.GetFiles(folder, "debuglogs.*.zip").Single()))
			{
				// The start keeps the newest three logs; the zip holds the earlier two and this start's.
				Assert.Equal(new[] { "current.log", "debuglog.2020.1.2.0.0.0.log", "debuglog.2020.1.3.0.0.0.log" }, zip.EntryFileNames.OrderBy(n => n));
			}
			// Only Settings is open once the feedback action has run.
			Close(game, 1);
		}
	}

	[Fact]
	public void LinesLoggedFromSeveralThreadsAtOnceAllReachTheFeedbackLog()
	{
		var folder = GameSession.NewFolder();
		using (var game = new GameSession(folder).ToMainMenu())
		{
			// Each lambda captures its own t from Range, giving worker numbers 0 to 7, which the
			// regex's single \d matches. ToList fixes the eight Thread objects, so the same ones
			// are started and then joined.
			var threads = Enumerable.Range(0, 8).Select(t => new System.Threading.Thread(() =>
			{
				for (int i = 0; i < 2000; i++) GameLogger.Log("worker " + t + " line " + i);
			})).ToList();
			threads.ForEach(t => t.Start());
			// Join waits until all 16000 lines are logged before the feedback zip is made, so the
			// count can fall short only if lines are lost.
			threads.ForEach(t => t.Join());
			game.Do("click " + Home + "/Buttons/SettingsButton");
			game.Wait(1);
			game.Do("click " + Settings + "/Buttons/FeedbackButton");
			game.Wait(1);

			using (var zip = ZipFile.Read(Directory.GetFiles(folder, "debuglogs.*.zip").Single()))
			using (var current = new StreamReader(zip["current.log"].OpenReader()))
			{
				// 8 threads × 2000 lines = 16000. The pattern counts the logged text inside
				// parentheses, so any line lost or torn by concurrent writes lowers the count.
				Assert.Equal(16000, System.Text.RegularExpressions.Regex.Matches(current.ReadToEnd(), @"\(worker \d line \d+\)").Count);
			}
			Close(game, 1);
		}
	}

	[Fact]
	public void RulebookTurnsAPageBySwipe()
	{
		using (var game = ToSettings())
		{
			const string Pages = "UI Root/Rulebook(Clone)/ScrollView/PagesGrid";
			game.Do("click " + Settings + "/Buttons/RulebookButton");
			game.Wait(1);
			// The indicator has one dot per page in NGUI color markup: [555555] starts a color and
			// [-] ends it. Here only the first of four dots is outside the colored run.
			Assert.Contains("PagesIndicator = .[555555]...[-]", game.Screen());

			game.Do("drag " + Pages + "/Page1 " + Pages + "/Page2");
			game.Wait(1);
			// After Page1 is dragged onto Page2, the uncolored dot is the second one, and dots 1,
			// 3 and 4 are colored.
			Assert.Contains("PagesIndicator = [555555].[-].[555555]..[-]", game.Screen());
			Close(game, 2);
		}
	}

	[Fact]
	public void SignInFromTheGameServicesViewIsRefused()
	{
		using (var game = ToSettings())
		{
			game.Do("click " + Settings + "/Buttons/GameCenterButton");
			game.Wait(1);
			// Only the sign-in click and its wait run with GAME_INTERNET set; Wait(5) gives the
			// attempt time to finish before the checks.
			Online(() =>
			{
				game.Do("click UI Root/GPGScreen(Clone)/LogInOutButton");
				game.Wait(5);
			});

			var screen = game.Screen();
			// After the refusal the view is in its signed-out state: a SIGN IN label, no clickable
			// leaderboards button, no PreloadPanel, and IsSignedIn false.
			Assert.Contains("GPGScreen(Clone)/LogInOutButton/Label = SIGN IN", screen);
			Assert.DoesNotContain("click  UI Root/GPGScreen(Clone)/LeaderboardsButton", screen);
			Assert.DoesNotContain("PreloadPanel", screen);
			Assert.False(GameManager.Instance.IsSignedIn);
			Close(game, 2);
		}
	}

	[Fact]
	public void BackKeyOnTheMainMenuAsksAndConfirmQuits()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			// With the age popup answered, back acts on the home screen and opens its ExitDialog.
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
			game.Do("back");
			game.Wait(1);
			// Cancel must close the dialog without setting QuitRequested; the second round then
			// checks that OK does set it.
			game.Do("click " + Home + "/ExitDialog/CancelButton");
			Assert.DoesNotContain("ExitDialog", game.Screen());
			Assert.False(EngineHost.QuitRequested);

			game.Do("back");
			game.Wait(1);
			Assert.Contains("ExitDialog/Message", game.Screen());
			game.Do("click " + Home + "/ExitDialog/OkButton");
			Assert.True(EngineHost.QuitRequested);
		}
	}

	[Theory]
	[InlineData(25)]
	[InlineData(12)] // under 13: ads are refused before any partner is asked
	public void WithNoAdReadyTheEndOfBattleGoesOn(int age)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput " + age);
			// AdsPriority is a shared list that gets three partner names for the test; the finally
			// clears it for other tests.
			ParseData.AdsPriority.AddRange(new[] { "TalmeVel", "Tapjoy", "AdColony" });
			try
			{
				Online(() =>
				{
					// No partner has an ad ready, yet ShowAd must still call the continuation. The
					// assertion right after the call needs the continuation to run before ShowAd
					// returns, because no Wait comes between them.
					Assert.False(AdsManager.Instance.IsAdAvailable);
					bool wentOn = false;
					AdsManager.Instance.ShowAd(true, () => wentOn = true);
					Assert.True(wentOn);
				});
			}
			finally
			{
				ParseData.AdsPriority.Clear();
			}
		}
	}

	[Theory]
	[InlineData("{\"alert\":\"A gift\",\"sound\":\"Effects/Coins\",\"upGold\":50}")]
	[InlineData("{\"alert\":\"A gift\",\"upGold\":50}")] // no sound entry
	public void PushWithUpGoldAddsThatGold(string payload)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			// The gold is read before the push, so the check is an exact +50 over the starting
			// amount.
			var player = MainController.GameData.Player;
			int gold = player.Gold;
			// ReceiveForTest feeds the JSON in as a received push; the Wait lets its effects reach
			// the screen.
			Parse.ParsePush.ReceiveForTest(payload);
			game.Wait(1);
			Assert.Equal(gold + 50, player.Gold);
			// In C# "\\n" is a backslash followed by n, so the message label is expected to hold
			// those two characters, not a line break, between the alert and the gold part.
			Assert.Contains("A gift \\n Gold:50", game.Screen());
		}
	}

	[Fact]
	public void FeedbackOpensOneMailComposer()
	{
		using (var game = ToSettings())
		{
			game.Do("click " + Settings + "/Buttons/FeedbackButton");
			game.Wait(1);
			// Counts the calls recorded in the debug log: exactly one showEmailComposer, so a
			// second composer opened by the same click fails the test.
			Assert.Single(Regex.Matches(DebugLogWriter.DebugLog, "showEmailComposer"));
			Close(game, 1);
		}
	}

	[Fact]
	public void AfterReportingAProblemOneBackClosesSettings()
	{
		using (var game = ToSettings())
		{
			// The server's configuration names a report page, so Feedback shows the support screen first.
			typeof(ParseData).GetProperty("ReportProblemURL").SetValue(null, "https://support.example/report");
			game.Do("click " + Settings + "/Buttons/FeedbackButton");
			game.Do("click " + Settings + "/SupportScreen/ReportProblemButton");
			game.Wait(1);
			// One back must close Settings even though the support screen and the report action
			// came in between.
			Close(game, 1);
		}
	}
}
