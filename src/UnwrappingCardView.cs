/*
 * Shows a card revealed while unwrapping, and a click on it opens its CardDefinitionView. Init
 * makes the UI2DSprite on the same object the art target and requests the DefinitionCard art; when
 * the art arrives, it fills the labels and activates the object. StartRevealAnimation and
 * IsAnimationFinished let a caller play the reveal and poll for its end, and Dispose releases the
 * downloaded art.
 */
using UnityEngine;

public class UnwrappingCardView : MonoBehaviour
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
    private UI2DSprite _cardTypeIconSprite;

    [SerializeField]
    private UI2DSprite _rarityCardSprite;

    [SerializeField]
    private Sprite[] _raritySprites;

    [SerializeField]
    private Sprite _artPendingSprite;

    [SerializeField]
    private UILabel _upgradeText;

    private Vector2 BaseCardSize = new Vector2(120f, 170f);

    private GameCard _card;

    private Color _goldColor = new Color(255f / 255f, 0.867f, 0f / 255f);

    private UI2DSprite _cardImage;

    private AssetType _loadedAssetType;

    public UI2DSprite CardSprite
    {
        get { return _cardImage; }
    }

    public static Vector2 CollectionCardSize { get; set; }

    void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    void Start()
    {
        GetComponent<UIEventListener>().onClick = OnCardClick;
    }

    void OnCardClick(GameObject go)
    {
        CardDefinitionView.Create(true, _card.CardDefinition);
    }

    public void Init(GameCard card)
    {
        _cardImage = GetComponent<UI2DSprite>();
        _card = card;
        // Art is requested only while the sprite is empty or the placeholder, so a repeated Init
        // does not refill the labels or reactivate the object.
        if (_cardImage.sprite2D == _artPendingSprite || _cardImage.sprite2D == null)
        {
            _loadedAssetType = AssetType.DefinitionCard;
            DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardImage.width, _cardImage.height, _loadedAssetType, _card.CardDefinition.ImageName, _card.CardDefinition.Series.ToString(), true,
                sprite =>
                {
                    if (sprite != null)
                    {
                        _cardImage.sprite2D = sprite;
                    }
                    else
                    {
                        _cardImage.sprite2D = _artPendingSprite;
                    }

                    // Labels are filled, and the object made active, only after the art arrives.
                    SetCardProperties();
                    float x = 256f / 180f;
                    float y = 256f / 255f;

                    // Applies the same mask scale as the other card views, 256/180 by 256/255, to
                    // the material of _cardIconSprite.
                    _cardIconSprite.material.SetTextureScale("_Mask", new Vector2(x, y));
                    gameObject.SetActive(true);
                });
        }
    }

    public void StartRevealAnimation()
    {
        GetComponent<Animation>().Play();
    }

    public bool IsAnimationFinished()
    {
        // True whenever the Animation component is not playing, including before any clip was
        // started.
        return !GetComponent<Animation>().isPlaying;
    }

    public void ShowUpgradeText(CardRarity rarity)
    {
        // The rarity enum name builds the key "@Cards.Rarity." plus that name; the localized
        // result is upper-cased and placed into the localized upgrade message format.
        var rarityKey = LocalizationManager.Instance.GetLocalizedStringForKey("@Cards.Rarity." + rarity).ToUpper();
        _upgradeText.text = string.Format(LocalizationManager.Instance.GetLocalizedStringForKey("@Menus.UnwrappingCard.Upgraded.text"), rarityKey);
        NGUITools.SetActive(_upgradeText.gameObject, true);
    }

    public void Dispose()
    {
        UnloadImage();
    }

    private void UnloadImage()
    {
        if (_cardImage.sprite2D != null && _cardImage.sprite2D != _artPendingSprite)
        {
            var name = _cardImage.sprite2D.name;
            _cardImage.sprite2D = null;
            // Unlike the designer card view, this puts the placeholder back, so the card never
            // shows an empty sprite.
            _cardImage.sprite2D = _artPendingSprite;
            DownloadAssetsController.Instance.AssetRemoved(name, _loadedAssetType, 0f);
        }
    }

	private void SetCardProperties()
	{
		// Without the quick icon reference, nothing is filled.
		if (_quickIconSprite == null) return;

		NGUITools.SetActive(_quickIconSprite.gameObject, _card.Fast);
		NGUITools.SetActive(_elusiveIconSprite.gameObject, _card.Agile);
		NGUITools.SetActive(_shieldIconSprite.gameObject, _card.Shield > 0);
		NGUITools.SetActive(_durationIconSprite.gameObject, _card.Duration > 0);
		_durationLabel.text = _card.Duration.ToString();

		// Any card with strength or health uses the Ranger type icon and shows its damage and
		// health labels.
		var hasStats = _card.Strength > 0 || _card.Health > 0;
		var typeOfCard = _card.TypeOfCard;
		if (hasStats)
		{
			typeOfCard = CardType.Ranger;
		}
		_cardTypeIconSprite.sprite2D = UIHelper.Instance.GetCardTypeIconSprite(IconSize.Large, typeOfCard);
		_rarityCardSprite.sprite2D = _raritySprites[(int)_card.Rarity];


		NGUITools.SetActive(_damageLabel.gameObject, hasStats);
		NGUITools.SetActive(_healthPointsLabel.gameObject, hasStats);

		_cardNameLabel.text = LocalizationManager.Instance.GetLocalizedStringForKey(_card.DisplayName);

		if (_card.Unique)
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
	}

    private Color ColorByRarity(CardRarity rarity)
    {
        // Uncommon maps to orange (1, 0.4, 0), Rare to light grey 0.75 and MegaRare to the same
        // gold as unique names; any other rarity maps to white.
        switch (rarity)
        {
            case CardRarity.Uncommon:
                return new Color(255f / 255f, 102f / 255f, 0f/255f);
            case CardRarity.Rare:
                return new Color(0.75f, 0.75f, 0.75f);
            case CardRarity.MegaRare:
                return new Color(255f / 255f, 0.867f, 0f / 255f);
            default:
                return Color.white;
        }
    }
}
