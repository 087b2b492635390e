/*
 * Runs the deck editing screen: the player's deck is laid out in a grid of small card views, and
 * one series at a time is shown below it as a scrolling collection with a copy count on each card.
 * Clicking or dragging a card moves it between the two. Each move updates the working CardDeck,
 * the sorted _deck list of GameCards and the per-card counts in localCardPackList together. The
 * layout coroutines take an input lock counter that shows a blocking window and blocks series
 * switching until every holder has released it. Create must be used so that Init runs before any
 * card handler fires.
 */
#region using

using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public class DeckDesignerView : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Width-to-height ratio of a card view inside the deck grid; deck cards are wide strips.
    /// </summary>
    private const float SelectedCardAspect = 3.125f;
    /// <summary>
    /// Width-to-height ratio of a card in the collection strip, used to get its width from the
    /// strip's height.
    /// </summary>
    private const float CollectionCardAspect = 0.7079646f;

    #endregion

    #region Members

    [SerializeField]
    private UIEventListener _mightyMorphinButton;
    [SerializeField]
    private UIEventListener _samuraiButton;
    [SerializeField]
    private UIEventListener _megaforceButton;
    [SerializeField]
    private UIEventListener _superMegaforceButton;
    [SerializeField]
    private UIEventListener _dinoChargeButton;

    [SerializeField]
    private UIEventListener _deckSelection;
    [SerializeField]
    private UIEventListener _backButton;
    [SerializeField]
    private UIEventListener _emptyButton;

    [SerializeField]
    private UIGrid _deckGrid;
    [SerializeField]
    private UIGrid _cardCollectionGrid;
    [SerializeField]
    private UIGrid _cardsDefinitionsGrid;

    [SerializeField]
    private UIWidget _deckArea;
    [SerializeField]
    private UIWidget _cardCollectionArea;

    [SerializeField]
    private GameObject _lockWindow;
    [SerializeField]
    private GameObject _confirmDialogWindow;
    [SerializeField]
    private UIEventListener _confirmWindowOkButton;
    [SerializeField]
    private UIEventListener _confirmWindowCancelButton;

    /// <summary>
    /// Pools of views laid out in the scene; CreateCardDefinitionViews fills them, and
    /// CreateSeriesCardList uses collection view i and definition object i for pack i, so each pool
    /// must hold at least as many entries as the largest series.
    /// </summary>
    [SerializeField]
    private List<DesignerCardView> _deckCardsViews;
    [SerializeField]
    private List<DesignerCardView> _collectionCardsViews;
    [SerializeField]
    private List<GameObject> _cardDefinitionObjects;

    private CardDeck _cardDeck;
    private DeckCardPool _deckCardPool;
    private IDeckDesignerListener _listener;
    /// <summary>
    /// Number of active input locks taken through LockInputs; the lock window is shown while it is
    /// above zero.
    /// </summary>
    private int _lockCount;
    /// <summary>
    /// The cards currently in the deck, kept sorted by card type, then cast cost descending, then
    /// name; its order drives the sibling order of the deck grid.
    /// </summary>
    private List<GameCard> _deck = new List<GameCard>();

    /// <summary>
    /// Snapshot of pack counts taken at Init and never adjusted; CalcCardCountInCollection derives
    /// the local counts from it.
    /// </summary>
    private readonly List<CardPack> origCardPackList = new List<CardPack>();
    /// <summary>
    /// Working pack counts, lowered when a copy goes into the deck and raised when it comes back;
    /// CanAddToDeck refuses a card whose count here is zero.
    /// </summary>
    private readonly List<CardPack> localCardPackList = new List<CardPack>();

    /// <summary>
    /// A value of -1 means the size has not been computed yet; CreateCardDeck and
    /// CreateSeriesCardList set these.
    /// </summary>
    private float _deckCardWidth = -1;
    private float _deckCardHeight = -1;
    private float _collectionCardWidth = -1;
    private float _collectionCardHeight = -1;
    private float _spacingBetweenCollectionCards = 10;
    private List<UIEventListener> _collectionCardsList = new List<UIEventListener>();

    private bool _calledFromStoryMode;

    /// <summary>
    /// Shared with other code through the static field; Awake overwrites the default with the
    /// aspect ratio of this screen's background sprite.
    /// </summary>
    public static float BgAspectRatio = 0.75f;

    #endregion

    #region Properties

    /// <summary>
    /// True while any coroutine holds an input lock, so a series switch cannot start while the
    /// previous list is still being built.
    /// </summary>
    private bool SeriesButtonsBlocked
    {
        get { return _lockCount > 0; }
    }

    #endregion

    #region Unity lifecycle

    private void Awake()
    {
        var bgSprite = transform.FindChild("Background").GetComponent<UI2DSprite>();
        BgAspectRatio = bgSprite.aspectRatio;
    }

    /// <summary>
    /// The pool is built once, on first enable, from the serialized deck views, and kept across
    /// later enables.
    /// </summary>
    private void OnEnable()
    {
        MainController.OnHWBackButton += OnBackButtonClick;

        // OnDisable unsubscribes this handler again, so the hardware back button only reaches this
        // screen while it is enabled.
        if (_deckCardPool == null)
        {
            _deckCardPool = new DeckCardPool(_deckCardsViews);
        }
    }

    private void Start()
    {
        _deckSelection.onClick = OnDeckSelectionButtonClick;
        _backButton.onClick = OnBackButtonClick;

        _emptyButton.onClick = OnShowConfirmWindowClick;
        _confirmWindowOkButton.onClick = OnEmptyButtonClick;
        _confirmWindowCancelButton.onClick = OnCancelConfirmWindowButtonClick;
        _spacingBetweenCollectionCards = 10;

        // Each definition cell spans the full game field width, so the definition grid pages one
        // card at a time.
        _cardsDefinitionsGrid.cellWidth = MainController.GameFieldSize.x;
    }

    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnBackButtonClick;

        // Disabling stops the coroutines, so any input lock they still hold is released here.
        _lockCount = 0;
        NGUITools.SetActive(_lockWindow, false);

        // Emptying the working lists here lets the next Init fill them from scratch instead of
        // appending to stale entries.
        _deck.Clear();
        origCardPackList.Clear();
        localCardPackList.Clear();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Fetches the screen instance and runs Init on it; this is the entry point callers use.
    /// </summary>
    public static DeckDesignerView Create(IDeckDesignerListener listener, IReadOnlyCardDeck cardDeck)
    {
        var deckDesignerView = UIHelper.Instance.GetScreen<DeckDesignerView>(PrefabName.DeckDesignView);
        deckDesignerView.Init(listener, cardDeck);
        return deckDesignerView;
    }

    /// <summary>
    /// The series buttons carry their Series in the listener parameter so that the single
    /// OnSeriesButtonClick handler can serve all five of them.
    /// </summary>
    private void Init(IDeckDesignerListener listener, IReadOnlyCardDeck cardDeck)
    {
        _listener = listener;
        // Edits go to this CardDeck, and this object is what Back and ShowDeckSelectionScreen hand
        // to the listener.
        _cardDeck = new CardDeck(cardDeck);
        InitCardPackList();

        _mightyMorphinButton.parameter = Series.MightyMorphin;
        _mightyMorphinButton.onClick = OnSeriesButtonClick;
        _samuraiButton.parameter = Series.Samurai;
        _samuraiButton.onClick = OnSeriesButtonClick;
        _megaforceButton.parameter = Series.Megaforce;
        _megaforceButton.onClick = OnSeriesButtonClick;
        _superMegaforceButton.parameter = Series.SuperMegaforce;
        _superMegaforceButton.onClick = OnSeriesButtonClick;
        _dinoChargeButton.parameter = Series.DinoCharge;
        _dinoChargeButton.onClick = OnSeriesButtonClick;

        var playerDeck = CardDatabase.CreatePlayerDeck(cardDeck, false);
        // Uses the same ordering as OnCardAddedToDeck and OnCardReturnedToCollection, so the
        // indexes in _deck match the deck grid order.
        _deck.AddRange(playerDeck.OrderBy(c => c.TypeOfCard).ThenByDescending(c => c.CardDefinition.CastCostNumber).ThenBy(c => c.Name));

        DownloadAssetsController.Instance.CacheAllCardsSprite(AssetType.DeckCard);

        // CreateCardDeck waits a second before laying out the deck. The call below starts the
        // series list at once, and that list takes the input lock straight away.
        StartCoroutine(CreateCardDeck());
        OnSeriesButtonClick(_mightyMorphinButton.gameObject);

        //Show hints if not seen
        if (MainController.GameData.IsDDHintsShowed)
        {
            return;
        }
        MainController.GameData.IsDDHintsShowed = true;
        MainController.GameData.Save(false);
        StartCoroutine(WaitAndShowHints());

    }

    /// <summary>
    /// Hides the collection views and returns every deck view to the pool, leaving the screen empty
    /// for the next use.
    /// </summary>
    public void Dispose()
    {
        HideCollectionCards();
        ClearDeckCards();
    }

    #endregion

    #region Event handlers

    private void OnBackButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        _listener.Back(_cardDeck);
    }

    private void OnDeckSelectionButtonClick(GameObject go)
    {
        _listener.ShowDeckSelectionScreen(_cardDeck);
    }

    /// <summary>
    /// Each card still shown in the deck is first returned one by one so that the deck, the working
    /// CardDeck and the collection counts stay in step. Only then are all the deck views hidden and
    /// the pool cleared.
    /// </summary>
    private void OnEmptyButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();

        foreach (var view in _deckCardsViews)
        {
            if (view.gameObject.activeSelf)
            {
                OnCardReturnedToCollection(view);
            }
        }
        NGUITools.SetActive(_confirmDialogWindow, false);

        ClearDeckCards();
    }

    private void OnShowConfirmWindowClick(GameObject go)
    {
        NGUITools.SetActive(_confirmDialogWindow, true);
    }

    private void OnCancelConfirmWindowButtonClick(GameObject go)
    {
        NGUITools.SetActive(_confirmDialogWindow, false);
    }

    /// <summary>
    /// Ignored while a layout coroutine holds the lock. Otherwise it hides the current collection,
    /// moves the glow and label to the clicked button, and starts building the list for its series.
    /// Child 0 of each button must be its glow sprite and child 1 its UILabel.
    /// </summary>
    private void OnSeriesButtonClick(GameObject go)
    {
        if (SeriesButtonsBlocked)
        {
            return;
        }

        HideCollectionCards();

        var glowSprite = go.transform.GetChild(0).gameObject;
        ActiveCurrentButtonGlowSprite(glowSprite);

        // The parameter is boxed, so it is unboxed to int before the cast to Series.
        var series = (Series)(int)go.GetComponent<UIEventListener>().parameter;

        var buttonText = go.transform.GetChild(1).GetComponent<UILabel>();
        ActiveCurrentButtonNameLabel(buttonText.gameObject);
        // The label text comes from the key "@Cards.Series." followed by the enum name, for
        // example "@Cards.Series.Samurai".
        buttonText.text = LocalizationManager.Instance.GetLocalizedStringForKey(string.Format("@Cards.Series.{0}", series));

        StartCoroutine(CreateSeriesCardList(GetSeriesCardList(series)));
        _cardCollectionGrid.repositionNow = true;
    }

    /// <summary>
    /// Takes a view from the deck pool (from OnCardActivated or the drag component) and makes it a
    /// live deck card, then lowers the collection count of that card by one.
    /// </summary>
    private void OnCardAddedToDeck(DesignerCardView designerCardView)
    {
        ReparentToDeck(designerCardView);
        EnableNeededComponent(designerCardView.gameObject);

        designerCardView.InDeck = true;
        _cardDeck.AddCard(designerCardView.Card.CardDefinition.Name);

        UpdateDeckSerieses();

        _deck.Add(designerCardView.Card);
        // The new card is appended and the whole list re-sorted; its index in the sorted list
        // becomes its sibling index, so the grid shows it in sorted position.
        _deck =
            new List<GameCard>(_deck.OrderBy(c => c.TypeOfCard).ThenByDescending(c => c.CardDefinition.CastCostNumber)
                .ThenBy(c => c.Name));

        var siblingIndex = _deck.IndexOf(designerCardView.Card);
        designerCardView.transform.SetSiblingIndex(siblingIndex);

        designerCardView.CardSprite.width = (int)_deckCardWidth;
        designerCardView.CardSprite.height = (int)_deckCardHeight;
        // The static DeckCardSize is refreshed from the view that was just sized, after the int
        // truncation.
        DesignerCardView.DeckCardSize = new Vector2(designerCardView.CardSprite.width, designerCardView.CardSprite.height);

        UpdateSiblingIndexes();
        GameTools.RepositionDeckGridWithDepth(_deckGrid);
        _deckGrid.Reposition();

        var cardCount = AdjustCardCountInCollection(designerCardView.Card.CardDefinition.Id, -1);
        UpdateCardCountView(designerCardView.Card.CardDefinition.Id, cardCount);
    }

    /// <summary>
    /// Removes one copy only: the pool releases this view, the first _deck entry with the same card
    /// Id is dropped, and the name is removed from the working deck. The collection count is then
    /// raised by one.
    /// </summary>
    private void OnCardReturnedToCollection(DesignerCardView cardView)
    {
        GameLogger.Log("Card returned to collection");

        _deckCardPool.RemoveDeckCard(cardView);

        var deckCard = _deck.FirstOrDefault(c => c.CardDefinition.Id == cardView.Card.CardDefinition.Id);
        if (deckCard != null)
        {
            _deck.Remove(deckCard);
        }

        _cardDeck.RemoveCard(cardView.Card.CardDefinition.Name);

        // Recomputed after the removal because taking the last card of a series may clear or swap
        // the primary and secondary series.
        UpdateDeckSerieses();

        _deck =
            new List<GameCard>(_deck.OrderBy(c => c.TypeOfCard).ThenByDescending(c => c.CardDefinition.CastCostNumber)
                .ThenBy(c => c.Name));

        UpdateSiblingIndexes();
        GameTools.RepositionDeckGridWithDepth(_deckGrid);

        var cardCount = AdjustCardCountInCollection(cardView.Card.CardDefinition.Id, 1);
        UpdateCardCountView(cardView.Card.CardDefinition.Id, cardCount);
    }

    /// <summary>
    /// Refuses a card when no copies are left in the collection or when the deck already holds 4
    /// cards of that name.
    /// </summary>
    private bool CanAddToDeck(GameCard card)
    {
        var cardPack = localCardPackList.FirstOrDefault(p => p.CardDefinition.Id == card.CardDefinition.Id);
        if (cardPack.Count == 0)
        {
            return false;
        }

        if (_cardDeck.GetCardNames().Count(cardName => cardName == card.CardDefinition.Name) >= 4)
        {
            return false;
        }

        //Deck limitation: 40 cards in total, should have maximum 16 cards from secondary series
        if (card.Series == _cardDeck.PrimarySeries && _cardDeck.Count >= 40)
        {
            return false;
        }
        // As written, the && is grouped before the ||. The result is false when a secondary-series
        // card would exceed 16 secondary cards, and also whenever the deck already holds 40 or
        // more cards, whatever the card's series.
        if (card.Series == _cardDeck.SecondarySeries &&
            _deck.Count(c => c.Series == _cardDeck.SecondarySeries) >= 16 || _cardDeck.Count >= 40)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds a non-interactive copy of a card at deck width, under the drag-drop root when one
    /// exists and otherwise under the card's own parent. Its collider is disabled so that the copy
    /// does not take clicks.
    /// </summary>
    private DesignerCardView GetCardViewClone(DesignerCardView designerCardView)
    {
        var cardViewClone =
            UIHelper.Instance.CreateDesignerCardPrefab(designerCardView.Card,
                UIDragDropRoot.root != null ? UIDragDropRoot.root.gameObject : designerCardView.transform.parent.gameObject, true, false);
        cardViewClone.CardSprite.width = (int)_deckCardWidth;
        cardViewClone.InDeck = true;
        cardViewClone.UpdateCount(-1);
        cardViewClone.LoadImage();
        cardViewClone.gameObject.name = "CardClone";
        var collider = cardViewClone.GetComponent<Collider2D>();
        var collider3D = cardViewClone.GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = false;
        }
        else if (collider3D != null)
        {
            collider3D.enabled = false;
        }
        return cardViewClone;
    }

    /// <summary>
    /// Clicking toggles the card: a collection card is added to the deck if the limits allow it,
    /// and a deck card goes back to the collection.
    /// </summary>
    private void OnCardActivated(DesignerCardView designerCardView)
    {
        if (designerCardView.InDeck == false && !CanAddToDeck(designerCardView.Card))
        {
            return;
        }

        if (!designerCardView.InDeck)
        {
            // The deck shows a pooled view, never the clicked collection view, so the collection
            // card stays where it is.
            var deckCard = _deckCardPool.GetDeckCard(designerCardView.Card);
            OnCardAddedToDeck(deckCard);
        }
        else
        {
            OnCardReturnedToCollection(designerCardView);
        }
    }

    #endregion

    #region Misc methods

    /// <summary>
    /// Builds view pools by following path one child name at a time from this object and doing
    /// nothing if any segment is missing. It destroys the existing children there and instantiates
    /// count copies of the Resources prefab, naming each "&lt;last path segment&gt; &lt;index&gt;".
    /// The prefab path decides which pool is rebuilt.
    /// </summary>
    public void CreateCardDefinitionViews(int count, string path, string prefab)
    {
        var folders = path.Split(new[] { '/' });
        var transform = gameObject.transform;
        foreach (var folder in folders)
        {
            transform = transform != null ? transform.FindChild(folder) : null;
        }

        if (transform != null)
        {
            while (transform.childCount > 0)
            {
                var child = transform.GetChild(0);
                child.parent = null;
                // Children are detached before DestroyImmediate so that the childCount loop sees
                // them gone at once.
                Object.DestroyImmediate(child.gameObject);
            }

            IList list = null;
            if (prefab.IndexOf("CardDefinitionView") > 0)
            {
                _cardDefinitionObjects.Clear();
                list = _cardDefinitionObjects;
            }
            else if (prefab.IndexOf("CollectionsCard") > 0)
            {
                _collectionCardsViews.Clear();
                list = _collectionCardsViews;
            }
            else if (prefab.IndexOf("SelectedCard") > 0)
            {
                _deckCardsViews.Clear();
                list = _deckCardsViews;
            }

            var resourceObject = Resources.Load(prefab);

            var names = prefab.Split(new[] { '/' });
            for (int i = 0; i < count; i++)
            {
                var go = (GameObject)Object.Instantiate(resourceObject);
                go.name = names[names.Length - 1] + " " + i;
                go.transform.SetParent(transform);

                if (prefab.IndexOf("CardDefinitionView") > 0)
                {
                    list.Add(go);
                }
                else if (prefab.IndexOf("CollectionsCard") > 0 ||
                         prefab.IndexOf("SelectedCard") > 0)
                {
                    var view = go.GetComponent<DesignerCardView>();
                    list.Add(view);
                }
            }
            Debug.Log("Created " + count + " " + names[names.Length - 1]);
        }
    }

    private void HideCollectionCards()
    {
        foreach (var view in _collectionCardsViews)
        {
            NGUITools.SetActive(view.gameObject, false);
            view.IsVisible = false;
        }
        NGUITools.SetActive(_cardsDefinitionsGrid.gameObject, false);
    }

    private void ClearDeckCards()
    {
        foreach (var deckCardView in _deckCardsViews)
        {
            NGUITools.SetActive(deckCardView.gameObject, false);
        }

        _deckCardPool.Clear();
    }

    /// <summary>
    /// Counts the cards in the working deck that belong to each chosen series, clears a series that
    /// has none and swaps the two if the secondary outnumbers the primary. Example: with 0 primary
    /// and 2 secondary cards, the primary becomes None, and the swap then makes the former
    /// secondary the primary and leaves the secondary as None.
    /// </summary>
    private void UpdateDeckSerieses()
    {
        var primarySeriesCount = _cardDeck.GetCardNames().Count(cardName => CardDatabase.GetSeriesByName(cardName) == _cardDeck.PrimarySeries);

        var secondarySeriesCount = _cardDeck.GetCardNames().Count(cardName => CardDatabase.GetSeriesByName(cardName) == _cardDeck.SecondarySeries);

        if (primarySeriesCount == 0)
        {
            _cardDeck.PrimarySeries = Series.None;
        }
        if (secondarySeriesCount == 0)
        {
            _cardDeck.SecondarySeries = Series.None;
        }
        if (secondarySeriesCount > 0 && secondarySeriesCount > primarySeriesCount)
        {
            var tempSeries = _cardDeck.PrimarySeries;
            _cardDeck.PrimarySeries = _cardDeck.SecondarySeries;
            _cardDeck.SecondarySeries = tempSeries;
        }
    }

    /// <summary>
    /// Gives every used deck view the index of its card in _deck. Views of a card with several
    /// copies end at the index of that card's last entry, because later passes overwrite earlier
    /// ones.
    /// </summary>
    private void UpdateSiblingIndexes()
    {
        for (int i = 0; i < _deck.Count; i++)
        {
            var views = _deckCardPool.UsedCardViews.FindAll(cv => cv.Card.CardDefinition.Id == _deck[i].CardDefinition.Id);
            foreach (var view in views)
            {
                view.transform.SetSiblingIndex(i);
            }
        }
    }

    /// <summary>
    /// The two lists are filled from separate CloneCardPackList calls, so adjusting local counts
    /// leaves origCardPackList as the baseline.
    /// </summary>
    private void InitCardPackList()
    {
        origCardPackList.AddRange(CardDatabase.CloneCardPackList());
        localCardPackList.AddRange(CardDatabase.CloneCardPackList());
    }

    /// <summary>
    /// Returns the new count so that callers can pass it straight to UpdateCardCountView.
    /// </summary>
    private int AdjustCardCountInCollection(int cardId, int adjustment)
    {
        var pack = localCardPackList.FirstOrDefault(p => p.CardDefinition.Id == cardId);
        pack.Count += adjustment;
        return pack.Count;
    }

    /// <summary>
    /// Resets the local count to the original count minus the copies in the deck; for example, 3
    /// owned with 1 in the deck gives 2.
    /// </summary>
    private void CalcCardCountInCollection(int cardId, int difference)
    {
        var origPack = origCardPackList.FirstOrDefault(p => p.CardDefinition.Id == cardId);
        var pack = localCardPackList.FirstOrDefault(p => p.CardDefinition.Id == cardId);
        pack.Count = origPack.Count - difference;
    }

    /// <summary>
    /// Only a collection view that currently shows this card is updated; cards of other series have
    /// no visible view, so their counts change only in the data.
    /// </summary>
    private void UpdateCardCountView(int cardId, int count)
    {
        var cardView = _collectionCardsViews.FirstOrDefault(v => (v.Card != null) && v.Card.CardDefinition.Id == cardId);
        if (cardView != null)
        {
            cardView.UpdateCount(count);
        }
    }

    /// <summary>
    /// Orders the collection like the deck: by card type parsed from its type name, then cast cost
    /// descending, then name.
    /// </summary>
    private List<IReadOnlyCardPack> GetSeriesCardList(Series series)
    {
        return localCardPackList
            .Where(p => p.CardDefinition.Series == series)
            .Select<CardPack, IReadOnlyCardPack>(p => p)
            .ToList()
            .OrderBy(p => CardDatabase.GetCardTypeByString(p.CardDefinition.CardTypeName))
            .ThenByDescending(p => p.CardDefinition.CastCostNumber)
            .ThenBy(p => p.CardDefinition.Name)
            .ToList();
    }

    private int GetCardCountInDeck(IReadOnlyCardDefinition cardModel)
    {
        return _deck.Count(c => c.CardDefinition.Id == cardModel.Id);
    }

    /// <summary>
    /// Turns on dragging and wires the drag and click callbacks back into this screen, so deck and
    /// collection views share the same add, return and limit logic.
    /// </summary>
    private void EnableNeededComponent(GameObject go)
    {
        var drag = go.GetComponent<UIDragDropDeckCard>();
        if (drag != null)
        {
            drag.enabled = true;

            drag.OnCardAddedToDeck = OnCardAddedToDeck;
            drag.OnCardReturnedToCollection = OnCardReturnedToCollection;

            drag.CanAddToDeck = CanAddToDeck;
        }

        var designerCardView = go.GetComponent<DesignerCardView>();
        designerCardView.OnCardActivated = OnCardActivated;
    }

    /// <summary>
    /// Re-enables whichever collider the view has, moves it under the deck grid, and tells NGUI
    /// that its parent changed so that it redraws in the new panel.
    /// </summary>
    private void ReparentToDeck(DesignerCardView designerCardView)
    {
        var collider = designerCardView.GetComponent<Collider2D>();
        var collider3D = designerCardView.GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = true;
        }
        else if (collider3D != null)
        {
            collider3D.enabled = true;
        }

        designerCardView.transform.parent = _deckGrid.transform;
        NGUITools.MarkParentAsChanged(designerCardView.gameObject);
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Sizes the deck grid as 5 columns by 8 rows and fits each card to SelectedCardAspect within
    /// its cell. Example: a 500x400 area gives 100x50 cells and a 95x48 card. Because 95/3.125 =
    /// 30.4 is below 48, the height shrinks to 30.4, which becomes 30 px after the cast.
    /// </summary>
    private IEnumerator CreateCardDeck()
    {
        yield return new WaitForSeconds(1f);

        LockInputs(true);
        var deckAreaSize = new Vector2(_deckArea.width, _deckArea.height);

        var gridCellWidth = deckAreaSize.x / 5;
        _deckCardWidth = gridCellWidth - 5;
        var gridCellHeight = deckAreaSize.y / 8;
        _deckCardHeight = gridCellHeight - 2;

        if (_deckCardWidth / SelectedCardAspect < _deckCardHeight)
        {
            _deckCardHeight = _deckCardWidth / SelectedCardAspect;
        }

        // The other case: in a 500x160 area the height is 18, 95/3.125 exceeds it, and the width
        // becomes 18*3.125 = 56.25, so 56 px.
        if (_deckCardWidth / SelectedCardAspect > _deckCardHeight)
        {
            _deckCardWidth = _deckCardHeight * SelectedCardAspect;
        }

        _deckGrid.cellWidth = gridCellWidth;
        _deckGrid.cellHeight = gridCellHeight;

        // Views are taken from the pool in the sorted order of _deck, and each sibling index is
        // set to match.
        for (int i = 0; i < _deck.Count; i++)
        {
            var designerCardView = _deckCardPool.GetDeckCard(_deck[i]);
            EnableNeededComponent(designerCardView.gameObject);
            designerCardView.transform.SetSiblingIndex(i);

            designerCardView.CardSprite.width = (int)_deckCardWidth;
            designerCardView.CardSprite.height = (int)_deckCardHeight;
            DesignerCardView.DeckCardSize = new Vector2(designerCardView.CardSprite.width, designerCardView.CardSprite.height);

            NGUITools.MarkParentAsChanged(designerCardView.gameObject);
            _deckGrid.Reposition();
        }

        _deckGrid.repositionNow = true;

        LockInputs(false);
    }

    /// <summary>
    /// Builds the collection strip for one series while the input lock is held and the area is
    /// hidden. Each card is sized from the strip height, for example 300 * 0.9 * 0.7079646 = 191.15
    /// wide, with a sprite 175 px wide and cells 201.15 apart.
    /// </summary>
    private IEnumerator CreateSeriesCardList(List<IReadOnlyCardPack> packList)
    {
        _collectionCardWidth = _cardCollectionArea.height * 0.9f * CollectionCardAspect;

        ShowCollectionCardsArea(false);

        LockInputs(true);

        yield return new WaitForSeconds(1f);

        while (_collectionCardWidth < 0)
        {
            yield return null;
        }

        _collectionCardsList.Clear();

        var collectionAreaSize = new Vector2(_cardCollectionArea.width, _cardCollectionArea.height);

        var gridCellWidth = _collectionCardWidth + _spacingBetweenCollectionCards;
        var gridCellHeight = collectionAreaSize.y;

        _cardCollectionGrid.cellWidth = gridCellWidth;
        _cardCollectionGrid.cellHeight = gridCellHeight;

        for (int i = 0; i < packList.Count; i++)
        {
            var card = CardDatabase.GetCardByName(packList[i].CardDefinition.Name);
            var cardInDeck = _deck.FirstOrDefault(c => c.Name == packList[i].CardDefinition.Name);
            bool isCardInDeck = (cardInDeck != null);
            // A card counts as opened if the player has a copy left in the collection or at least
            // one in the deck.
            bool isCardOpened = isCardInDeck || packList[i].Count > 0;

            var designerCardView = _collectionCardsViews[i];
            designerCardView.Init(card, false, isCardOpened);
            designerCardView.CardSprite.width = (int)(_collectionCardWidth * 0.92f);
            DesignerCardView.CollectionCardSize = new Vector2(designerCardView.CardSprite.width, designerCardView.CardSprite.height);

            _collectionCardsList.Add(designerCardView.GetComponent<UIEventListener>());
            _collectionCardsList[i].parameter = i;

            var cardDefinitionView = _cardDefinitionObjects[i].transform.GetChild(0).GetComponent<CardDefinitionView>();
            // The last argument requires the listener passed to Create to also implement
            // ICardDefinitionViewListener. The flag before it marks the last card of the series.
            cardDefinitionView.Init(i, packList[i].CardDefinition, (i + 1 == packList.Count), (ICardDefinitionViewListener)_listener);
            var cardCountInDeck = GetCardCountInDeck(packList[i].CardDefinition);
            // Counts are rebuilt from the original snapshot and the current deck before display,
            // so the shown number is owned copies minus deck copies.
            CalcCardCountInCollection(packList[i].CardDefinition.Id, cardCountInDeck);
            designerCardView.UpdateCount(packList[i].Count);
            designerCardView.IsVisible = true;
            designerCardView.LoadImage();

            EnableNeededComponent(designerCardView.gameObject);
            _cardCollectionGrid.Reposition();
        }

        // The second-long waits give NGUI time to lay out the grids before the final reposition
        // and before the area is shown.
        yield return new WaitForSeconds(1f);
        _cardCollectionGrid.repositionNow = true;
        _cardsDefinitionsGrid.repositionNow = true;

        LockInputs(false);
        ShowCollectionCardsArea(true);

        // Scrolls the strip back to its start for the newly chosen series.
        var scrollBar = _cardCollectionArea.transform.FindChild("ScrollBar").GetComponent<UIScrollBar>();
        scrollBar.value = 0;

        yield return new WaitForSeconds(0.5f);

        // Colliders are resized only after a further half second, once the sprites have their
        // final sizes from the layout.
        foreach (var cardView in _collectionCardsViews)
        {
            if (cardView.CardSprite != null)
            {
                cardView.CardSprite.ResizeCollider();
            }
        }

        var centerOnChild = _cardCollectionGrid.GetComponent<UICenterOnChild>();
        // Centers the strip on the first card of the series, which needs at least one card in the
        // list.
        centerOnChild.CenterOn(_collectionCardsList[0].transform);
    }

    #endregion

    #region HelpingMethods

    /// <summary>
    /// Works as a counter, so overlapping coroutines can lock at the same time. The window appears
    /// only on the change from 0 to 1 and disappears only when the count returns to 0. Each true
    /// call needs a matching false call.
    /// </summary>
    private void LockInputs(bool lockValue)
    {
        var needToShowLockWindow = lockValue && _lockCount == 0;

        if (lockValue)
        {
            _lockCount++;
        }
        else
        {
            _lockCount--;
        }

        if (_lockCount > 0)
        {
            if (needToShowLockWindow)
            {
                NGUITools.SetActive(_lockWindow, true);
            }
        }

        if (_lockCount == 0)
        {
            NGUITools.SetActive(_lockWindow, false);
        }


    }

    private void ActiveCurrentButtonGlowSprite(GameObject clickedButton)
    {
        ResetAllButtonGlowSprites();
        NGUITools.SetActive(clickedButton, true);
    }

    private void ResetAllButtonGlowSprites()
    {
        NGUITools.SetActive(_mightyMorphinButton.transform.GetChild(0).gameObject, false);
        NGUITools.SetActive(_samuraiButton.transform.GetChild(0).gameObject, false);
        NGUITools.SetActive(_megaforceButton.transform.GetChild(0).gameObject, false);
        NGUITools.SetActive(_superMegaforceButton.transform.GetChild(0).gameObject, false);
        NGUITools.SetActive(_dinoChargeButton.transform.GetChild(0).gameObject, false);
    }

    private void ActiveCurrentButtonNameLabel(GameObject clickedButton)
    {
        MakeButtonLabelsInactive();
        NGUITools.SetActive(clickedButton, true);
    }

    private void MakeButtonLabelsInactive()
    {
        NGUITools.SetActive(_mightyMorphinButton.transform.GetChild(1).gameObject, false);
        NGUITools.SetActive(_samuraiButton.transform.GetChild(1).gameObject, false);
        NGUITools.SetActive(_megaforceButton.transform.GetChild(1).gameObject, false);
        NGUITools.SetActive(_superMegaforceButton.transform.GetChild(1).gameObject, false);
        NGUITools.SetActive(_dinoChargeButton.transform.GetChild(1).gameObject, false);
    }


    /// <summary>
    /// Waits until no lock is held and the lock window is closed, then shows the hints. The
    /// hardware back button is unhooked while the hints are open and hooked again by their OnClose
    /// callback.
    /// </summary>
    private IEnumerator WaitAndShowHints()
    {
        while (_lockCount > 0 || _lockWindow.activeSelf)
        {
            yield return new WaitForSeconds(0.5f);
        }
        //Wait for a while for screen to be shown
        yield return new WaitForSeconds(0.5f);

        MainController.OnHWBackButton -= OnBackButtonClick;
        var hints = UIHelper.Instance.CreatePrefab<DeckDesignerHintsView>(PrefabName.DeckDesignerHints);
        hints.OnClose = () => { MainController.OnHWBackButton += OnBackButtonClick; };
    }

    private void ShowCollectionCardsArea(bool visibleState)
    {
        NGUITools.SetActive(_cardCollectionArea.gameObject, visibleState);
    }

    #endregion
}
