/*
 * Drives the deck screens: it swaps between a deck designer view and a deck selection view, takes
 * their callbacks through the three listener interfaces, and keeps the player's deck list and
 * selected index in MainController.GameData in step with them. On construction it seeds a starter
 * deck and empty slots if the player has none. Both designer exits, Back and
 * ShowDeckSelectionScreen, pass the edited deck through CheckDeck. CheckDeck stores the deck and
 * then either runs the next screen's action directly or hands it to a failure popup.
 */
using System.Collections.Generic;
using System.Linq;

public class DeckSelectionController : IDeckSelectionListener, IDeckDesignerListener, ICardDefinitionViewListener
{
    private DeckSelectionView _deckSelView;
    private DeckDesignerView _deckDesignView;
    private IMainController _mainController;
    private int _selectedDeck;
    /// <summary>
    /// Static, so every instance shares it; Show sets it and the designer's Back clears it.
    /// </summary>
    private static bool _isSelectMode;

    public DeckSelectionController(IMainController mainController)
    {
        _mainController = mainController;
        // Seeded from the saved selection first; SetStarterPacks may overwrite it with 0 when it
        // creates the initial decks.
        _selectedDeck = MainController.GameData.Player.SelectedDeckIndex;

        SetStarterPacks ();
    }
    void IDeckSelectionListener.Back()
    {
        ShowDeckDesigner();
    }

    void IDeckSelectionListener.SelectDeck(int index)
    {
        // The index is stored before ShowDeckDesigner because the designer is built from
        // Player.SelectedDeck, so it opens on the chosen deck.
        _selectedDeck = index;
        MainController.GameData.Player.SelectedDeckIndex = _selectedDeck;
        ShowDeckDesigner();
    }

    void IDeckSelectionListener.RenameDeck(int index, string name)
    {
        // Writes the name straight into the stored deck; DeckSelectionView updates its own label,
        // so no view is rebuilt here.
        MainController.GameData.Player.PlayerDecks[index].DeckName = name;
    }
    void IDeckSelectionListener.SelectDeckFromStoryMode(int deckId)
    {
        _selectedDeck = deckId;
        MainController.GameData.Player.SelectedDeckIndex = _selectedDeck;
    }

    void IDeckDesignerListener.Back(CardDeck deck)
    {
        // In select mode the flag is cleared first, and a deck that passes returns through
        // OnDeckDesignerClosed instead of going to the main menu.
        if (_isSelectMode)
        {
            _isSelectMode = false;
            CheckDeck(deck, ReturnToPrevMode);
        }
        else
        {
            CheckDeck(deck, ShowMainMenu);
        }
    }

    void IDeckDesignerListener.ShowDeckSelectionScreen(CardDeck deck)
    {
        CheckDeck(deck, ShowDeckSelection);
    }

    void IDeckDesignerListener.SetCardSprite(UI2DSprite cardSprite, AssetType assetType, bool isCardOpened, IReadOnlyCardDefinition cardDefinition)
    {
		
    }
    /// <summary>
    /// Runs its body only when no starter deck name is recorded or the player has no decks. It then
    /// builds deck 0 from the configured starter list and appends 11 empty slots.
    /// </summary>
    void SetStarterPacks(){
		
		GameLogger.Log ("In SetStarterPacks function. StarterDeck = " + MainController.GameData.StarterDeck + ", decks count = " + MainController.GameData.Player.PlayerDecks.Count);
        if (string.IsNullOrEmpty(MainController.GameData.StarterDeck) || MainController.GameData.Player.PlayerDecks.Count == 0)
        {
            // Random.Range with int arguments excludes the upper bound, so starterNumber is always 1.
            int starterNumber = UnityEngine.Random.Range(1, 2);
            // Random.Range(1, 6) yields 1 to 5, so the primary series is one of the Series values
            // numbered 1 through 5.
            Series primSeries = (Series)UnityEngine.Random.Range(1, 6);
            MainController.GameData.StarterDeck = primSeries.ToString() + "Starter" + starterNumber.ToString();
			
			// The starter list is grouped into packs, then expanded back to one name per copy;
			// e.g. a pack with Count 3 adds its name three times.
			List<CardPack> cardlist = GetCardListUsingGroupbyName (ConfigsReader.Instance.GetStarterDeck (MainController.GameData.StarterDeck));
			List<string> cardNames =new List<string> ();
			foreach (CardPack cp in cardlist) {
				for (int i = 0; i < cp.Count; i++)
				{
					cardNames.Add (cp.CardDefinition.Name);
				}
			}

			List<CardPack> otherSeriesPacks = cardlist.Where(x => x.CardDefinition.Series!=primSeries).ToList();
			// The secondary series comes from the first pack whose series differs from the primary
			// one, or is None if every card shares it.
			Series secSeries = otherSeriesPacks.Count <= 0 ? Series.None : otherSeriesPacks[0].CardDefinition.Series;
			
            CardDeck starterDeck = new CardDeck { DeckId = 0, DeckName = "Starter Deck", PrimarySeries = primSeries, SecondarySeries = secSeries };
			starterDeck.AddCards (cardNames);
            MainController.GameData.Player.PlayerDecks.Add(starterDeck);
            // Empty slots take ids 1 to 11 after the starter deck's 0; SaveDeck and
            // DeckSelectionView both use DeckId as a list index.
            for (int i = 0; i < 11; i++)
            {
                CardDeck otherDeck = new CardDeck { DeckId = i + 1, DeckName = string.Empty, PrimarySeries = Series.None, SecondarySeries = Series.None };
                MainController.GameData.Player.PlayerDecks.Add(otherDeck);
            }

            foreach (CardPack cp in cardlist) {
				AddCountTocard (cp.CardDefinition.Name, cp.Count);
			}
            GameLogger.Log ("HERE Initialise DECK" );
			MainController.GameData.Player.SelectedDeckIndex = 0;
            _selectedDeck = 0; 

        }
    }

