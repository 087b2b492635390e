// Decks: the deck designer and the deck selection screen, driven from the main menu as a player does,
// then the rules DeckDesignerView.CanAddToDeck applies when a card is double clicked into a deck.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class DeckTests
{
	static void D(GameSession g, string c) { var sw = System.Diagnostics.Stopwatch.StartNew(); g.Do(c); File.AppendAllText("/tmp/dbg/t.txt", "do " + sw.ElapsedMilliseconds + " " + c.Split(' ')[0] + "\n"); }
	const string Designer = "UI Root/DeckDesignerScreen(Clone)";
	const string Collection = Designer + "/CardCollectionArea/CollectionScrollView/CollectionGrid/";
	const string DeckGrid = Designer + "/DeckArea/DeckScrollView/DeckGrid/";
	const string Selection = "UI Root/DeckSelectionScreen(Clone)";

	/// <summary>The shown collection cards: path, card name and the spare copies on its count label.</summary>
	static List<(string path, string name, int spare)> CollectionCards(GameSession game)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew(); var lines = game.Screen().Split('\n');
		string Label(string path, string field)
		{
			var prefix = "label  " + path + "/" + field + " = ";
			var line = lines.FirstOrDefault(l => l.StartsWith(prefix));
			return line == null ? null : line.Substring(prefix.Length).Trim();
		}
		File.AppendAllText("/tmp/dbg/t.txt", "screen " + sw.ElapsedMilliseconds + " lines " + lines.Length + "\n");
		return lines.Where(l => l.StartsWith("click  " + Collection)).Select(l => l.Substring(7).Trim())
			.Select(p => (p, Label(p, "_cardNameLabel"), int.Parse(Label(p, "_cardsCountLabel") ?? "0"))).ToList();
	}

	static void ShowSeries(GameSession game, Series series)
	{
		D(game, "click " + Designer + "/SeriesButtons/" + series + "Button");
		game.Wait(3);
	}

	static List<string> Sorted(IEnumerable<string> names)
	{
		return names.OrderBy(n => n).ToList();
	}

	[Fact]
	public void DeckIsBuiltRenamedChosenSavedAndAnIncompleteOneRefused()
	{
		string folder;
		List<string> starter;
		using (var game = new GameSession().ToMainMenu())
		{
			folder = game.Folder;
			var player = MainController.GameData.Player;
			starter = Sorted(player.PlayerDecks[0].GetCardNames());
			D(game, "type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
			D(game, "click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(4);
			Assert.Contains("label  " + DeckGrid + "DeckCard40/_cardNameLabel", game.Screen());
			Assert.Contains("DeckDesignerHints(Clone)", game.Screen());
			D(game, "click UI Root/DeckDesignerHints(Clone)/BackButton");

			// An empty deck slot is filled with the 40 owned cards: the first by a drag, the rest by double clicks.
			D(game, "click " + Designer + "/DeckSelectionButton");
			game.Wait(1);
			D(game, "click " + Selection + "/ScrollView/DeckGrid/Deck2");
			game.Wait(3);
			foreach (var series in new[] { player.PlayerDecks[0].PrimarySeries, player.PlayerDecks[0].SecondarySeries })
			{
				ShowSeries(game, series);
				foreach (var card in CollectionCards(game).Where(c => c.spare > 0))
				{
					D(game, "drag " + card.path + " " + Designer + "/DeckArea");
					Assert.Equal(card.spare - 1, CollectionCards(game).Single(c => c.path == card.path).spare);
					for (int i = 1; i < card.spare; i++)
					{
						D(game, "dclick " + card.path);
					}
				}
				Assert.All(CollectionCards(game), c => Assert.Equal(0, c.spare));
			}
			// A deck card double clicked goes back to the collection, and dragged there again it comes back.
			D(game, "dclick " + DeckGrid + "DeckCard1");
			var returned = CollectionCards(game).Single(c => c.spare == 1);
			D(game, "drag " + returned.path + " " + Designer + "/DeckArea");
			Assert.Equal(0, CollectionCards(game).Single(c => c.path == returned.path).spare);

			// The complete deck is chosen on leaving, renamed in the deck selection screen and opened again.
			D(game, "click " + Designer + "/DeckSelectionButton");
			game.Wait(1);
			Assert.Equal(1, player.SelectedDeckIndex);
			D(game, "click " + Selection + "/ScrollView/DeckGrid/Deck2/DeckName");
			D(game, "type " + Selection + "/RenameWindow/DeckNameInput Red Team");
			Assert.Contains("label  " + Selection + "/ScrollView/DeckGrid/Deck2/DeckName = Red Team", game.Screen());
			D(game, "click " + Selection + "/ScrollView/DeckGrid/Deck2");
			game.Wait(3);
			D(game, "click " + Designer + "/BackButton");
			Assert.Contains("HomeScreen(Clone)/Buttons/DecksButton", game.Screen());
			Assert.Equal("Red Team", player.SelectedDeck.DeckName);
			Assert.Equal(starter, Sorted(player.SelectedDeck.GetCardNames()));

			// Taking a card out and leaving: the deck is refused and a complete one is chosen instead.
			D(game, "click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(3);
			D(game, "dclick " + DeckGrid + "DeckCard1");
			D(game, "click " + Designer + "/BackButton");
			Assert.Contains("UI Root/FailDeckPopup(Clone)/Message", game.Screen());
			Assert.Equal(0, player.SelectedDeckIndex);
			D(game, "click UI Root/FailDeckPopup(Clone)/Background");
			Assert.Contains("HomeScreen(Clone)/Buttons/DecksButton", game.Screen());
		}

		var saved = DataSaver.LoadData(string.Empty).Player;
		Assert.Equal(0, saved.SelectedDeckIndex);
		Assert.Equal("Red Team", saved.PlayerDecks[1].DeckName);
		Assert.Equal(39, saved.PlayerDecks[1].Count);

		// The hints show on the first visit only.
		using (var game = new GameSession(folder).ToMainMenu())
		{
			D(game, "click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(4);
			Assert.DoesNotContain("DeckDesignerHints(Clone)", game.Screen());
		}
	}
}
