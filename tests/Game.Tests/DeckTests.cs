// Decks: the deck designer and the deck selection screen, driven from the main menu as a player does,
// then the rules DeckDesignerView.CanAddToDeck applies when a card is double clicked into a deck.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DeckTests
{
	const string Designer = "UI Root/DeckDesignerScreen(Clone)";
	const string Collection = Designer + "/CardCollectionArea/CollectionScrollView/CollectionGrid/";
	const string DeckGrid = Designer + "/DeckArea/DeckScrollView/DeckGrid/";
	const string Selection = "UI Root/DeckSelectionScreen(Clone)";

	/// <summary>The shown collection cards: path, card name and the spare copies on its count label.</summary>
	static List<(string path, string name, int spare)> CollectionCards(GameSession game)
	{
		var lines = game.Screen().Split('\n');
		string Label(string path, string field)
		{
			var prefix = "label  " + path + "/" + field + " = ";
			var line = lines.FirstOrDefault(l => l.StartsWith(prefix));
			return line == null ? null : line.Substring(prefix.Length).Trim();
		}
		return lines.Where(l => l.StartsWith("click  " + Collection)).Select(l => l.Substring(7).Trim())
			.Select(p => (p, Label(p, "_cardNameLabel"), int.Parse(Label(p, "_cardsCountLabel") ?? "0"))).ToList();
	}

	static void ShowSeries(GameSession game, Series series)
	{
		game.Do("click " + Designer + "/SeriesButtons/" + series + "Button");
		game.Wait(3);
	}

	static List<string> Sorted(IEnumerable<string> names)
	{
		return names.OrderBy(n => n).ToList();
	}

	/// <summary>The names on the deck cards the designer shows.</summary>
	static List<string> DeckNames(GameSession game)
	{
		var prefix = "label  " + DeckGrid;
		return Sorted(game.Screen().Split('\n').Where(l => l.StartsWith(prefix) && l.Contains("/_cardNameLabel = "))
			.Select(l => l.Substring(l.IndexOf(" = ") + 3).Trim()));
	}

	[Fact]
	public void DeckIsBuiltRenamedChosenSavedAndAnIncompleteOneRefused()
	{
		string folder;
		List<string> starter;
		UnityEngine.Random.InitState(3);
		using (var game = new GameSession().ToMainMenu())
		{
			folder = game.Folder;
			var player = MainController.GameData.Player;
			starter = Sorted(player.PlayerDecks[0].GetCardNames().Select(n => CardDatabase.GetCardByName(n).DisplayName));
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(4);
			Assert.Equal(starter, DeckNames(game));
			Assert.Contains("DeckDesignerHints(Clone)", game.Screen());
			game.Do("click UI Root/DeckDesignerHints(Clone)/BackButton");

			// An empty deck slot is filled with the 40 owned cards: the first by a drag, the rest by double clicks.
			game.Do("click " + Designer + "/DeckSelectionButton");
			game.Wait(1);
			game.Do("click " + Selection + "/ScrollView/DeckGrid/Deck2");
			game.Wait(3);
			var dragged = false;
			foreach (var series in new[] { player.PlayerDecks[0].PrimarySeries, player.PlayerDecks[0].SecondarySeries })
			{
				ShowSeries(game, series);
				foreach (var card in CollectionCards(game).Where(c => c.spare > 0))
				{
					for (int i = 0; i < card.spare; i++)
					{
						game.Do((dragged ? "dclick " : "drag ") + card.path + (dragged ? "" : " " + Designer + "/DeckArea"));
						dragged = true;
					}
				}
				Assert.All(CollectionCards(game), c => Assert.Equal(0, c.spare));
			}
			// A deck card dragged out goes back to the collection, and comes back on a double click.
			game.Do("drag " + DeckGrid + "DeckCard1 " + Designer + "/CardCollectionArea");
			var returned = CollectionCards(game).Single(c => c.spare == 1);
			game.Do("dclick " + returned.path);
			Assert.Equal(0, CollectionCards(game).Single(c => c.path == returned.path).spare);

			// The complete deck is chosen on leaving, renamed in the deck selection screen and opened again.
			game.Do("click " + Designer + "/DeckSelectionButton");
			game.Wait(1);
			Assert.Equal(1, player.SelectedDeckIndex);
			game.Do("click " + Selection + "/ScrollView/DeckGrid/Deck2/DeckName");
			game.Do("type " + Selection + "/RenameWindow/DeckNameInput Red Team");
			Assert.Contains("label  " + Selection + "/ScrollView/DeckGrid/Deck2/DeckName = Red Team", game.Screen());
			game.Do("click " + Selection + "/ScrollView/DeckGrid/Deck2");
			game.Wait(3);
			Assert.Equal(starter, DeckNames(game));
			game.Do("click " + Designer + "/BackButton");
			Assert.Contains("HomeScreen(Clone)/Buttons/DecksButton", game.Screen());
			Assert.Equal("Red Team", player.SelectedDeck.DeckName);

			// Taking a card out and leaving: the deck is refused and a complete one is chosen instead.
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(3);
			game.Do("dclick " + DeckGrid + "DeckCard1");
			game.Do("click " + Designer + "/BackButton");
			Assert.Contains("UI Root/FailDeckPopup(Clone)/Message", game.Screen());
			Assert.Equal(0, player.SelectedDeckIndex);
			game.Do("click UI Root/FailDeckPopup(Clone)/Background");
			Assert.Contains("HomeScreen(Clone)/Buttons/DecksButton", game.Screen());
		}

		var saved = DataSaver.LoadData(string.Empty).Player;
		Assert.Equal(0, saved.SelectedDeckIndex);
		Assert.Equal("Red Team", saved.PlayerDecks[1].DeckName);
		Assert.Equal(39, saved.PlayerDecks[1].Count);

		// The hints show on the first visit only.
		using (var game = new GameSession(folder).ToMainMenu())
		{
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(4);
			Assert.DoesNotContain("DeckDesignerHints(Clone)", game.Screen());
		}
	}

	/// <summary>
	/// A deck of the first Samurai cards (four of each name, in the card list's order) and then the first
	/// Megaforce ones; the player owns exactly those copies and the spare ones of the card double clicked.
	/// </summary>
	[Theory]
	[InlineData(3, 0, "Antonio", 1, true)] // a spare copy is left: added
	[InlineData(3, 0, "Antonio", 0, false)] // every owned copy is in the deck
	[InlineData(4, 0, "Antonio", 1, false)] // four of a name
	[InlineData(40, 0, "Spell Ward", 1, false)] // forty cards
	[InlineData(20, 16, "Sky Strike", 1, false)] // sixteen of the second series
	public void DoubleClickAddsACardOnlyUnderTheDeckRules(int samurai, int megaforce, string card, int spare, bool added)
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var player = MainController.GameData.Player;
			List<string> Take(Series series, int count)
			{
				var names = CardDatabase.FindCardDefinitionByPredicate(d => d.Series == series).Select(d => d.Name);
				return names.SelectMany(n => Enumerable.Repeat(n, 4)).Take(count).ToList();
			}
			var deck = new CardDeck { DeckId = 0, DeckName = "Rules" };
			deck.AddCards(Take(Series.Samurai, samurai).Concat(Take(Series.Megaforce, megaforce)));
			player.PlayerDecks[0] = deck;
			player.SelectedDeckIndex = 0;
			foreach (var name in CardDatabase.GetAllCardDefinitions().Select(d => d.Name))
			{
				var owned = deck.GetCardNames().Count(n => n == name) + (name == card ? spare : 0);
				CardDatabase.AddCountForCard(name, owned - player.OwnedForCard(name));
			}

			game.Do("click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(3);
			ShowSeries(game, CardDatabase.GetSeriesByName(card));
			var view = CollectionCards(game).Single(c => c.name == card);
			Assert.Equal(spare, view.spare);
			game.Do("dclick " + view.path);
			Assert.Equal(added ? spare - 1 : spare, CollectionCards(game).Single(c => c.name == card).spare);
			game.Do("click " + Designer + "/BackButton");

			var expected = deck.GetCardNames().Count(n => n == card) + (added ? 1 : 0);
			Assert.Equal(expected, player.PlayerDecks[0].GetCardNames().Count(n => n == card));
		}
	}

	/// <summary>After a card is taken out the deck stays grouped by card type, as it was on opening.</summary>
	[Fact]
	public void DeckKeepsItsTypeOrderWhenACardIsTakenOut()
	{
		using (var game = new GameSession().ToMainMenu())
		{
			var types = CardDatabase.GetAllCardDefinitions().ToLookup(
				d => LocalizationManager.Instance.GetLocalizedStringForKey(d.DisplayName), d => CardDatabase.GetCardType(d.Name));
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 25");
			game.Do("click UI Root/HomeScreen(Clone)/Buttons/DecksButton");
			game.Wait(4);
			game.Do("click UI Root/DeckDesignerHints(Clone)/BackButton");
			game.Do("dclick " + DeckGrid + "DeckCard1");

			var prefix = "label  " + DeckGrid;
			var shown = game.Screen().Split('\n').Where(l => l.StartsWith(prefix) && l.Contains("/_cardNameLabel = "))
				.Select(l => types[l.Substring(l.IndexOf(" = ") + 3).Trim()].First()).ToList();
			Assert.Equal(39, shown.Count);
			Assert.Equal(shown.OrderBy(t => t), shown);
		}
	}
}