    void AddCountTocard(string cardName,int count)
	{
        CardDatabase.AddCountForCard(cardName, count);
	}

	// Group cards. Create cardlist
	private List<CardPack> GetCardListUsingGroupbyName(List<string> namelist)
	{

      // Sorts the caller's list in place, then counts duplicates; e.g. [B, A, B] gives A with
      // Count 1 and B with Count 2, each resolved to a definition by name.
      namelist.Sort();

      	Dictionary<string,int> nameCounts = new Dictionary<string, int>();
		foreach (string s in namelist)
		{
			if (nameCounts.ContainsKey(s))
				nameCounts[s]+=1;
			else
				nameCounts.Add(s, 1);
		}

      return nameCounts
      .Select(pair => new CardPack { CardDefinition = CardDatabase.CardDefinitionForName(pair.Key), Count = pair.Value }).ToList();

    }

    public void Show(bool isSelectMode = false)
    {
        _isSelectMode = isSelectMode;

        if (_deckDesignView == null)
        {
            ShowDeckDesigner();
        }
    }

    public void Hide()
    {
        // Both views are torn down and their references nulled so later calls build fresh ones;
        // the designer is disposed before it is deactivated.
        if (_deckSelView != null)
        {
            _deckSelView.gameObject.SetActive(false);
            _deckSelView = null;
        }

        if (_deckDesignView != null)
        {
            _deckDesignView.Dispose();
            _deckDesignView.gameObject.SetActive(false);
            _deckDesignView = null;
        }
    }

    public int CurrentShownCard { set; get; }

    void SaveDeck(CardDeck deck)
    {
        // Replaces the entry at index DeckId, so it depends on the deck's id equalling its
        // position in PlayerDecks.
        MainController.GameData.Player.PlayerDecks.RemoveAt(deck.DeckId);
        MainController.GameData.Player.PlayerDecks.Insert(deck.DeckId, deck);
    }

    private void ShowDeckSelection()
    {
        Hide();
        _deckSelView = DeckSelectionView.Create(this, MainController.GameData.Player.SelectedDeckIndex);
        _deckSelView.UpdateDeckList(MainController.GameData.Player.PlayerDecks);
    }

    void ShowDeckDesigner()
    {
        Hide();
        _deckDesignView = DeckDesignerView.Create(this, MainController.GameData.Player.SelectedDeck);
    }

    private void ShowMainMenu()
    {
        Hide();
        _mainController.ShowMainMenu();
    }

    private void ReturnToPrevMode()
    {
        Hide();
        if (_mainController.OnDeckDesignerClosed != null)
        {
            _mainController.OnDeckDesignerClosed();
        }
    }

    private void CheckDeck(CardDeck deck, System.Action correctDeckAction)
    {
        bool deckCountIsInvalid = false;
        bool deckIsEmptyNow = false;

        // Example: a 25-card deck keeps its name, or gets "Another Deck" if unnamed, and is
        // flagged invalid and saved. A 0-card deck has its name cleared. A deck of 40 or more
        // cards passes.
        if (deck.Count != 0)
        {
            deck.DeckName = !string.IsNullOrEmpty(deck.DeckName) ? deck.DeckName : "Another Deck";
        }
        if (deck.Count > 0 && deck.Count < 40)
        {
            deckCountIsInvalid = true;

        }
        else if (deck.Count == 0)
        {
            deckIsEmptyNow = true;
            deck.DeckName = string.Empty;
        }
        SaveDeck(deck);

        // A failed check still saves the deck and moves the selection to the first correct deck,
        // if there is one. It then hands correctDeckAction to the popup instead of running it
        // here.
        if (deckCountIsInvalid || deckIsEmptyNow)
        {
            MainController.GameData.Player.SelectedDeckIndex = GetCorrectDeckIndex();
            GameLogger.Log(string.Format("Deck is not correct: cards count == {0}, name = {1}, index = {2}!", deck.Count, deck.DeckName, deck.DeckId));
            FailDeckPopup.Create(correctDeckAction);
        }
        else
        {
            // The deck just saved complete becomes the selected one.
            MainController.GameData.Player.SelectedDeckIndex = _selectedDeck = deck.DeckId;
            correctDeckAction();

        }
    }

    private int GetCorrectDeckIndex()
    {
        // Falls back to the current selection when no deck reports IsCorrect.
        var correctDecks=MainController.GameData.Player.PlayerDecks.Where(deck=>deck.IsCorrect).ToList();
        return (correctDecks.Count()>0)?MainController.GameData.Player.PlayerDecks.IndexOf(correctDecks[0]):MainController.GameData.Player.SelectedDeckIndex;
    }
}
