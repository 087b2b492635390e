using UnityEngine;

/// <summary>
/// Full card details for the deck designer and the store. It is used two ways: as a popup for one
/// card (Create), or as one page of the deck designer's definitions grid (Init), where the next and
/// previous buttons page through the series and close hides the grid. The art is loaded while the
/// card is shown and released when it is left.
/// </summary>
public class CardDefinitionView : MonoBehaviour
{
    [SerializeField]
    private UILabel _cardNameLabel;

    [SerializeField]
    private UILabel _energyCostLabel;

    [SerializeField]
    private UILabel _damageLabel;

    [SerializeField]
    private UILabel _healthPointsLabel;

    [SerializeField]
    private UILabel _abilityLabel;

    [SerializeField]
    private UILabel _durationLabel;

    [SerializeField]
    private UI2DSprite _cardIconSprite;

	[SerializeField]
	private UI2DSprite _quickIconSprite;

	[SerializeField]
	private UI2DSprite _elusiveIconSprite;

	[SerializeField]
	private UI2DSprite _shieldIconSprite;

	[SerializeField]
	private UI2DSprite _durationIconSprite;

    [SerializeField]
    private UI2DSprite _rarityCardSprite;

    [SerializeField]
    private UI2DSprite _cardTypeIconSprite;

    [SerializeField]
    private UI2DSprite _seriesIconSprite;

    [SerializeField]
    private UIEventListener _closePopUpButton;

    [SerializeField]
    private UIEventListener _nextCardButton;

    [SerializeField]
    private UIEventListener _previousCardButton;

    [SerializeField]
    private Sprite _artPendingSprite;

    [SerializeField]
    private Sprite[] _raritySprites;

    [SerializeField]
    private Sprite[] _villianRaritySprites;

    private GameCard _card;

    private int _cardId;

    private bool _isLastCard;

    /// <summary>
    /// True for a popup made by Create; false for a page of the definitions grid.
    /// </summary>
    private bool _isPopUp;

    private bool _isCardOpened = true;

    private ICardDefinitionViewListener _listener;

    private Color _goldColor = new Color(255f / 255f, 0.867f, 0f / 255f);

    void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    void Start()
    {
        _closePopUpButton.onClick = OnClosePopUpButtonClicked;
        _nextCardButton.onClick = OnNextCardButtonClicked;
        _previousCardButton.onClick = OnPreviousCardButtonClicked;
    }

    /// <summary>
    /// Opens a popup for one card, with no paging. The canvas is hidden while it is open.
    /// </summary>
    public static CardDefinitionView Create(bool isCardOpened, IReadOnlyCardDefinition cardDefinition)
    {
        var view = UIHelper.Instance.CreatePrefab<CardDefinitionView>(PrefabName.CardDefinitionPopUp, null);
        view._isPopUp = true;
        view._isCardOpened = isCardOpened;
        view.Init(0, cardDefinition, true, null);
        UIHelper.Instance.ShowHideCanvas(false);
        view.LoadImage();
        return view;
    }

    /// <summary>
    /// Binds a card to this page. cardId is the page's index in the definitions grid; the art is
    /// loaded only when the page is shown.
    /// </summary>
    public void Init(int cardId, IReadOnlyCardDefinition cardDefinition, bool isLastCard, ICardDefinitionViewListener listener)
    {
        UnloadImage();
        _cardId = cardId;
        _isLastCard = isLastCard;
        _listener = listener;
        _card = GameCard.CardWithDefinition(cardDefinition);
        SetCardProperties();
        // Same mask scale as the other card views: 256/180 by 256/255.
        if (_cardIconSprite.material != null)
        {
            float x = 256f / 180f;
            float y = 256f / 255f;
            _cardIconSprite.material.SetTextureScale("_Mask", new Vector2(x, y));
        }
    }

    /// <summary>
    /// Shows this page of the definitions grid: centres the grid on it, loads its art and tells the
    /// listener which card is shown.
    /// </summary>
    public void ShowClickedCard(int clickedCardId)
    {
        _cardId = clickedCardId;
        var grid = transform.parent.parent;
        NGUITools.SetActive(grid.gameObject, true);
        var centerOnChild = grid.GetComponent<UICenterOnChild>();
        if (centerOnChild != null)
        {
            centerOnChild.CenterOn(transform.parent);
        }

        if (_listener != null)
        {
            _listener.CurrentShownCard = clickedCardId;
        }

        LoadImage();
    }

