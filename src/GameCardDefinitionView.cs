/*
 * Shows a pop-up with the full details of one GameCard, including ability text, a series icon and
 * larger art. Create instantiates the prefab through UIHelper and calls Init, which fills every
 * label and icon. The art is fetched only while Unity reports the renderer as visible to a camera,
 * and it is released again when the renderer becomes invisible. UIHelper.ShowHideCanvas is turned
 * off while the pop-up is enabled and back on when it is disabled.
 */
using UnityEngine;

public class GameCardDefinitionView : MonoBehaviour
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
    private UI2DSprite _backgroundSprite;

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

    private bool _isLastCard;

    private int _cardId;

    private Color _goldColor = new Color(255f / 255f, 0.867f, 0f / 255f);

    /// <summary>
    /// True between OnBecameVisible and OnBecameInvisible; it stops a second load and lets the load
    /// callback tell whether the view is still visible.
    /// </summary>
    private bool _isCardDefinitionVisible;

    private bool _isCardOpened;

    void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    void OnEnable()
    {
        UIHelper.Instance.ShowHideCanvas(false);
    }

    void Start()
    {
        _closePopUpButton.onClick = OnClosePopUpButtonClicked;
        _nextCardButton.onClick = OnNextCardButtonClicked;
        _previousCardButton.onClick = OnPreviousCardButtonClicked;
    }

    void OnBecameVisible()
    {
        if (_isCardDefinitionVisible == false)
        {
            _isCardDefinitionVisible = true;

            // A card posing as another shows that card's image: a non-empty PosingAs replaces the
            // image name, and a PosingAsSeries other than None replaces the series.
            var imageName = !string.IsNullOrEmpty(_card.PosingAs) ? _card.PosingAs : _card.CardDefinition.ImageName;
            var imageSeries = _card.PosingAsSeries == Series.None ? _card.Series.ToString() : _card.PosingAsSeries.ToString();
            DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardIconSprite.width, _cardIconSprite.height, AssetType.DefinitionCard, imageName, imageSeries, true,
                sprite =>
                {
                    // Art that arrives after the view became invisible is not assigned.
                    if(_isCardDefinitionVisible == false) return;
                    if (sprite != null)
                    {
                        _cardIconSprite.sprite2D = sprite;
                    }
                    else
                    {
                        _cardIconSprite.sprite2D = _artPendingSprite;
                    }
                });
        }
    }

    void OnBecameInvisible()
    {
        if (_isCardDefinitionVisible)
        {
            _isCardDefinitionVisible = false;
            // Skips null and the placeholder, so only downloaded art is reported to AssetRemoved.
            if (_cardIconSprite.sprite2D != null && _cardIconSprite.sprite2D != _artPendingSprite)
            {
                var name = _cardIconSprite.sprite2D.name;
                _cardIconSprite.sprite2D = null;
                DownloadAssetsController.Instance.AssetRemoved(name, AssetType.DefinitionCard, 0f);
            }
        }
        
    }

    void OnDisable()
    {
        UIHelper.Instance.ShowHideCanvas(true);
    }

    public static GameCardDefinitionView Create(GameCard card)
    {
        // Passes null as the parent argument to CreatePrefab.
        var panel = UIHelper.Instance.CreatePrefab<GameCardDefinitionView>(PrefabName.GameCardDefinitionPopUp, null);
        panel.Init(card);
        return panel;
    }

    private void Init(GameCard card)
    {
        _card = card;
        SetCardProperties();
        float x = 256f / 180f;
        float y = 256f / 255f;

        // Same mask scale as the designer card view: 256/180 by 256/255.
        _cardIconSprite.material.SetTextureScale("_Mask", new Vector2(x, y));
    }

    private void OnClosePopUpButtonClicked(GameObject go)
    {
        // Destroys the parent object, so the whole pop-up goes, not only this component's object.
        Destroy(transform.parent.gameObject);
    }

    private void OnNextCardButtonClicked(GameObject go)
    {
    }

    private void OnPreviousCardButtonClicked(GameObject go)
    {
    }

    private void SetCardProperties()
    {
        NGUITools.SetActive(_quickIconSprite.gameObject, _card.Fast);
        NGUITools.SetActive(_elusiveIconSprite.gameObject, _card.Agile);
        NGUITools.SetActive(_shieldIconSprite.gameObject, _card.Shield > 0);
        NGUITools.SetActive(_durationIconSprite.gameObject, _card.Duration > 0);
        _durationLabel.text = _card.Duration.ToString();

        CardType type = _card.TypeOfCard;

        var critter = _card.Strength > 0 || _card.Health > 0;
        if (critter)
        {
            type = CardType.Ranger;
        }
       
        _cardTypeIconSprite.sprite2D = UIHelper.Instance.GetCardTypeIconSprite(IconSize.Large, type);
      
        // Previous is hidden at index 0 and next when _isLastCard is set; neither button is shown
        // again here.
        if (_cardId == 0)
        {
            _previousCardButton.gameObject.SetActive(false);
        }

        if (_isLastCard)
        {
            _nextCardButton.gameObject.SetActive(false);
        }

        _seriesIconSprite.sprite2D = UIHelper.Instance.GetSeriesSprite(_card.Series);
        var rarity = _card.Rarity;
        // Villain cards take their rarity frame from _villianRaritySprites, which is indexed by
        // rarity enum value like _raritySprites.
        if (_card.Series == Series.Villain)
        {
            _rarityCardSprite.sprite2D = _villianRaritySprites[(int)rarity];
        }
        else
        {
            _rarityCardSprite.sprite2D = _raritySprites[(int)rarity];
        }

        NGUITools.SetActive(_damageLabel.gameObject, critter);
        NGUITools.SetActive(_healthPointsLabel.gameObject, critter);

		// DisplayName is shown as stored, without a localization lookup.
		_cardNameLabel.text = _card.DisplayName;

		// Gold marks a card whose definition has a UniqueNumber above zero.
		if (_card.CardDefinition.UniqueNumber > 0)
        {
            _cardNameLabel.color = _goldColor;
        }
        else
        {
            _cardNameLabel.color = Color.white;
        }
        
        _energyCostLabel.text = _card.CastCost.ToString();
        _damageLabel.text = _card.Strength.ToString();
        _healthPointsLabel.text = _card.Health.ToString();
        _abilityLabel.text = _card.AbilityText;
    }

    public void ShowClickedCard(int clickedCardId)
    {
        // Sets the target of a SpringPanel three parents up to the origin, if that ancestor has
        // one.
        var sp = transform.parent.parent.parent.GetComponent<SpringPanel>();
        if (sp != null) sp.target = Vector3.zero;
    }
}
