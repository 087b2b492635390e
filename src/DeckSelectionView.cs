/*
 * Shows the grid of deck slots for choosing and renaming decks and forwards those choices to an
 * IDeckSelectionListener. Create fetches the screen, and Init stores the listener and the
 * highlighted index. The owner then calls UpdateDeckList, which styles each slot by its card count
 * and wires click handlers that carry the deck id as parameter. Clicking a deck name opens a
 * rename window; submitting its input writes the name through the listener and onto the label. A
 * coroutine started in Start sizes the grid cells from the scroll panel's clip region.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckSelectionView : MonoBehaviour
{
    [SerializeField]
    private List<UI2DSprite> _deckList;
    [SerializeField]
    private UIEventListener _homeButton;
    [SerializeField]
    private UIEventListener _page2Button;
    [SerializeField]
    private UIGrid _deckGrid;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIEventListener _renameDeckWindow;
    [SerializeField]
    private UIInput _deckNameInput;

    private IDeckSelectionListener _listener;
    /// <summary>
    /// Id of the deck being renamed; set when a name label is clicked and read on submit.
    /// </summary>
    private int _deckForRename = -1;
    private int _selectedDeck;


    /// <summary>
    /// These four indices point into UIHelper.Instance.DeckSelectionSprites; the empty-deck index
    /// is the default 0.
    /// </summary>
    private int _emptyDeckSpriteId;
    private int _completeDeckSpriteId = 1;
    private int _incompleteDeckSpriteId = 2;
    private int _selectedDeckSprite = 3;

    private void OnEnable()
    {
        // Added here and removed in OnDisable, so these handlers are live only while the screen is
        // active.
        MainController.OnHWBackButton += OnHomeButtonClick;
        EventDelegate.Add(_deckNameInput.onSubmit, OnRenameDeckSubmit);
    }

    private void Start()
    {
        _homeButton.onClick = OnHomeButtonClick;
        _renameDeckWindow.onClick = OnRenameWindowClick;
        StartCoroutine(DecksResizer());
    }

    private void OnDisable()
    {
        MainController.OnHWBackButton -= OnHomeButtonClick;
        EventDelegate.Remove(_deckNameInput.onSubmit, OnRenameDeckSubmit);
    }

    public static DeckSelectionView Create(IDeckSelectionListener listener, int selectedDeck)
    {
        var deckSelView = UIHelper.Instance.GetScreen<DeckSelectionView>(PrefabName.DeckSelectionView);
        deckSelView.Init(listener, selectedDeck);
        return deckSelView;
    }

    private void Init(IDeckSelectionListener listener, int selectedDeck)
    {
        _listener = listener;
        _selectedDeck = selectedDeck;
    }

    public void UpdateDeckList(IEnumerable<CardDeck> decks)
    {
        foreach (CardDeck deck in decks)
        {
            // The slot widget is looked up by DeckId, so every id must be a valid index into
            // _deckList.
            UI2DSprite sprite = _deckList[deck.DeckId];
            Sprite incompleteSprite = UIHelper.Instance.DeckSelectionSprites[_incompleteDeckSpriteId];
            Sprite completeSprite = UIHelper.Instance.DeckSelectionSprites[_completeDeckSpriteId];
            Sprite emptySprite = UIHelper.Instance.DeckSelectionSprites[_emptyDeckSpriteId];
            UILabel emptyDeckLabel = sprite.transform.FindChild("EmptyDeckLabel").GetComponent<UILabel>();
            NGUITools.SetActive(emptyDeckLabel.gameObject, false);
            // The card count picks the look: 1 to 39 is incomplete, exactly 40 is complete, and 0
            // is empty with its label shown. Other counts leave the sprite as it was.
            if (deck.Count < 40 && deck.Count > 0)
            {
                sprite.sprite2D = incompleteSprite;
            }
            else if (deck.Count == 40)
            {
                sprite.sprite2D = completeSprite;
            }
            else if (deck.Count == 0)
            {
                sprite.sprite2D = emptySprite;
                NGUITools.SetActive(emptyDeckLabel.gameObject, true);
            }
            Sprite selectedSprite = UIHelper.Instance.DeckSelectionSprites[_selectedDeckSprite];

            // The selected sprite replaces only the complete one, so a selected deck with fewer
            // than 40 cards gets no highlight.
            if (deck.DeckId == _selectedDeck && deck.Count == 40)
            {
                sprite.sprite2D = selectedSprite;
            }

            UILabel deckName = sprite.transform.FindChild("DeckName").GetComponent<UILabel>();
            bool isDeckNameContainsSomething = !string.IsNullOrEmpty(deck.DeckName);
            NGUITools.SetActive(deckName.gameObject, isDeckNameContainsSomething);
            deckName.text = !isDeckNameContainsSomething ? string.Empty : deck.DeckName;
            
            // Only named decks get a rename handler; the label's parameter carries the deck id for
            // OnRenameDeckClick.
            if (isDeckNameContainsSomething)
            {
                UIEventListener deckNameListener = deckName.GetComponent<UIEventListener>();
                deckNameListener.parameter = deck.DeckId;
                deckNameListener.onClick = OnRenameDeckClick;
            }

            UIEventListener deckListener = _deckList[deck.DeckId].GetComponent<UIEventListener>();
            deckListener.parameter = deck.DeckId;
            deckListener.onClick = OnDeckClick;
        }
    }

    private void OnRenameWindowClick(GameObject go)
    {
        NGUITools.SetActive(_renameDeckWindow.gameObject, false);
    }

    private void OnRenameDeckClick(GameObject go)
    {
        // The label's UIEventListener parameter holds the deck id; the input is prefilled with the
        // current name and focused.
        _deckForRename = (int)go.GetComponent<UIEventListener>().parameter;
        NGUITools.SetActive(_renameDeckWindow.gameObject, true);
        _deckNameInput.value = go.GetComponent<UILabel>().text;
        _deckNameInput.isSelected = true;
    }

    private void OnRenameDeckSubmit()
    {
        // The listener updates the stored deck and this method sets the label directly, so the
        // list is not rebuilt.
        _listener.RenameDeck(_deckForRename, _deckNameInput.value);
        UILabel deckName = _deckList[_deckForRename].transform.FindChild("DeckName").GetComponent<UILabel>();
        deckName.text = _deckNameInput.value;
        NGUITools.SetActive(_renameDeckWindow.gameObject,false);
    }

    private void OnDeckClick(GameObject go)
    {
        // The parameter is the DeckId set in UpdateDeckList; the listener then switches screens.
        int deckIndex = (int)go.GetComponent<UIEventListener>().parameter;
        _listener.SelectDeck(deckIndex);
    }

    private void OnHomeButtonClick(GameObject go)
    {
        AudioController.Instance.PlayButtonSound();
        _listener.Back();
    }

    private IEnumerator DecksResizer()
    {
        // After a 0.2 s wait the panel's clip region is split into a 4 by 3 grid; e.g. a 1200 by
        // 600 region gives 300 by 200 cells and 265-wide sprites.
        yield return new WaitForSeconds(0.2f);
        Vector4 panelBaseClipRegion = _scrollView.panel.baseClipRegion;
        Vector2 scrollFieldSize = new Vector2(panelBaseClipRegion.z, _scrollView.panel.baseClipRegion.w);
        GameLogger.Log(scrollFieldSize);

        _deckGrid.cellWidth = scrollFieldSize.x / 4;
        _deckGrid.cellHeight = scrollFieldSize.y / 3;

        int deckSpriteWidth = (int)_deckGrid.cellWidth - 35;
        foreach (var sprite in _deckList)
        {
            sprite.width = deckSpriteWidth;
        }
        
        // repositionNow makes the grid lay out its children again with the new cell sizes.
        _deckGrid.repositionNow = true;
    }

    private IEnumerator ResizeBackground()
    {
        yield return new WaitForEndOfFrame();

        var background = transform.FindChild("Background").GetComponent<UI2DSprite>();

        background.leftAnchor.target = UIRoot.list[0].transform;
        background.rightAnchor.target = UIRoot.list[0].transform;

        background.leftAnchor.relative = 0;
        background.rightAnchor.relative = 1;

        background.leftAnchor.absolute = 0;
        background.rightAnchor.absolute = 0;

        background.ResetAnchors();
    }
}