    private void OnClosePopUpButtonClicked(GameObject go)
    {
        UnloadImage();
        if (_isPopUp)
        {
            UIHelper.Instance.ShowHideCanvas(true);
            // The view sits one level under the popup's root, which is removed whole.
            Destroy(transform.parent.gameObject);
            return;
        }

        NGUITools.SetActive(transform.parent.parent.gameObject, false);
    }

    private void OnNextCardButtonClicked(GameObject go)
    {
        ShowNeighbour(_cardId + 1);
    }

    private void OnPreviousCardButtonClicked(GameObject go)
    {
        ShowNeighbour(_cardId - 1);
    }

    /// <summary>
    /// The grid's children are the pages in card order, each holding its view as child 0.
    /// </summary>
    private void ShowNeighbour(int cardId)
    {
        var grid = transform.parent.parent;
        if (_isPopUp || cardId < 0 || cardId >= grid.childCount)
        {
            return;
        }

        UnloadImage();
        grid.GetChild(cardId).GetChild(0).GetComponent<CardDefinitionView>().ShowClickedCard(cardId);
    }

    private void LoadImage()
    {
        if (_card == null || (_cardIconSprite.sprite2D != null && _cardIconSprite.sprite2D != _artPendingSprite))
        {
            return;
        }

        var card = _card;
        DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardIconSprite.width, _cardIconSprite.height, AssetType.DefinitionCard, _card.CardDefinition.ImageName, _card.Series.ToString(), _isCardOpened,
            sprite =>
            {
                // A card changed or left while loading gives its art straight back.
                if (_card != card || sprite == null)
                {
                    if (sprite != null)
                    {
                        DownloadAssetsController.Instance.AssetRemoved(sprite.name, AssetType.DefinitionCard, 0f);
                    }
                    else
                    {
                        _cardIconSprite.sprite2D = _artPendingSprite;
                    }
                    return;
                }

                _cardIconSprite.sprite2D = sprite;
            });
    }

    private void UnloadImage()
    {
        if (_cardIconSprite.sprite2D != null && _cardIconSprite.sprite2D != _artPendingSprite)
        {
            var name = _cardIconSprite.sprite2D.name;
            _cardIconSprite.sprite2D = _artPendingSprite;
            DownloadAssetsController.Instance.AssetRemoved(name, AssetType.DefinitionCard, 0f);
        }
    }

    private void SetCardProperties()
    {
        NGUITools.SetActive(_quickIconSprite.gameObject, _card.Fast);
        NGUITools.SetActive(_elusiveIconSprite.gameObject, _card.Agile);
        NGUITools.SetActive(_shieldIconSprite.gameObject, _card.Shield > 0);
        NGUITools.SetActive(_durationIconSprite.gameObject, _card.Duration > 0);
        _durationLabel.text = _card.Duration.ToString();

        // A card with strength or health shows the Ranger type icon; the card model keeps its type.
        CardType type = _card.TypeOfCard;
        var critter = _card.Strength > 0 || _card.Health > 0;
        if (critter)
        {
            type = CardType.Ranger;
        }

        _cardTypeIconSprite.sprite2D = UIHelper.Instance.GetCardTypeIconSprite(IconSize.Large, type);

        // A popup shows one card, so it has no paging.
        _previousCardButton.gameObject.SetActive(!_isPopUp && _cardId != 0);
        _nextCardButton.gameObject.SetActive(!_isPopUp && !_isLastCard);

        _seriesIconSprite.sprite2D = UIHelper.Instance.GetSeriesSprite(_card.Series);
        // Villain cards use their own rarity sprite set, indexed by the same enum.
        var raritySprites = _card.Series == Series.Villain ? _villianRaritySprites : _raritySprites;
        var rarity = (int)_card.Rarity;
        _rarityCardSprite.sprite2D = raritySprites != null && rarity < raritySprites.Length ? raritySprites[rarity] : null;

        NGUITools.SetActive(_damageLabel.gameObject, critter);
        NGUITools.SetActive(_healthPointsLabel.gameObject, critter);

        _cardNameLabel.text = _card.DisplayName;
        _cardNameLabel.color = _card.CardDefinition.UniqueNumber > 0 ? _goldColor : Color.white;

        _energyCostLabel.text = _card.CastCost.ToString();
        _damageLabel.text = _card.Strength.ToString();
        _healthPointsLabel.text = _card.Health.ToString();
        _abilityLabel.text = _card.AbilityText;
    }
}
