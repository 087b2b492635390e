/*
 * Holds one player's saved profile: gold, level, ELO rating, owned cards, decks, story progress,
 * and the counters and flags behind achievements. Increase* methods bump a counter and then call a
 * private Check* method, which sets an achievement flag and reports it to GameManager.
 * LoadFromHashtable fills the profile from a legacy hashtable into CompletedMissions and
 * StarsCountForBattle. UpgradeToNewVersion then moves that data into StoriesProgress and empties
 * both lists. Gold changed through UpdateGoldBy notifies callbacks registered with
 * AddGoldListener, and VersionValueCount grows with gold changes, level-ups, PvP results, campaign
 * losses and deck page purchases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class StoredPlayer
{
    /// <summary>
    /// Starting gold, applied by ConfigureAsFirstEverPlayer.
    /// </summary>
    private const int GoldStartAmount = 0;

    /// <summary>
    /// Whole days that must pass after LastRateAskDate before ShouldDisplayRatePopup clears
    /// AlreadyAskedToday.
    /// </summary>
    private const int RateAskDaysThreshold = 2;

    /// <summary>
    /// Key in FeaturesAdded under which the deck page count is stored as a boxed int;
    /// CountOfDeckPages reads it and AddPurchasedDeckPage writes it.
    /// </summary>
    private const string DeckPagesPurchasedKey = "DeckPagesPurchased";

	private bool _isNewBattleWon;

    /// <summary>
    /// Callbacks that receive the new gold total after each non-zero UpdateGoldBy. Being a List, it
    /// keeps duplicates, so a callback added twice is called twice.
    /// </summary>
    private readonly List<System.Action<int>> _goldUpdateListeners = new List<System.Action<int>>();

    /// <summary>
    /// Every collection is created empty so the methods below can search and add without null
    /// checks. DinoSteelCounter and MonsterExtinctUseCount are not set here and start at the int
    /// default of 0.
    /// </summary>
    public StoredPlayer()
    {
		// -1 means no multiplayer opponent is pending; UpdateRatingIfNeed does nothing while the
		// value is negative.
		MultiplayerOpponentRank = -1;
        EloRating = new MLRankELO();

        PlayerIdentifier = string.Empty;

        HaveRatedGame = false;
        // Starts true; ShouldDisplayRatePopup sets it to false only once RateAskDaysThreshold days
        // have passed since LastRateAskDate.
        AlreadyAskedToday = true;

        // A 1970 timestamp puts the last ask far in the past, so the first ShouldDisplayRatePopup
        // check after construction clears AlreadyAskedToday.
        var zeroDate = new DateTime(1970, 1, 1);
        LastRateAskDate = zeroDate.ToLocalTime().ToString("G");

        CutScenesProgress = new CutScenesProgress();
        StoriesProgress = new StoriesProgress();

        SpecialUnlockWinsPvE = new List<CustomPair<Series, int>>();
        SpecialUnlockWinsPvP = new List<CustomPair<Series, int>>();
        SpecialsUnlocked = new List<string>();

        PopTipsShown = new List<CustomPair<string, object>>();
        FeaturesAdded = new List<CustomPair<string, object>>();

        // These two lists only hold legacy data from LoadFromHashtable until UpgradeToNewVersion
        // moves it into StoriesProgress.
        CompletedMissions = new List<CustomPair<int, List<bool>>>();
        StarsCountForBattle = new List<CustomPair<int, List<CustomPair<int, int>>>>();

        PurchaseHistory = new List<object>();

        CardCollection = new List<CustomPair<string, int>>();
        PlayerDecks = new List<CardDeck>();

        WinsCounterWith24SeriesCards = new List<CustomPair<Series, int>>();
        PlayedCardsCounter = new List<CustomPair<CardType, int>>();

        PowerFromCardsCounter = 0;
        WinsWithGreenRanger = 0;
        MorphCounter = 0;

        // Runs last and sets level 1, the starting gold and VersionValueCount 1.
        ConfigureAsFirstEverPlayer();
    }

    public string PlayerIdentifier { get; set; }

    public string PlayerName { get; set; }

	/// <summary>
	/// Read from EloRating on every access, so it follows the rating as soon as that changes.
	/// </summary>
	public int PlayerRank { get { return (int)EloRating.CurrentRating; } }

    public int AgeRecorded { get; set; }

    public int PlayerLevel { get; set; }

    public int Gold { get; private set; }

    /// <summary>
    /// Battle 0 of campaign 0 in story 0.
    /// </summary>
    public bool IsTutorialWon
    {
        get { return GetBattleState(0, 0, 0); }
    }

    public bool HaveRatedGame { get; set; }

    public bool AlreadyAskedToday { get; set; }

    public string LastRateAskDate { get; set; }
    public bool IsNewBattleWon
    {
        get { return _isNewBattleWon; }
        set { _isNewBattleWon = value; }
    }

    /// <summary>
    /// Position in PlayerDecks. SelectedDeck returns null when it is out of range.
    /// LoadFromHashtable sets it before sorting the decks, so it indexes the sorted list.
    /// </summary>
    public int SelectedDeckIndex { get; set; }

    // Get the selected deck
    public CardDeck SelectedDeck
    {
        // Reading this property can change data: a deck over the limit comes back empty. For
        // example, a selected deck with 41 cards is returned with 0 cards.
        get
        {
            if (this.SelectedDeckIndex < 0 || this.SelectedDeckIndex >= this.PlayerDecks.Count)
            {
                return null;
            }

            // A deck holding more than 40 cards is cleared.
            if (this.PlayerDecks[this.SelectedDeckIndex].Count > 40)
            {
                this.PlayerDecks[this.SelectedDeckIndex].Clear();
            }

            return this.PlayerDecks[this.SelectedDeckIndex];
        }
    }

    /// <summary>
    /// True only when battles 0 and 1 of story 0, campaign 0 are both won.
    /// </summary>
    public bool IsFirstTwoMissionsCompleted
    {
        get { return GetBattleState(0, 0, 0) && GetBattleState(0, 0, 1); }
    }

    public CutScenesProgress CutScenesProgress { get; private set; }

    public StoriesProgress StoriesProgress { get; private set; }

    public MLRankELO EloRating { get; private set; }

    // Missions completed states collection
    public List<CustomPair<int, List<bool>>> CompletedMissions { get; private set; }

    /// <summary>
    /// Legacy star data: for each 0-based campaign index, a list of (0-based battle index, star
    /// count) pairs.
    /// </summary>
    public List<CustomPair<int, List<CustomPair<int, int>>>> StarsCountForBattle { get; private set; }

    /// <summary>
    /// Starts at 1. It grows by the absolute gold change, by 1 per PvP win, level-up, PvP loss or
    /// campaign loss, and by 1000 per deck page purchase.
    /// </summary>
    public uint VersionValueCount { get; set; }


    /// <summary>
    /// Entries are the dictionaries passed to AddPurchaseDetails, stored as object.
    /// </summary>
    public List<object> PurchaseHistory { get; private set; }

    /// <summary>
    /// Data about Small/Medium/Large wins for PvP for Unlock Special cards
    /// </summary>
    public List<CustomPair<Series, int>> SpecialUnlockWinsPvP { get; private set; }

    /// <summary>
    /// Data about Small/Medium/Large wins for PvE for Unlock Special cards
    /// </summary>
    public List<CustomPair<Series, int>> SpecialUnlockWinsPvE { get; private set; }

    /// <summary>
    /// Card names that SpecialCardIsLocked treats as unlocked; this class only reads the list.
    /// </summary>
    public List<string> SpecialsUnlocked { get; private set; }

    public List<CustomPair<string, object>> PopTipsShown { get; private set; }
    /// <summary>
    /// FeaturesAdded holds the deck page count under DeckPagesPurchasedKey.
    /// </summary>
    public List<CustomPair<string, object>> FeaturesAdded { get; private set; }

    // Player cards variants collection
    public List<CustomPair<string, int>> CardCollection { get; private set; }

    // Player decks collection
    public List<CardDeck> PlayerDecks { get; private set; }

    /// <summary>
    /// Cards type counters
    /// </summary>
    public List<CustomPair<CardType, int>> PlayedCardsCounter { get; private set; }

    /// <summary>
    /// Power form card for achievement
    /// </summary>
    public int PowerFromCardsCounter { get; private set; }

    /// <summary>
    /// Counters Win with 24 or more card from one series for achievement
    /// </summary>
    public List<CustomPair<Series, int>> WinsCounterWith24SeriesCards { get; private set; }

    /// <summary>
    /// Counters Win with Green Ranger on the field for achievement
    /// </summary>
    public int WinsWithGreenRanger { get; private set; }

    /// <summary>
    /// Counters Morph for achievement
    /// </summary>
    public int MorphCounter { get; private set; }

    /// <summary>
    /// Counters win with 20+ life for achievement
    /// </summary>
    public int DinoSteelCounter { get; private set; }

    /// <summary>
    /// Counters Monster Extinct use for achievement
    /// </summary>
    public int MonsterExtinctUseCount { get; private set; }

	/// <summary>
	/// Rank of the current multiplayer opponent, or -1 when none is pending; UpdateRatingIfNeed
	/// consumes it.
	/// </summary>
	public int MultiplayerOpponentRank {get; private set;}

    #region Achievements

    /// <summary>
    /// Each flag is set true at most once by the Check* methods or UnlockStoriesAchievements and is
    /// never cleared in this class. Those methods test the flag first, so GameManager is asked to
    /// unlock each achievement once.
    /// </summary>
    public bool Achievement_Hi_Tech { get; private set; }
    public bool Achievement_Ultra_Hi_Tech { get; private set; }
    public bool Achievement_On_The_Edge { get; private set; }
    public bool Achievement_Over_The_Edge { get; private set; }
    public bool Achievement_Megazord_Master { get; private set; }
    public bool Achievement_Megazord_Mega_Master { get; private set; }
    public bool Achievement_Morphin_Power { get; private set; }
    public bool Achievement_Mighty_Morphin_Power { get; private set; }
    public bool Achievement_Dino_Steel { get; private set; }
    public bool Achievement_Monster_Extinction { get; private set; }
    public bool Achievement_Power_Surge { get; private set; }
    public bool Achievement_Mega_Power_Surge { get; private set; }
    public bool Achievement_Go_Power_Rangers { get; private set; }
    public bool Achievement_Go_Go_Power_Rangers { get; private set; }
    public bool Achievement_Super_Samurai { get; private set; }
    public bool Achievement_Supreme_Samurai { get; private set; }
    public bool Achievement_Mega_Force_10 { get; private set; }
    public bool Achievement_Mega_Force_100 { get; private set; }
    public bool Achievement_Super_Mega_Force_10 { get; private set; }
    public bool Achievement_Super_Mega_Force_100 { get; private set; }
    public bool Achievement_Dino_Charged { get; private set; }
    public bool Achievement_Dino_Supercharged { get; private set; }
    public bool Achievement_The_Green_Ranger_Rises { get; private set; }
    public bool Achievement_The_Green_Ranger_Legend { get; private set; }
    public bool Achievement_Power_Rangers_Unite { get; private set; }
    public bool Achievement_Samurai_Rangers_Unite { get; private set; }
    public bool Achievement_Megaforce_Rangers_Unite { get; private set; }
    public bool Achievement_SuperMegaforce_Rangers_Unite { get; private set; }
    public bool Achievement_All_Stars_From_The_Shadows { get; private set; }
    public bool Achievement_All_Stars_Overload { get; private set; }
    public bool Achievement_All_Stars_Lunar_Eclipse { get; private set; }
    public bool Achievement_All_Stars_Warped { get; private set; }

    #endregion

    /// <summary>
    /// Moves legacy mission and star data into StoriesProgress, then empties the source lists. A
    /// second call finds both lists empty and changes nothing.
    /// </summary>
    public void UpgradeToNewVersion()
    {
        bool cutscenesResetNeeded = false;

        if (CompletedMissions.Count > 0)
        {
            cutscenesResetNeeded = true;
            // Fill first, then clear; clearing first would lose the legacy data before
            // StoriesProgress receives it.
            StoriesProgress.FillBattlesState(CompletedMissions);
            CompletedMissions.Clear();
        }

        if (StarsCountForBattle.Count > 0)
        {
            cutscenesResetNeeded = true;
            StoriesProgress.FillStarsCount(StarsCountForBattle);
            StarsCountForBattle.Clear();
        }

        if (cutscenesResetNeeded)
        {
            // Cutscene progress is reset only when legacy data was actually moved.
            CutScenesProgress.ResetAll();
        }
    }

    /// <summary>
    /// The same generated id becomes both the identifier and the display name.
    /// </summary>
    public void GenerateUniquePlayerIdentifier()
    {
        string generatedId = GameTools.GenerateId();
        PlayerIdentifier = generatedId;
        PlayerName = generatedId;
    }

    /// <summary>
    /// Returns true at most once per ask window. Example: the last ask was three days ago, so
    /// AlreadyAskedToday is cleared; if the game is not rated yet and battle 4 of story 0, campaign
    /// 0 is won, the ask is stamped with the current time and true is returned.
    /// </summary>
    public bool ShouldDisplayRatePopup()
    {
        var current = DateTime.Now.ToLocalTime();
        // LastRateAskDate is written with the "G" format and parsed with the current culture; one
        // written under another culture does not parse and counts as long ago.
        DateTime lastTime;
        DateTime.TryParse(LastRateAskDate, out lastTime);
        // TimeSpan.Days counts whole days only, so a gap of 47 hours gives 1 and stays below the
        // threshold of 2.
        if ((current - lastTime).Days >= RateAskDaysThreshold)
        {
            AlreadyAskedToday = false;
        }

        if (!HaveRatedGame && GetBattleState(0, 0, 4) && AlreadyAskedToday == false)
        {
            AlreadyAskedToday = true;
            // Stamped in the same "G" format that TryParse reads back above.
            LastRateAskDate = current.ToString("G");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Configure this instance of Stored Player as first time player
    /// </summary>
    public StoredPlayer ConfigureAsFirstEverPlayer()
    {
        // Resets only level, gold and VersionValueCount; collections and progress are left
        // untouched. Returns this so calls can be chained.
        PlayerLevel = 1;
        Gold = GoldStartAmount;

        VersionValueCount = 1;

        return this;
    }

    /// <summary>
    /// Linear search by card name. Returns the count of the first matching entry, or 0 when the
    /// card is not listed.
    /// </summary>
    public int OwnedForCard(string cardName)
    {
        var card = CardCollection.FirstOrDefault(customPair => customPair.Key.Equals(cardName));
        if (card != null)
        {
            return card.Value;
        }
        return 0;
    }

    #region Stuff For Parsing  
    /// <summary>
    /// Returns def, and logs, when the table is null or lacks the key. When the key exists the
    /// stored value is unboxed to T, so a stored type other than T (for example a long read as int)
    /// throws InvalidCastException.
    /// </summary>
    T getValueIfExist<T>(System.Collections.Hashtable table, string key, T def)
    {
        if (table != null && table.ContainsKey(key))
            return (T)table[key];
        else
        {
            GameLogger.Log("hash not contains the key:" + key);
            return def;
        }
    }

    /// <summary>
    /// Reads the Player, CardCollection and Decks sections. A missing part (campaign status, ELO,
    /// cards or decks) is logged, sets the result to false and does not stop the load, so true
    /// means all four were present. PlayerIdentifier is always freshly generated, not read.
    /// </summary>
    public bool LoadFromHashtable(System.Collections.Hashtable lefacyProfile)
    {
        bool status = true;

        var player = this;

        // A missing section comes back as null; getValueIfExist then returns its defaults for
        // every value read from that section.
        var jPlayerData = (this.getValueIfExist<System.Collections.Hashtable>(lefacyProfile, "Player", null));
        var jCardCllData = (this.getValueIfExist<System.Collections.Hashtable>(lefacyProfile, "CardCollection", null));
        var jDecksData = (this.getValueIfExist<System.Collections.Hashtable>(lefacyProfile, "Decks", null));

        // Defaults when missing: name "Player1", level 1, gold 0, deck index 0.
        player.PlayerName = (this.getValueIfExist<string>(jPlayerData, "playerName", "Player1"));
        player.PlayerIdentifier = GameTools.GenerateId();
        player.PlayerLevel = (this.getValueIfExist<int>(jPlayerData, "playerLevel", 1));
        player.Gold = (this.getValueIfExist<int>(jPlayerData, "gold", 0));
        player.SelectedDeckIndex = (this.getValueIfExist<int>(jPlayerData, "activeDeckPosition", 0));

        {
            // Campaign status is nested inside the Player section, so a missing Player section
            // also fails this part.
            var jCampainStatus = this.getValueIfExist<System.Collections.Hashtable>(jPlayerData, "campaignStatus", null);
            var completedMissions = player.CompletedMissions;
            var starsCountMissions = player.StarsCountForBattle;
            if (jCampainStatus != null)
            {
                GameLogger.Log("LoadOldUserData: reading campaign status");
                completedMissions.Clear();
                starsCountMissions.Clear();
                foreach (System.Collections.DictionaryEntry campaign in jCampainStatus)
                {
                    string campaignKey = campaign.Key.ToString();
                    int campaignIndex = -1;
                    // The key must be longer than "Campaign" and end in a number; only the length
                    // is checked, not the prefix text. "Campaign3" gives 3. A key too short keeps
                    // -1, and a failed TryParse sets 0; the check below skips both.
                    if (campaignKey.Length <= "Campaign".Length || !int.TryParse(campaignKey.Substring("Campaign".Length), out campaignIndex))
                    {
                        GameLogger.Log("LoadOldUserData: unable to parse campaign :" + campaignKey);
                    }
                    // Campaign numbers are 1-based; 0 and negative values are not loaded.
                    if (campaignIndex > 0)
                    {
                        System.Collections.Hashtable missions = (System.Collections.Hashtable)campaign.Value;
                        // Mission keys are 1-based and index these arrays at number minus one, so
                        // each mission number must lie between 1 and the mission count of its
                        // campaign.
                        bool[] missionsState = new bool[missions.Count];
                        CustomPair<int, int>[] starsCount = new CustomPair<int, int>[missions.Count];
                        foreach (System.Collections.DictionaryEntry mission in missions)
                        {
                            int missionIndex = -1;
                            // A mission key that is not a number, or is 0 or below, is skipped,
                            // leaving its slot false in the state array and null in the star
                            // array.
                            if (!int.TryParse(mission.Key.ToString(), out missionIndex))
                            {

                            }
                            else if (missionIndex > 0)
                            {
                                int starCount = (this.getValueIfExist<int>((System.Collections.Hashtable)mission.Value, "starCount", 0));
                                var cp = new CustomPair<int, int>();
                                cp.Key = missionIndex - 1;
                                cp.Value = starCount;
                                starsCount[missionIndex - 1] = cp;
                                // A mission counts as completed when it has at least one star.
                                // Example: key "2" with starCount 2 stores the pair (1, 2) and
                                // sets slot 1 to true.
                                missionsState[missionIndex - 1] = starCount > 0;
                            }
                        }

                        var campaignMissions = new CustomPair<int, List<bool>>();
                        // Stored with a 0-based campaign index, matching the 0-based mission
                        // indexes.
                        campaignMissions.Key = campaignIndex - 1;
                        campaignMissions.Value = missionsState.ToList();

                        var campaignStars = new CustomPair<int, List<CustomPair<int, int>>>();
                        campaignStars.Key = campaignIndex - 1;
                        // Null slots are dropped here, while missionsState keeps every slot. The
                        // star list can therefore be shorter than the mission list, which is why
                        // each star pair carries its own battle index.
                        campaignStars.Value = starsCount.ToList().FindAll(s => (null != s));

                        completedMissions.Add(campaignMissions);
                        starsCountMissions.Add(campaignStars);
                    }

                }
            }
            else
            {
                GameLogger.Log("LoadOldUserData:Missing campaginStatus");
                status = false;
            }
        }
        // ELO values are stored as strings and parsed as decimals.
        var jRankELO = this.getValueIfExist<System.Collections.Hashtable>(jPlayerData, "rankELO", null);
        if (jRankELO != null)
        {
            GameLogger.Log("LoadOldUserData: reading elo rating");
            decimal wins = new decimal(0), losses = new decimal(0), ratings = new decimal(1000);
            if (!decimal.TryParse(this.getValueIfExist<string>(jRankELO, "wins", "0"), out wins))
            {
                GameLogger.Log("LoadOldUserData: Unable to Parse wins");
            }
            if (!decimal.TryParse(this.getValueIfExist<string>(jRankELO, "losses", "0"), out losses))
            {
                GameLogger.Log("LoadOldUserData: Unable to Parse losses");
            }
            // The "1000" default applies only when the key is missing. A present but unparsable
            // value makes TryParse set ratings to 0, not 1000; the same holds for wins and losses.
            if (!decimal.TryParse(this.getValueIfExist<string>(jRankELO, "sumOfOpponentsRatings", "1000"), out ratings))
            {
                GameLogger.Log("LoadOldUserData: Unable to Parse sumOfOpponentsRatings");
            }
            // Replaces the rating object created in the constructor.
            player.EloRating = new MLRankELO(wins, losses, ratings);
        }
        else
        {
            GameLogger.Log("LoadOldUserData:Missing ELO");
            status = false;
        }

        // Cards are grouped by series in the legacy data; the grouping is dropped and all entries
        // go into one list. A card name listed under two series gives two entries, and
        // OwnedForCard returns the first.
        if (jCardCllData != null)
        {
            GameLogger.Log("LoadOldUserData: reading cards collection");
            player.CardCollection.Clear();
            foreach (System.Collections.DictionaryEntry series in jCardCllData)
            {
                foreach (System.Collections.DictionaryEntry card in (System.Collections.Hashtable)series.Value)
                {
                    var pair = new CustomPair<string, int>();
                    pair.Key = card.Key.ToString();
                    // Each count must be stored as a boxed int; any other type throws here.
                    pair.Value = (System.Int32)card.Value;
                    player.CardCollection.Add(pair);
                }
            }
        }
        else
        {
            GameLogger.Log("LoadOldUserData:Missing Cards Collection Data");
            status = false;
        }

        if (jDecksData != null)
        {
            GameLogger.Log("LoadOldUserData: reading player decks");
            player.PlayerDecks.Clear();
            foreach (System.Collections.DictionaryEntry deck in jDecksData)
            {
                var jDeckData = (System.Collections.Hashtable)deck.Value;
                var plD = new CardDeck();
                // Position becomes DeckId, -1 when missing; the name defaults to empty.
                plD.DeckId = this.getValueIfExist<int>(jDeckData, "position", -1);
                plD.DeckName = this.getValueIfExist<string>(jDeckData, "name", string.Empty);

                var cardNames = this.getValueIfExist<System.Collections.ArrayList>(jDeckData, "cardNames", null);
                // Clearing first makes the deck hold only the cards from the legacy data.
                plD.Clear();
                if (cardNames != null)
                {
                    // Every element must be a string; the foreach cast throws on anything else.
                    foreach (string cardName in cardNames)
                    {
                        plD.AddCard(cardName);
                    }
                }
                GameLogger.Log("LoadOldUserData: Add Deck:" + plD.DeckId + " ," + plD.DeckName + ", " + plD.Count + " cards");
                player.PlayerDecks.Add(plD);
            }

            // Hashtable enumeration order is unspecified, so decks are sorted by DeckId to give
            // PlayerDecks a stable position order.
            player.PlayerDecks.Sort((deck1, deck2) => deck1.DeckId.CompareTo(deck2.DeckId));
        }
        else
        {
            GameLogger.Log("LoadOldUserData: Missing Decks Data");
            status = false;

        }
        return status;
    }//LoadFromHashtable
    #endregion
    /// <summary>
    /// Increase counter Win with 20+ life for dino steel achievement if need.
    /// </summary>
    public void IncreaseWinWith20OrMoreLife()
    {
        // Counter first, then the check, so the check sees the new total.
        DinoSteelCounter += 1;
        CheckDinoSteelCounter();
    }

    /// <summary>
    /// Increase counter Monster Extinct use for monster extinction achievement.
    /// </summary>
    public void IncreaseMonsterExtinctUseCount()
    {
        // Only bumps the counter; progress is reported when CheckMonsterExtinctUseCounter is
        // called.
        MonsterExtinctUseCount += 1;
    }

    public void IncreasePlayedCardCount(CardType type)
    {
        // Find CustomPair with key == cardType
        var typeCounter = PlayedCardsCounter.FirstOrDefault(pair => pair.Key == type);
        // The first play of a type creates the entry with value 1 and skips the check; thresholds
        // start at 100, so no unlock is missed.
        if (typeCounter != null)
        {
            // Update found CustomPair value += 1
            typeCounter.Value += 1;
            CheckPlayedCardsForType(type, typeCounter.Value);
        }
        else
        {
            // Add to Counter CustomPair<cardType, 1>
            PlayedCardsCounter.Add(new CustomPair<CardType, int> { Key = type, Value = 1 });
        }
    }

    /// <summary>
    /// Use when added power from Cards Action.
    /// </summary>
    /// <param name="amount">Amount power added</param>
    public void IncreasePowerFromCardsCounter(int amount)
    {
        // The amount is added as given, then both power thresholds are checked.
        PowerFromCardsCounter += amount;
        CheckPowerFromCard();
    }

    /// <summary>
    /// Use when our player do morph.
    /// </summary>
    public void IncreaseMorphCount()
    {
        MorphCounter += 1;
        CheckMorphCounter();
    }

    /// <summary>
    /// Use when our player won battle
    /// </summary>
    /// <param name="cardDeck">The played CardDeck</param>
    public void IncreaseWinAchievementsIfNeed(IReadOnlyCardDeck cardDeck)
    {
        // A null deck counts nothing.
        if (null == cardDeck)
        {
            return;
        }

        // If played deck have 24 or more cards from one series.
        var cardCountInSeries =
            cardDeck.GetCardNames().Count(s => CardDatabase.GetSeriesByName(s) == cardDeck.PrimarySeries);
        // At least 24 cards of the deck's primary series are required. Example: a 30-card deck
        // with 24 primary-series cards counts; one with 23 does not.
        if (cardCountInSeries < 24)
        {
            return;
        }

        // Update statistics for achievements
        var winsCounter =
            WinsCounterWith24SeriesCards.FirstOrDefault(pair => pair.Key == cardDeck.PrimarySeries);
        // The first qualifying win for a series creates the entry with 1 and skips the check.
        // CheckWinAchievements therefore runs from the second win on, so DinoCharge progress is
        // first reported with 2.
        if (winsCounter != null)
        {
            winsCounter.Value += 1;
            CheckWinAchievements(cardDeck.PrimarySeries, winsCounter.Value);
        }
        else
        {
            WinsCounterWith24SeriesCards.Add(new CustomPair<Series, int>
                { Key = cardDeck.PrimarySeries, Value = 1 });
        }
    }

    /// <summary>
    /// Increase counter Win with Green Ranger on the field for achievement if need.
    /// </summary>
    /// <param name="cardsOnBoard">Cards what was on the board at the end of the battle</param>
    public void IncreaseWinWithGreenRangerAchievementIfNeed(IEnumerable<GameCard> cardsOnBoard)
    {
        // Is player have Green Ranger on field.
        var haveGreenRanger = cardsOnBoard.Any(card => card.Name.Contains("Green"));
        if (haveGreenRanger)
        {
            WinsWithGreenRanger += 1;
            CheckWinWithGreenRanger();
        }
    }

    /// <summary>
    /// Sets the owned count rather than adding to it. The series completion check runs after every
    /// update, including a count of 0.
    /// </summary>
    public void UpdateCardCollection(string cardName, int count)
    {
        var card = CardCollection.FirstOrDefault(pair => pair.Key.Equals(cardName));
        if (card != null)
            card.Value = count;
        else
            CardCollection.Add(new CustomPair<string, int> { Key = cardName, Value = count });

        CheckForOwnAllDifferentCards(cardName);
    }

    public void UpdateGoldBy(int change)
    {
        // Zero gives no sound, no version change and no notification.
        if (change == 0)
        {
            return;
        }

        AudioController.Instance.PlaySound("Coins");
        Gold += change;

        // Adding absolute value change
        VersionValueCount += (uint)Mathf.Abs(change);

        // Listeners run in registration order with the new total; null entries are skipped. A
        // listener must not add or remove listeners during this loop, because changing a List
        // while enumerating it throws InvalidOperationException.
        foreach (var listener in _goldUpdateListeners)
        {
            if (listener != null)
            {
                listener(Gold);
            }
        }
    }

    public void AddGoldListener(System.Action<int> listener)
    {
        _goldUpdateListeners.Add(listener);
    }

    public void RemoveGoldListener(System.Action<int> listener)
    {
        // Removes only the first matching entry; a callback added twice stays registered once.
        _goldUpdateListeners.Remove(listener);
    }

    /// <summary>
    /// Counts PvP wins per faction in SpecialUnlockWinsPvP, creating the entry with 1 on the first
    /// win.
    /// </summary>
    public void IncreasePvPVictoryForFaction(Series faction)
    {
        if (SpecialUnlockWinsPvP.Any(pair => pair.Key == faction))
        {
            SpecialUnlockWinsPvP.First(pair => pair.Key == faction).Value++;
        }
        else
        {
            SpecialUnlockWinsPvP.Add(new CustomPair<Series, int> { Key = faction, Value = 1 });
        }

        VersionValueCount += 1;
    }

    public void IncreaseCampainVictoryForFaction(Series faction)
    {
    }

    /// <summary>
    /// Campaign counterpart of IncreasePvPVictoryForFaction. It writes SpecialUnlockWinsPvE and
    /// leaves VersionValueCount unchanged.
    /// </summary>
    public void IncreaseCampainVictoryByFaction(Series faction)
    {
        if (SpecialUnlockWinsPvE.Any(pair => pair.Key == faction))
        {
            SpecialUnlockWinsPvE.First(pair => pair.Key == faction).Value++;
        }
        else
        {
            SpecialUnlockWinsPvE.Add(new CustomPair<Series, int> { Key = faction, Value = 1 });
        }
    }

    public void IncreaseCampainLevel()
    {
        PlayerLevel++;
        VersionValueCount += 1;
    }

    /// <summary>
    /// Only raises VersionValueCount; no loss count is kept here.
    /// </summary>
    public void IncreasePvPLosses()
    {
        VersionValueCount += 1;
    }

    public void IncreaseCampainLosses()
    {
        VersionValueCount += 1;
    }

    public void AddPurchaseDetails(Dictionary<string, object> details)
    {
        PurchaseHistory.Add(details);
    }
    /// <summary>
    /// Must be called before the battle so UpdateRatingIfNeed has an opponent to rate against.
    /// </summary>
    public void SetMultiplayerOpponentRank(int opponentRank)
    {
        this.MultiplayerOpponentRank = opponentRank;
    }
    public void ResetMultiplayerBattleData()
    {
        this.MultiplayerOpponentRank = -1;
    }

    /// <summary>
    /// Records a loss against the stored opponent rank, then resets it to -1, so a repeat call does
    /// nothing until a new rank is set. A rank of 0 is still processed.
    /// </summary>
    public void UpdateRatingIfNeed()
    {
        if (this.MultiplayerOpponentRank < 0)
        {
            return;
        }

		EloRating.AddLossWithOpponentRating(this.MultiplayerOpponentRank);
        this.ResetMultiplayerBattleData();
    }

    /// <summary>
    /// The methods in this block pass straight through to StoriesProgress with the same story,
    /// campaign and battle indexes.
    /// </summary>
    public void SetBattleState(int storyId, int campaignId, int battleId, bool state, int stars)
    {
        StoriesProgress.SetBattleState(storyId, campaignId, battleId, state, stars);
    }

    public bool GetBattleState(int storyId, int campaignId, int battleId)
    {
        return StoriesProgress.GetBattleState(storyId, campaignId, battleId);
    }

    public int GetIndexOfFirstUncompletedBattle(int storyId, int campaignId)
    {
        return StoriesProgress.GetIndexOfFirstUncompletedBattle(storyId, campaignId);
    }

    public int GetStarsNumberForBattle(int storyId, int campaignId, int battleId)
    {
        return StoriesProgress.GetStarsNumberForBattle(storyId, campaignId, battleId);
    }

    public void ReportMissionStars()
    {
        // Total stars across all stories, logged and then sent to GameManager with false as the
        // second argument.
        int allStars = StoriesProgress.GetAllStars();
        GameLogger.Log("Before reporting Mission Stars " + allStars);
        GameManager.Instance.ReportMissionStars(allStars, false);
    }

    /// <summary>
    /// Applies only to story 0, and only when the campaign holds the maximum stars. Campaigns 0 to
    /// 3 grant 100, 150, 150 and 200 gold through UpdateGoldBy, so listeners and VersionValueCount
    /// update too. Other campaign ids do nothing, and each flag blocks a second reward.
    /// </summary>
    public void UnlockStoriesAchievements(int storyId, int campaignId)
    {
        if (IsMaxStarsForCampaign(storyId, campaignId) && storyId == 0)
        {
            string achiv = string.Empty;
            bool shouldUpdate = false;

            switch (campaignId)
            {
                case 0:
                    if (!Achievement_All_Stars_From_The_Shadows)
                    {
                        achiv = GameManager.Instance.All_Stars_From_The_Shadows;
                        UpdateGoldBy(100);
                        shouldUpdate = true;
                        Achievement_All_Stars_From_The_Shadows = true;
                    }
                    break;
                case 1:
                    if (!Achievement_All_Stars_Overload)
                    {
                        achiv = GameManager.Instance.All_Stars_Overload;
                        UpdateGoldBy(150);
                        shouldUpdate = true;
                        Achievement_All_Stars_Overload = true;
                    }
                    break;
                case 2:
                    if (!Achievement_All_Stars_Lunar_Eclipse)
                    {
                        achiv = GameManager.Instance.All_Stars_Lunar_Eclipse;
                        UpdateGoldBy(150);
                        shouldUpdate = true;
                        Achievement_All_Stars_Lunar_Eclipse = true;
                    }
                    break;
                case 3:
                    if (!Achievement_All_Stars_Warped)
                    {
                        achiv = GameManager.Instance.All_Stars_Warped;
                        UpdateGoldBy(200);
                        shouldUpdate = true;
                        Achievement_All_Stars_Warped = true;
                    }
                    break;
            }

            if (shouldUpdate)
            {
                GameManager.Instance.UnlockAchievement(achiv);
            }
        }
    }

    private bool IsMaxStarsForCampaign(int storyId, int campaignId)
    {
        // Three stars per battle. Example: 5 battles give a maximum of 15, and only exactly 15
        // qualifies.
        int max = ConfigsReader.Instance.StoriesData.GetBattlesCount(storyId, campaignId) * 3;
        int stars = StoriesProgress.GetAllStarsForCampaign(storyId, campaignId);
        return stars == max;
    }

    #region Achievements Private Methods

    /// <summary>
    /// The first tier unlocks for counts from 100 to 499, the second at 500 or more. Example: 100
    /// unlocks tier one, 101 to 499 do nothing, 500 unlocks tier two. Card types other than Gear,
    /// Edge and MegaZord are ignored.
    /// </summary>
    private void CheckPlayedCardsForType(CardType cardType, int count)
    {
        // Is change is enough for achievement {Game/Score/Hi-Tech/Ultra-Hi-Tech}
        switch (cardType)
        {
            case CardType.Gear:
                if (!Achievement_Hi_Tech && count >= 100
                    && count < 500)
                {
                    Achievement_Hi_Tech = true;
                    GameLogger.Log ("Achievement_Hi_Tech now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Hi_Tech);
                }
                else if (!Achievement_Ultra_Hi_Tech && count >= 500)
                {
                    Achievement_Ultra_Hi_Tech = true;
                    GameLogger.Log ("Achievement_Ultra_Hi_Tech now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Ultra_Hi_Tech);
                }
                break;
            case CardType.Edge:
                if (!Achievement_On_The_Edge && count >= 100
                    && count < 500)
                {
                    Achievement_On_The_Edge = true;
                    GameLogger.Log ("Achievement_On_The_Edge now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.On_The_Edge);
                }
                else if (!Achievement_Over_The_Edge && count >= 500)
                {
                    Achievement_Over_The_Edge = true;
                    GameLogger.Log ("Achievement_Over_The_Edge now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Over_The_Edge);
                }
                break;
            case CardType.MegaZord:
                if (!Achievement_Megazord_Master && count >= 100
                    && count < 500)
                {
                    Achievement_Megazord_Master = true;
                    GameLogger.Log ("Achievement_Megazord_Master now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Megazord_Master);
                }
                else if (!Achievement_Megazord_Mega_Master && count >= 500)
                {
                    Achievement_Megazord_Mega_Master = true;
                    GameLogger.Log ("Achievement_Megazord_Mega_Master now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Megazord_Mega_Master);
                }
                break;
        }
    }

    /// <summary>
    /// The first tier has no upper bound, and the else-if lets only one tier unlock per call.
    /// Example: a counter jumping from 0 to 600 unlocks Power Surge now and Mega Power Surge on the
    /// next call.
    /// </summary>
    private void CheckPowerFromCard()
    {
        // Is power from Cards is enough for achievement { Game/Play/Power Surge, Mega Power Surge }
        if (!Achievement_Power_Surge && PowerFromCardsCounter >= 100)
        {
            Achievement_Power_Surge = true;
            GameLogger.Log ("Achievement_Power_Surge now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.Power_Surge);
        }
        else if (!Achievement_Mega_Power_Surge && PowerFromCardsCounter >= 500)
        {
            Achievement_Mega_Power_Surge = true;
            GameLogger.Log ("Achievement_Mega_Power_Surge now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.Mega_Power_Surge);
        }
    }

    /// <summary>
    /// The counter grows by 1, so it reaches 100 before 500 and each tier unlocks on the call that
    /// crosses it.
    /// </summary>
    private void CheckMorphCounter()
    {
        // Is count of morphs is enough for achievement { Game/Play/Morphin Power, Mighty Morphin Power }
        if (!Achievement_Morphin_Power && MorphCounter >= 100)
        {
            Achievement_Morphin_Power = true;
            GameLogger.Log ("Achievement_Morphin_Power now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.Morphin_Power);
        }
        else if (!Achievement_Mighty_Morphin_Power && MorphCounter >= 500)
        {
            Achievement_Mighty_Morphin_Power = true;
            GameLogger.Log ("Achievement_Mighty_Morphin_Power now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.Mighty_Morphin_Power);
        }
    }

    /// <summary>
    /// Most series unlock at 10 and 100 wins. DinoCharge instead reports progress: a count of 7
    /// sends (Dino_Charged, 7, 10), and 10 sets the flag. Counts 11 to 100 then feed
    /// Dino_Supercharged, which sets its flag at 100.
    /// </summary>
    private void CheckWinAchievements(Series series, int count)
    {
        switch (series)
        {
            case Series.MightyMorphin:
                if (!Achievement_Go_Power_Rangers && count >= 10)
                {
                    Achievement_Go_Power_Rangers = true;
                    GameLogger.Log ("Achievement_Go_Power_Rangers now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Go_Power_Rangers);
                }
                else if (!Achievement_Go_Go_Power_Rangers && count >= 100)
                {
                    Achievement_Go_Go_Power_Rangers = true;
                    GameLogger.Log ("Achievement_Go_Go_Power_Rangers now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Go_Go_Power_Rangers);
                }
                break;
            case Series.Samurai:
                if (!Achievement_Super_Samurai && count >= 10)
                {
                    Achievement_Super_Samurai = true;
                    GameLogger.Log ("Achievement_Super_Samurai now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Super_Samurai);
                }
                else if (!Achievement_Supreme_Samurai && count >= 100)
                {
                    Achievement_Supreme_Samurai = true;
                    GameLogger.Log ("Achievement_Supreme_Samurai now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Supreme_Samurai);
                }
                break;
            case Series.Megaforce:
                if (!Achievement_Mega_Force_10 && count >= 10)
                {
                    Achievement_Mega_Force_10 = true;
                    GameLogger.Log ("Achievement_Mega_Force_10 now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Mega_Force_10);
                }
                else if (!Achievement_Mega_Force_100 && count >= 100)
                {
                    Achievement_Mega_Force_100 = true;
                    GameLogger.Log ("Achievement_Mega_Force_100 now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Mega_Force_100);
                }
                break;
            case Series.SuperMegaforce:
                if (!Achievement_Super_Mega_Force_10 && count >= 10)
                {
                    Achievement_Super_Mega_Force_10 = true;
                    GameLogger.Log ("Achievement_Super_Mega_Force_10 now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Super_Mega_Force_10);
                }
                else if (!Achievement_Super_Mega_Force_100 && count >= 100)
                {
                    Achievement_Super_Mega_Force_100 = true;
                    GameLogger.Log ("Achievement_Super_Mega_Force_100 now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Super_Mega_Force_100);
                }
                break;
            case Series.DinoCharge:
                if (!Achievement_Dino_Charged && count <= 10)
                {
                    GameLogger.Log ("Achievement_Dino_Charged was incremented");
                    GameManager.Instance.IncrementAchievement (GameManager.Instance.Dino_Charged, count, 10);
                    if (count == 10)
                    {
                        Achievement_Dino_Charged = true;
                        GameLogger.Log ("Achievement_Dino_Charged now opened");
                    }
                }
                else if (!Achievement_Dino_Supercharged && count <= 100)
                {
                    GameLogger.Log ("Achievement_Dino_Supercharged was incremented");
                    GameManager.Instance.IncrementAchievement (GameManager.Instance.Dino_Supercharged, count, 100);
                    if (count == 100)
                    {
                        Achievement_Dino_Supercharged = true;
                        GameLogger.Log ("Achievement_Dino_Supercharged now opened");
                    }
                }
                break;
        }
    }

    private void CheckWinWithGreenRanger()
    {
        // Is count of wins with Green Ranger is enough for achievement { Game/Play/The Green Ranger Rises, The Green Ranger Legend }
        if (!Achievement_The_Green_Ranger_Rises && WinsWithGreenRanger >= 10)
        {
            Achievement_The_Green_Ranger_Rises = true;
            GameLogger.Log ("Achievement_The_Green_Ranger_Rises now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.The_Green_Ranger_Rises);
        }
        else if (!Achievement_The_Green_Ranger_Legend && WinsWithGreenRanger >= 100)
        {
            Achievement_The_Green_Ranger_Legend = true;
            GameLogger.Log ("Achievement_The_Green_Ranger_Legend now opened");
            GameManager.Instance.UnlockAchievement (GameManager.Instance.The_Green_Ranger_Legend);
        }
    }

    /// <summary>
    /// Unlocks a series achievement only when CardDatabase reports every card of that series
    /// opened. Series without a case here unlock nothing.
    /// </summary>
    private void CheckForOwnAllDifferentCards(string cardName)
    {
        // Get Series for cardName
        var series = CardDatabase.GetSeriesByName(cardName);

        var isAllCardOpened = CardDatabase.IsAllCardOpened(series);
        if (!isAllCardOpened) return;

        // What is Series to achievement
        switch (series)
        {
            case Series.MightyMorphin:
                if (!Achievement_Power_Rangers_Unite)
                {
                    Achievement_Power_Rangers_Unite = true;
                    GameLogger.Log ("Achievement_Power_Rangers_Unite now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Power_Rangers_Unite);
                }
                break;
            case Series.Samurai:
                if (!Achievement_Samurai_Rangers_Unite)
                {
                    Achievement_Samurai_Rangers_Unite = true;
                    GameLogger.Log ("Achievement_Samurai_Rangers_Unite now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Samurai_Rangers_Unite);
                }
                break;
            case Series.Megaforce:
                if (!Achievement_Megaforce_Rangers_Unite)
                {
                    Achievement_Megaforce_Rangers_Unite = true;
                    GameLogger.Log ("Achievement_Megaforce_Rangers_Unite now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Megaforce_Rangers_Unite);
                }
                break;
            case Series.SuperMegaforce:
                if (!Achievement_SuperMegaforce_Rangers_Unite)
                {
                    Achievement_SuperMegaforce_Rangers_Unite = true;
                    GameLogger.Log ("Achievement_SuperMegaforce_Rangers_Unite now opened");
                    GameManager.Instance.UnlockAchievement (GameManager.Instance.Super_Megaforce_Rangers_Unite);
                }
                break;
        }
    }

    /// <summary>
    /// Reports progress for each count up to 100 and sets the flag at exactly 100; later counts are
    /// not reported.
    /// </summary>
    private void CheckDinoSteelCounter()
    {
        // Is count of win with 20 or more life is enough for achievement { Game/Quick Change/Dino Steel }
        if (!Achievement_Dino_Steel && DinoSteelCounter <= 100)
        {
            GameLogger.Log ("Achievement_Dino_Steel now increased to " + DinoSteelCounter.ToString ());
            GameManager.Instance.IncrementAchievement (GameManager.Instance.Dino_Steel, DinoSteelCounter, 100);
            if (DinoSteelCounter == 100)
            {
                Achievement_Dino_Steel = true;
                GameLogger.Log ("Achievement_Dino_Steel now opened");
            }
        }
    }

    /// <summary>
    /// Same progress pattern as Dino Steel, driven by MonsterExtinctUseCount; callers invoke it
    /// after IncreaseMonsterExtinctUseCount.
    /// </summary>
    public void CheckMonsterExtinctUseCounter()
    {
        // Is count of Monster Extinctions is enough for achievement { Game/Quick Change/Monster Extinction }
        if (!Achievement_Monster_Extinction && MonsterExtinctUseCount <= 100)
        {
            GameLogger.Log ("Achievement_Monster_Extinction now increased to " + MonsterExtinctUseCount.ToString ());
            GameManager.Instance.IncrementAchievement (GameManager.Instance.Monster_Extinction, MonsterExtinctUseCount, 100);
            if (MonsterExtinctUseCount == 100)
            {
                Achievement_Monster_Extinction = true;
                GameLogger.Log ("Achievement_Monster_Extinction now opened");
            }
        }
    }

    #endregion Achievements Private Methods

    #region Unlock Special cards

    public bool SpecialCardIsLocked(string cardName)
    {
        // A special card counts as locked unless its name is in SpecialsUnlocked.
        return !SpecialsUnlocked.Contains(cardName);
    }

    #endregion Unlock Special cards

    #region Deckpages

    /// <summary>
    /// Gets the count of deck pages for current user.
    /// </summary>
    /// <returns>The count of deck pages.</returns>
    public int CountOfDeckPages()
    {
        // With no entry the player has 1 page; otherwise the stored boxed int is the total.
        // Example: after two purchases it returns 3.
        int fetch = FeaturesAdded.Any (pair => pair.Key == DeckPagesPurchasedKey) ? (int)FeaturesAdded.First (pair => pair.Key == DeckPagesPurchasedKey).Value : 1;
        return fetch;
    }

    /// <summary>
    /// Increases the DeckPage counter and set additional DeckPage to open.
    /// </summary>
    public void AddPurchasedDeckPage()
    {
        // -1 marks that no entry exists yet.
        int deckPagesPurchased =
            !FeaturesAdded.Any(pair => pair.Key == DeckPagesPurchasedKey)
            ? -1 : (int)FeaturesAdded.First(pair => pair.Key == DeckPagesPurchasedKey).Value;

        if (deckPagesPurchased == -1)
        {
            // first purchase: the default single page plus the purchased one
            deckPagesPurchased = 2;

            FeaturesAdded.Add(new CustomPair<string, object> { Key = DeckPagesPurchasedKey, Value = deckPagesPurchased });
        }
        else
        {
            // Later purchases add one. Example: 2 becomes 3 and is written back to the existing
            // entry.
            deckPagesPurchased = deckPagesPurchased + 1;

            FeaturesAdded.First(pair => pair.Key == DeckPagesPurchasedKey).Value = deckPagesPurchased;
        }
        // Each purchase adds 1000 to VersionValueCount.
        VersionValueCount += 1000;
    }
    #endregion Deckpages
}
