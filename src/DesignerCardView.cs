/*
 * Displays one card in the deck designer, either in the collection grid or in the deck list
 * (InDeck), filling icons and labels from a GameCard and fetching its art through
 * DownloadAssetsController. Init binds the card and fills the labels. LoadImage requests art and
 * releases it again if the view was hidden before the art arrived, and OnDisable also releases it.
 * A single click waits _clickSendDelay seconds in Update and is dropped if a double click came in
 * meanwhile, while a double click raises OnCardActivated at once.
 */
using System;
using UnityEngine;

public class DesignerCardView : MonoBehaviour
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
    private UILabel _cardsCountLabel;

    [SerializeField]
    private Material _cardAvailibleMaterial;

    [SerializeField]
    private Material _cardNotAvailibleMaterial;

    private GameCard _card;

    /// <summary>
    /// Opaque gold (red 1, green 0.867, blue 0) used for the names of unique cards.
    /// </summary>
    private Color _goldColor = new Color(255f / 255f, 0.867f, 0f / 255f);

    /// <summary>
    /// Seconds a single click waits in Update before it is handled, which leaves room for a double
    /// click to cancel it.
    /// </summary>
    private float _clickSendDelay = 0.5f;

    public Action<DesignerCardView> OnCardActivated;

    public bool IsRendererDisabled;

    /// <summary>
    /// Set by a double click so that the pending single click is discarded when its timer runs out.
    /// </summary>
    private bool _sendedDouble;

    private bool _startTimer;

    private float _delay;

    private bool _modelChanged;

    private GameObject _onceClickedOnCardGo;

    private Transform _cardsCollectionGridTransform;

    private bool _isVisible;

    private bool _isCardOpened;

    /// <summary>
    /// Asset type of the most recent art request; it is passed back when that art is released.
    /// </summary>
    private AssetType _loadedAssetType;

    /// <summary>
    /// Last count given to UpdateCount; the image load callback reads it to decide whether the
    /// count label shows.
    /// </summary>
    private int _count;

    public GameCard Card
    {
        get { return _card; }
    }

    public UI2DSprite CardSprite
    {
        get { return _cardIconSprite; }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; }
    }

    public bool InDeck { get; set; }

    public static Vector2 CollectionCardSize { get; set; }

    public static Vector2 DeckCardSize { get; set; }

    void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    void OnEnable()
    {
    }

    void Start()
    {
        GetComponent<UIEventListener>().onClick = OnCardClick;
        GetComponent<UIEventListener>().onDoubleClick = OnCardDoubleClick;   
    }

    void Update()
    {
        if (_startTimer)
        {
            _delay += Time.deltaTime;

            // Example: a click at 0 s and a double click at 0.2 s set _sendedDouble, so at 0.5 s
            // the timer ends, both flags are cleared and CardClickHandler never runs. Without a
            // double click, CardClickHandler runs on the first frame where the summed deltaTime
            // reaches 0.5 s.
            if (_delay >= _clickSendDelay)
            {
                if (!_sendedDouble)
                {
                    _startTimer = false;
                    _delay = 0;
                    CardClickHandler();
                }
                else
                {
                    _startTimer = false;
                    _delay = 0;
                    _sendedDouble = false;
                    return;
                }
            }
        }
    }

    void LateUpdate()
    {
        if (_modelChanged)
        {
            _modelChanged = false;
        }
    }

    void OnDisable()
    {
        // Art is released whenever the view is disabled, including when DeckCardPool hides it
        // through NGUITools.SetActive.
        UnloadImage(_loadedAssetType);
    }

    void OnBecameVisible()
    {
        if (IsRendererDisabled) return;
    }

    void OnBecameInvisible()
    {
        if (IsRendererDisabled) return;
    }

    private void OnCardDoubleClick(GameObject go)
    {
        GameLogger.Log("DOUBLE CLICK in " + _card);
        _sendedDouble = true;
        if (OnCardActivated != null)
        {
            OnCardActivated(this);
        }        
    }

    private void OnCardClick(GameObject go)
    {
        // Only arms the timer and remembers the clicked object; the click itself is handled later
        // in Update.
        _startTimer = true;
        _onceClickedOnCardGo = go;
        return;
    }

 

    public void Init(GameCard card, bool isDeckCard = false, bool isCardOpened = false)
    {
        if (_cardIconSprite == null)
        {
            _cardIconSprite = GetComponent<UI2DSprite>();
        }
        // The material is swapped only when the sprite already has one; isCardOpened picks the
        // available or the unavailable material, and it defaults to unavailable.
        if (_cardIconSprite.material != null)
        {
            if (isCardOpened)
            {
                _cardIconSprite.material = _cardAvailibleMaterial;
            }
            else
            {
                _cardIconSprite.material = _cardNotAvailibleMaterial;
            }

            // Scales the "_Mask" texture by 256/180, about 1.422, horizontally and by 256/255,
            // about 1.004, vertically.
            float x = 256f/180f;
            float y = 256f/255f;
            _cardIconSprite.material.SetTextureScale("_Mask", new Vector2(x, y));
        }

        _card = card;
        // Registers ModelChanged as the card's change callback, replacing any callback set earlier
        // on that GameCard.
        _card.OnModelChanged = ModelChanged;
        _isCardOpened = isCardOpened;
        SetCardProperties();
        // Collection views stop here; deck views also get layered depths and the cost label below.
        if (!isDeckCard) return;
        if (_cardIconSprite != null)
        {
            // Depths 100, 110 and 120 draw the icon under its first child sprite, and that sprite
            // under its label. The first child must carry a UI2DSprite and its own first child a
            // UILabel, which shows CastCostNumber.
            _cardIconSprite.depth = 100;
            _cardIconSprite.transform.GetChild(0).GetComponent<UI2DSprite>().depth = 110;
            _cardIconSprite.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().depth = 120;
            _cardIconSprite.transform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = _card.CardDefinition.CastCostNumber.ToString();
        }
        
    }

    private void SetCardProperties()
    {
        // Without the quick icon reference, every label and icon is left untouched.
        if (_quickIconSprite == null) return;

        NGUITools.SetActive(_quickIconSprite.gameObject, _card.Fast);
        NGUITools.SetActive(_elusiveIconSprite.gameObject, _card.Agile);
        NGUITools.SetActive(_shieldIconSprite.gameObject, _card.Shield > 0);
        NGUITools.SetActive(_durationIconSprite.gameObject, _card.Duration > 0);
        _durationLabel.text = _card.Duration.ToString();

        // Any card with strength or health is shown with the Ranger type icon; the card model keeps
        // its own type.
        var hasStats = _card.Strength > 0 || _card.Health > 0;
        var typeOfCard = _card.TypeOfCard;
        if (hasStats)
        {
            typeOfCard = CardType.Ranger;
        }
       
        _cardTypeIconSprite.sprite2D = UIHelper.Instance.GetCardTypeIconSprite(IconSize.Large, typeOfCard);
        // The rarity enum value is used as an index, so _raritySprites must hold one sprite per
        // rarity in enum order.
        _rarityCardSprite.sprite2D = _raritySprites[(int) _card.Rarity];


        NGUITools.SetActive(_damageLabel.gameObject, hasStats);
        NGUITools.SetActive(_healthPointsLabel.gameObject, hasStats);

        // DisplayName is used as a localization key.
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

    public void LoadImage()
    {
        // Art is requested only when no sprite is set or the placeholder is shown, so a call with
        // art already loaded does nothing.
        if (_cardIconSprite.sprite2D == _artPendingSprite || _cardIconSprite.sprite2D == null)
        {
            // Deck views load the CollectionCard asset and collection views the DefinitionCard
            // asset.
            var assetType = InDeck ? AssetType.CollectionCard : AssetType.DefinitionCard;
            _loadedAssetType = assetType;
            DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardIconSprite.width, _cardIconSprite.height, assetType, _card.CardDefinition.ImageName, _card.CardDefinition.Series.ToString(), _isCardOpened,
                sprite =>
                {
                    if (sprite != null)
                    {
                        _cardIconSprite.sprite2D = sprite;
                    }
                    else
                    {
                        _cardIconSprite.sprite2D = _artPendingSprite;
                    }

                    // A view hidden before the download finished releases the art at once instead
                    // of showing it, so IsVisible must be set before the call, as GetDeckCard
                    // does.
                    if (!IsVisible)
                    {
                        UnloadImage(_loadedAssetType);
                        return;
                    }
                    // Only visible views are activated here, and their collider is resized to the
                    // sprite.
                    NGUITools.SetActive(gameObject, true);
                    _cardIconSprite.ResizeCollider();
                    if (_cardsCountLabel != null)
                    {
                        NGUITools.SetActive(_cardsCountLabel.gameObject, _count > 0);
                    }
                });
        }
    }

    public void UpdateCount(int count)
    {
        if (_cardsCountLabel != null)
        {
            _count = count;
            _cardsCountLabel.text = count.ToString();
            // The count label shows only for collection views with a positive count.
            NGUITools.SetActive(_cardsCountLabel.gameObject, !InDeck && count > 0);
        }

        // Readiness is true for every deck view and for collection views with a count above zero;
        // for example, count 0 in the collection gives the unavailable material.
        UpdateCardReady(InDeck || (!InDeck && count > 0));
    }

    public void EnableCollider(bool enable)
    {
        GetComponent<Collider>().enabled = enable;
    }

    private void ModelChanged()
    {
        _modelChanged = true;
    }

    private void UpdateCardReady(bool ready)
    {
        // Deck views keep whatever material they have.
        if(InDeck) return;
        _cardIconSprite.material = !ready ? _cardNotAvailibleMaterial : _cardAvailibleMaterial;
        _cardIconSprite.MarkAsChanged();
        // Refreshing the parent panel makes the material change show.
        UIPanel panel = NGUITools.FindInParents<UIPanel>(_cardIconSprite.gameObject);
        panel.Refresh();
    }

    private void CardClickHandler()
    {
        // Deck views open a CardDefinitionView for the card. Collection views instead use the
        // clicked object's parameter as an index into the grid under "CardsDefinitionsScrollView",
        // found four parents up, and call ShowClickedCard on the first child of that grid entry.
        if (InDeck)
        {
            CardDefinitionView.Create(InDeck, _card.CardDefinition);
            return;
        }

        // Convert.ToInt32 throws if the parameter is not numeric.
        var id = Convert.ToInt32(_onceClickedOnCardGo.GetComponent<UIEventListener>().parameter);
        _cardsCollectionGridTransform = transform.parent.parent.parent.parent.FindChild("CardsDefinitionsScrollView").GetChild(0);
        NGUITools.SetActive(_cardsCollectionGridTransform.gameObject, true);
        var card = _cardsCollectionGridTransform.transform.GetChild(id);
                                                
        card.GetChild(0).GetComponent<CardDefinitionView>().ShowClickedCard(id);
    }

    private void UnloadImage(AssetType assetType)
    {
        // Null means nothing is loaded, and the placeholder is never reported to AssetRemoved.
        if (_cardIconSprite.sprite2D != null && _cardIconSprite.sprite2D != _artPendingSprite)
        {
            var name = _cardIconSprite.sprite2D.name;
            _cardIconSprite.sprite2D = null;
            DownloadAssetsController.Instance.AssetRemoved(name, assetType, 0);
        }
    }

    public void LoadCardImage(AssetType assetType)
    {
        // Releases the art of the previous asset type before requesting the new one. The request
        // always sets the opened flag, skips the visibility check that LoadImage does, and falls
        // back to the placeholder when no sprite comes back.
        UnloadImage(_loadedAssetType);
        _loadedAssetType = assetType;
        DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardIconSprite.width, _cardIconSprite.height, assetType, _card.CardDefinition.ImageName, _card.CardDefinition.Series.ToString(), true,
            sprite =>
            {
                _cardIconSprite.sprite2D = sprite ?? _artPendingSprite;
            });
    }
}
