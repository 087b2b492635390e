/*
 * Keeps a process-wide catalogue of card definitions, each paired with an owned count, and answers
 * lookups by id, name, series, rarity or any predicate through static methods. The constructor
 * stores itself in a static field, so one instance must be built before any static call, and a
 * later instance replaces the earlier one. Owned counts change only through AddCountForCard and
 * OwnAllCards, and each pushes the new total to the player's collection. Text fields become enums
 * by stripping spaces and lowercasing before matching. Deck building turns names into game cards,
 * logging and skipping names it cannot find.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class CardDatabase
{
	private List<CardPack> _cardPackList;
	private List<CardPack> _extraCardPackList;

	private static CardDatabase _instance;

	/// <summary>
	/// Every count starts at zero. The extra list is searched only by CardDefinitionForName, so its
	/// cards never get counts or appear in the other lookups.
	/// </summary>
	public CardDatabase(List<CardDefinition> cardPackList, List<CardDefinition> extraCardPackList)
	{
		_instance = this;
		_cardPackList = new List<CardPack>();
		_extraCardPackList = new List<CardPack>();

		foreach(var cp in cardPackList)
		{
			_cardPackList.Add(new CardPack(){ CardDefinition = cp, Count = 0 });
		}

		foreach(var cp in extraCardPackList)
		{
			_extraCardPackList.Add(new CardPack(){ CardDefinition = cp, Count = 0 });
		}
	}

	public static void UpdateCardsCount(List<CustomPair<string, int>> cardList)
	{
		foreach(var card in cardList)
		{
			AddCountForCard(card.Key, card.Value);
		}
	}
		
	public static void AddCountForCard(string cardName, int count)
	{
		// Names match exactly and case-sensitively against the main list only. An unknown name
		// changes nothing and reports nothing.
		var card = _instance._cardPackList.FirstOrDefault(cpack => cpack.CardDefinition.Name.Equals(cardName));
		if(card != null)
		{
			// Count is added without any limit, so a negative value lowers the total. For example,
			// adding 2 and then 1 sends 3 to the player.
			card.Count += count;
			MainController.GameData.Player.UpdateCardCollection(cardName, card.Count);
		}
	}
	
	public static bool IsAllCardOpened(Series series)
	{
		var packList = _instance._cardPackList.Where(pack => pack.CardDefinition.Series == series).ToList();
		// A series with no cards gives an empty list, and All then returns true.
		return packList.All(pack => pack.Count > 0);
	}

	public static CardType GetCardTypeByString(string cardTypeString)
	{
		// For example, "Mega Zord" becomes "megazord" and maps to MegaZord. Any text that doesn't
		// match returns Unknown.
		cardTypeString = cardTypeString.Replace(" ", string.Empty).ToLower();
		switch(cardTypeString)
		{
			case "ordinary":
				return CardType.Ordinary;
			case "ranger":
				return CardType.Ranger;
			case "zord":
				return CardType.Zord;
			case "megazord":
				return CardType.MegaZord;
			case "gear":
				return CardType.Gear;
			case "action":
				return CardType.Action;
			case "edge":
				return CardType.Edge;
			case "tactic":
				return CardType.Tactic;
		}

		return CardType.Unknown;
	}

	public static CardRarity GetCardRarityByString(string cardRarityString)
	{
		// Unrecognised rarity text falls back to Common rather than failing.
		cardRarityString = cardRarityString.Replace(" ", string.Empty).ToLower();
		switch(cardRarityString)
		{
			case "common":
				return CardRarity.Common;
			case "uncommon":
				return CardRarity.Uncommon;
			case "rare":
				return CardRarity.Rare;
			case "megarare":
			case "mega rare":
				return CardRarity.MegaRare;
		}
		
		return CardRarity.Common;		
	}

	public static Series GetCardSeriesByString(string cardSeriesString)
	{
		// For example, "Dino Charge" becomes "dinocharge". Unmatched text returns None.
		cardSeriesString = cardSeriesString.Replace(" ", string.Empty).ToLower();
		switch(cardSeriesString)
		{
			case "dinocharge":
				return Series.DinoCharge;
			case "megaforce":
				return Series.Megaforce;
			case "mightymorphin":
				return Series.MightyMorphin;
			case "samurai":
				return Series.Samurai;
			case "supermegaforce":
				return Series.SuperMegaforce;
			case "villain":
				return Series.Villain;
			case "prop":
				return Series.Prop;
		}

		return Series.None;
	}
	
	public static void OwnAllCards()
	{
		foreach(var cp in _instance._cardPackList)
		{
			// Overwrites any earlier count with 4 and sends that value for every main-list card.
			cp.Count = 4;
			MainController.GameData.Player.UpdateCardCollection(cp.CardDefinition.Name, 4);
		}
	}

	public static List<CardPack> CloneCardPackList()
	{
		var list = new List<CardPack>();
		foreach(var cp in _instance._cardPackList)
		{
			// Each entry in the new list is a new CardPack built from the stored one. Callers can
			// change the list without touching the database's own list.
			list.Add(new CardPack(cp));
		}
		
		return list;
	}

	public static List<IReadOnlyCardDefinition> GetAllCardDefinitions()
	{
		return _instance._cardPackList.Select(pack => (IReadOnlyCardDefinition)pack.CardDefinition).ToList();
	}

	public static List<IReadOnlyCardDefinition> GetSeriesCardDefinitionsForRarity(Series series, CardRarity rarity)
	{
		// Rarity is parsed from each definition's text on every call, so definitions with unknown
		// rarity text are counted as Common.
		return GetAllCardDefinitions().Where(definition => definition.Series ==  series && rarity == CardDatabase.GetCardRarityByString(definition.RarityType)).ToList();
	}

	public static List<IReadOnlyCardDefinition> GetAllPlayerCollectableCards()
	{
		// Only definitions flagged as collectable by the player are kept, in catalogue order.
		return GetAllCardDefinitions().Where(definition => definition.IsPlayerCollectable).ToList();
	}

	public static CardDefinition GetCardDefinitionById(int cardId)
	{
		var cpack = _instance._cardPackList.FirstOrDefault(c => c.CardDefinition.Id == cardId);
		return cpack == null ? null : cpack.CardDefinition;
	}
	
	public static CardDefinition GetCardDefinitionByName(string name)
	{
		var cpack = _instance._cardPackList.FirstOrDefault(c => c.CardDefinition.Name.Equals(name));		
		return cpack == null ? null : cpack.CardDefinition;
	}

	public static List<CardDefinition> FindCardDefinitionByPredicate(Func<CardDefinition, bool> predicate)
	{
		var allDefinitions = _instance._cardPackList.Select(pack => pack.CardDefinition);
		return allDefinitions.Where(predicate).ToList();
	}

	public static GameCard GetCardById(int cardId)
	{
		var definition = GetCardDefinitionById(cardId);
		return definition == null ? null : GameCard.CardWithDefinition(definition);
	}
	
	public static GameCard GetCardByName(string name)
	{
		var definition = GetCardDefinitionByName(name);
		if (definition == null)
		{
			// If the exact name is not found, a second lookup tries the name with "?" added, so
			// "Foo" also finds "Foo?".
			name += "?";
			definition = GetCardDefinitionByName(name);
		}
		return definition == null ? null : GameCard.CardWithDefinition(definition);
	}

	public static Series GetSeriesByName(string cardName)
	{		
		var result = Series.None;
		var definition = GetCardDefinitionByName(cardName);
		if (definition != null)
		{
			result = definition.Series;
		}
		
		return result;
	}
	
	public static List<GameCard> CreatePlayerDeck(IReadOnlyCardDeck deck, bool shuffle)
	{
		var result = new List<GameCard>();
		// A missing card is logged and skipped, so the deck can come back shorter than the list of
		// names.
		foreach (var name in deck.GetCardNames())
		{
			var card = GetCardByName(name);
			if (card == null)
			{
				GameLogger.LogError("Card with name " + name + " was not found!!!");
				continue;
			}
			result.Add(card);
		}
		if(shuffle)GameTools.Shuffle(result, 5, false);
		return result;
	}

	public static CardDefinition CardDefinitionForName(string name)
	{
		var findDef = _instance._cardPackList.FirstOrDefault(cp => cp.CardDefinition.Name.Equals(name));
		// This is the only lookup that also falls back to the extra list. It returns a new
		// CardDefinition built from the match, not the stored object.
		if (findDef != null) return new CardDefinition(findDef.CardDefinition);

		findDef = _instance._extraCardPackList.FirstOrDefault(cp => cp.CardDefinition.Name.Equals(name));
		if (findDef != null) return new CardDefinition(findDef.CardDefinition);

		return null;
	}

	public static CardDefinition DragonCardForFaction(Series faction)
	{
		// The faction's dragon is the card of its series named as a dragon.
		var dragonNames = CardNamesWith(definition => definition.Series == faction && definition.Name.Contains("Dragon"));
		// The first match in catalogue order wins. With no match the method returns null.
		var name = dragonNames.Count > 0 ? dragonNames[0] : string.Empty;
		if (!string.IsNullOrEmpty(name)) return CardDefinitionForName(name);

		return null;
	}
	
	public static List<string> CardNamesWith(Func<CardDefinition, bool> predicate)
	{
		var filteredCards = _instance._cardPackList.Select(cp => cp.CardDefinition).Where(predicate).ToList();
		return filteredCards.Select(c => c.Name).ToList();
	}

	public static CardType GetCardType(string cardName)
	{
		var card = GetCardDefinitionByName(cardName);
		// A missing name gives Unknown. Otherwise the type is parsed from the definition's type
		// text.
		return card == null ? CardType.Unknown : GetCardTypeByString(card.CardTypeName);
	}
}
