/*
 * Drives the store screen through GameSession commands and checks gold, the card collection, the
 * saved player and what the unwrapping screen shows. OpenStore gives a fresh session with the age
 * answered and the store open. Owned snapshots the collection, and Gained turns the difference
 * from a snapshot into one card definition per added copy, which the purchase tests count and
 * group. Money purchases also depend on GAME_INTERNET and StandInStore, and both are reset in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Both constants are command prefixes: Packs is completed with a pack name and its button, and
	/// Apply confirms the MessageBox that a purchase opens.
	/// </summary>
	const string Packs = "click UI Root/StoreScreen(Clone)/PacksScrollView/PacksGrid/";
	const string Apply = "click UI Root/MessageBox(Clone)/ApplyButton";

	static GameSession OpenStore()
	{
		var game = new GameSession().ToMainMenu();
		game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 20");
		game.Do("click UI Root/HomeScreen(Clone)/Buttons/StoreButton");
		game.Wait(1);
		return game;
	}

	static Dictionary<string, int> Owned(StoredPlayer player)
	{
		// ToDictionary copies the pairs into a new dictionary, so the snapshot stays as it was
		// while the player's collection changes.
		return player.CardCollection.ToDictionary(pair => pair.Key, pair => pair.Value);
	}

	/// <summary>The cards gained since <paramref name="before"/>, one entry a copy.</summary>
	static List<IReadOnlyCardDefinition> Gained(Dictionary<string, int> before)
	{
		var gained = new List<IReadOnlyCardDefinition>();
		foreach (var pair in MainController.GameData.Player.CardCollection)
		{
			// TryGetValue leaves old at 0 for a card missing from the snapshot, so new cards count
			// in full. Example: before {A:1} and now {A:3, B:1} gives A, A, B. Enumerable.Repeat
			// throws on a negative count, so a card whose count fell fails the test, and cards
			// gone from the collection are not seen.
			int old;
			before.TryGetValue(pair.Key, out old);
			gained.AddRange(Enumerable.Repeat<IReadOnlyCardDefinition>(CardDatabase.GetCardDefinitionByName(pair.Key), pair.Value - old));
		}
		return gained;
	}

	[Fact]
	public void PackBoughtForCoinsTakesCoinsAddsItsCardsSavesAndShowsThem()
	{
		using (var game = OpenStore())
		{
			var player = MainController.GameData.Player;
			var before = Owned(player);
			// A fresh player at the store shows 500 coins, the amount the gold figures below rely
			// on.
			Assert.Contains("StoreScreen(Clone)/CoinsBox/Coins = 500", game.Screen());
			Assert.Contains("DinoChargePack2/MoneyButton", game.Screen());

			game.Do(Packs + "MightyMorphinPack1/CoinsButton");
			game.Do(Apply);
			game.Wait(2);

			// Here MightyMorphinPack1 takes 100 coins: 500 − 100 = 400, the same figure checked in
			// memory, in the save and on screen.
			Assert.Equal(400, player.Gold);
			var gained = Gained(before);
			Assert.Equal(7, gained.Count);
			Assert.All(gained, card => Assert.Equal(Series.MightyMorphin, card.Series));
			var saved = DataSaver.LoadData(string.Empty).Player;
			Assert.Equal(400, saved.Gold);
			Assert.Equal(Owned(player), Owned(saved));
			var screen = game.Screen();
			Assert.Contains("CoinsBox/Coins = 400", screen);
			// Cloned views after the first are named #2, #3 and so on in the dump, so #7 present
			// and #8 absent means exactly seven cards are shown.
			Assert.Contains("StoreUnwrappingScreen(Clone)/CardsGrid/UnwrappingCardView(Clone)#7/Name", screen);
			Assert.DoesNotContain("UnwrappingCardView(Clone)#8", screen);

			game.Do("click UI Root/StoreUnwrappingScreen(Clone)/CloseButton");
			// Closing the unwrapping screen and then the store must lead back to the home screen
			// with no store left.
			game.Do("click UI Root/StoreScreen(Clone)/BackButton");
			game.Wait(1);
			screen = game.Screen();
			Assert.Contains("HomeScreen(Clone)/Buttons/StoreButton", screen);
			Assert.DoesNotContain("StoreScreen(Clone)", screen);
		}
	}

	[Fact]
	public void WithoutEnoughCoinsAMessageSaysSoNothingIsTakenAndBackStillLeaves()
	{
		using (var game = OpenStore())
		{
			var player = MainController.GameData.Player;
			// Sets gold to exactly 50, whatever it was; from 500 the delta is −450.
			player.UpdateGoldBy(50 - player.Gold);
			var before = Owned(player);

			game.Do(Packs + "SamuraiPack1/CoinsButton");
			Assert.Contains("MessageBox(Clone)/Message = Not enough coins", game.Screen());
			Assert.Equal(50, player.Gold);
			Assert.Empty(Gained(before));

			game.Do("click UI Root/MessageBox(Clone)/OkButton");
			// The back key, not the store's back button, must still leave the store once the
			// message is dismissed.
			game.Do("back");
			game.Wait(1);
			var screen = game.Screen();
			Assert.Contains("HomeScreen(Clone)/Buttons/StoreButton", screen);
			Assert.DoesNotContain("StoreScreen(Clone)", screen);
		}
	}

	/// <summary>
	/// Money purchases reach billing only online; the stand-in answers unpaid unless this test says paid,
	/// and only a paid purchase grants the pack (without taking coins).
	/// </summary>
	[Theory]
	[InlineData(false, true, false)]
	[InlineData(true, false, false)]
	[InlineData(true, true, true)]
	public void PackBoughtForMoneyIsGrantedOnlyWhenBillingSaysPaid(bool online, bool paid, bool granted)
	{
		using (var game = OpenStore())
		{
			try
			{
				// The variable is set inside the try so the finally always clears it; null means
				// the purchase runs without internet.
				Environment.SetEnvironmentVariable("GAME_INTERNET", online ? "1" : null);
				if (paid)
				{
					// SeriesDic[Series.Samurai][1] is the series' second pack, the one
					// SamuraiPack2 sells, so only its product ID is marked paid.
					StandInStore.SetPaidForTest(ConfigsReader.Instance.StoreData.SeriesDic[Series.Samurai][1].ProductID);
				}
				var player = MainController.GameData.Player;
				var before = Owned(player);

				game.Do(Packs + "SamuraiPack2/MoneyButton");
				// Offline the purchase never reaches the confirmation box; online it reaches it
				// whether or not it will be paid.
				Assert.Equal(online, game.Screen().Contains("MessageBox(Clone)/ApplyButton"));
				if (online)
				{
					game.Do(Apply);
				}
				game.Wait(2);

				// Gold stays at 500 in every row because a money purchase takes no coins; 15 cards
				// and a #15 view appear only in the granted row.
				Assert.Equal(500, player.Gold);
				Assert.Equal(granted ? 15 : 0, Gained(before).Count);
				Assert.Equal(granted, game.Screen().Contains("StoreUnwrappingScreen(Clone)/CardsGrid/UnwrappingCardView(Clone)#15"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_INTERNET", null);
				StandInStore.ResetForTest();
			}
		}
	}

	/// <summary>Each card of a pack is drawn at its rarity, or at the next one up by the upgrade chance.</summary>
	[Theory]
	[InlineData(0, "Common:4 Uncommon:2 Rare:1")]
	[InlineData(100, "Uncommon:4 Rare:2 MegaRare:1")]
	public void PackCardsAreDrawnByRarityAndUpgradedByTheChance(int chance, string rarities)
	{
		using (var game = OpenStore())
		{
			// A chance of 0 keeps every card at its rarity and 100 upgrades every card one step,
			// so both rows are exact: 4 Common, 2 Uncommon and 1 Rare become 4 Uncommon, 2 Rare
			// and 1 MegaRare.
			ConfigsReader.Instance.StoreData.CardRarityUpgradeChance = chance;
			var before = Owned(MainController.GameData.Player);

			game.Do(Packs + "MightyMorphinPack1/CoinsButton");
			game.Do(Apply);
			game.Wait(2);

			// Grouping by the rarity enum and ordering by its value gives strings in the order of
			// the InlineData rows, such as Common:4 Uncommon:2 Rare:1.
			var drawn = Gained(before).GroupBy(card => CardDatabase.GetCardRarityByString(card.RarityType)).OrderBy(group => group.Key);
			Assert.Equal(rarities, string.Join(" ", drawn.Select(group => group.Key + ":" + group.Count())));
			// The optional (#\d+) lets the first, unnumbered view match too; all seven views show
			// UpgradeText when upgraded, and none do at chance 0.
			Assert.Equal(chance > 0 ? 7 : 0, Regex.Matches(game.Screen(), "UnwrappingCardView\\(Clone\\)(#\\d+)?/UpgradeText").Count);
		}
	}

	/// <summary>
	/// With the online store on and no internet the store says it is unavailable and a tap returns to the
	/// main menu, whose back key then only asks to quit. A fresh process, so billing was never started.
	/// </summary>
	[Fact]
	public void OnlineStoreWithoutInternetShowsTheErrorAndGoesBack()
	{
		string folder, error;
		using (var game = new GameSession().ToMainMenu())
		{
			folder = game.Folder;
			game.Do("type UI Root/AgeSelectionPopup(Clone)/AgeInput 20");
			// The expected text is read from localization in this session, so the check does not
			// depend on the language.
			error = LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.Store.ErrorMessage");
			var config = SecurePlayerPrefs.GetString("PurchaseConfig.plist");
			// ${1} keeps the key and the opening string tag, so only the value false becomes true;
			// the fresh process reads this saved config.
			SecurePlayerPrefs.SetString("PurchaseConfig.plist", Regex.Replace(config, "(EnableOnlineStore</key>\\s*<string>)false", "${1}true"));
		}

		// The script waits for start-up, opens the store, dumps the screen, taps the PreloadPanel
		// sprite, presses back and dumps again.
		var screen = GameSession.RunPlayer(folder,
			"wait 8\nclick UI Root/HomeScreen(Clone)/Buttons/StoreButton\nwait 2\nscreen\n" +
			"click UI Root/PreloadPanel/Sprite\nwait 1\nback\nwait 1\nscreen\nquit\n");
		Assert.Contains("PreloadPanel/Text = " + error, screen);
		// After the tap and back, the home screen's ExitDialog is up and no HomeScreen(Clone)#2
		// exists, so the tap returned to the one main menu rather than opening another.
		Assert.Contains("HomeScreen(Clone)/ExitDialog/OkButton", screen);
		Assert.DoesNotContain("HomeScreen(Clone)#2", screen);
	}

	/// <summary>A character card and a gear card shown on the unwrapping screen keep their own card types.</summary>
	[Fact]
	public void UnwrappedCardsKeepTheirTypes()
	{
		using (var game = OpenStore())
		{
			// Takes the first card name of each type from the database; the cards are shown
			// through StoreScreenView directly, without buying a pack.
			var zord = CardDatabase.GetCardByName(CardDatabase.CardNamesWith(d => d.CardTypeName == "zord").First());
			var gear = CardDatabase.GetCardByName(CardDatabase.CardNamesWith(d => d.CardTypeName == "gear").First());
			var store = UnityEngine.GameObject.Find("UI Root/StoreScreen(Clone)").GetComponent<StoreScreenView>();
			store.ShowUnwrappingScreen(new List<UnwrappedCardInfo> { new UnwrappedCardInfo(zord, false), new UnwrappedCardInfo(gear, false) }, "Pack");
			game.Wait(2);

			// A #2 view means both cards were laid out; the type checks then show that displaying
			// them left TypeOfCard unchanged.
			Assert.Contains("StoreUnwrappingScreen(Clone)/CardsGrid/UnwrappingCardView(Clone)#2/Name", game.Screen());
			Assert.Equal(CardType.Zord, zord.TypeOfCard);
			Assert.Equal(CardType.Gear, gear.TypeOfCard);
		}
	}
}
