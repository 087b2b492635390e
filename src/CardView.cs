using System;
using UnityEngine;

/// <summary>
/// The battle's picture of one GameCard: its face (name, cost, strength, health, duration), the
/// back that covers cards the player may not see, and the glow shown while it is placed or picks a
/// target. A long press opens the card's full definition. Dragging and the double tap that
/// activates the card are handled by the UIDragDropCard on the same object.
/// </summary>
public class CardView : MonoBehaviour
{
    /// <summary>
    /// The size the card's art and effect animations are made for; GameView scales them by the size
    /// a board slot really has.
    /// </summary>
    public static readonly Vector2 BaseCardSize = new Vector2(180f, 255f);

    /// <summary>
    /// How long a press must last to open the card's definition.
    /// </summary>
    private const float LongPressDelay = 0.7f;

    [SerializeField]
    private UIWidget _cardContent;

    [SerializeField]
    private UI2DSprite _cardIconSprite;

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
    private UI2DSprite _glowAnimation;

    private GameObject _backSide;

    private bool _isFaceShown = true;

    private bool _isPressed;

    private float _pressStartTime;

    private string _loadedSpriteName;

    /// <summary>
    /// Called on a double tap, when the player wants to use the card's ability.
    /// </summary>
    public Action<CardView> OnCardActivated;

    public GameCard Card { get; private set; }

    public UIWidget CardWidget
    {
        get { return GetComponent<UIWidget>(); }
    }

    /// <summary>
    /// The card's picture; its child "Back" is the back side.
    /// </summary>
    public UIWidget CardContent
    {
        get { return _cardContent; }
    }

    public UI2DSprite GlowAnimation
    {
        get { return _glowAnimation; }
    }

    /// <summary>
    /// The animation moving the view now, None when it stands still.
    /// </summary>
    public AnimationType AnimationInProgress { get; set; }

    /// <summary>
    /// While set, the card can be neither dragged nor activated (the opponent's turn, or another card
    /// picking its target).
    /// </summary>
    public bool IsActionsBlocked { get; private set; }

    /// <summary>
    /// Binds the view to its card; the view follows the card's changes from then on.
    /// </summary>
    public void Init(GameCard card)
    {
        Card = card;
        Card.OnModelChanged = OnModelChanged;
        AnimationInProgress = AnimationType.None;
        _backSide = _cardContent.transform.FindChild("Back").gameObject;
        _isFaceShown = !_backSide.activeSelf;

        UpdateCardProperties();
        UpdateFace();
        LoadImage();
    }

    public void SetSize(Vector2 size)
    {
        CardWidget.width = (int)size.x;
        CardWidget.height = (int)size.y;
        _cardContent.width = (int)size.x;
        _cardContent.height = (int)size.y;
    }

    public void EnableCollider(bool enable)
    {
        GetComponent<Collider>().enabled = enable;
    }

    public void BlockCardActions(bool block)
    {
        IsActionsBlocked = block;
    }

    /// <summary>
    /// Turns the card face up, as a spy effect does with a card in hand or a trap on the board.
    /// </summary>
    public void RevealCard()
    {
        NGUITools.SetActive(_backSide, false);
        UpdateFace();
    }

    public void Dispose()
    {
        if (Card != null && Card.OnModelChanged == (Action)OnModelChanged)
        {
            Card.OnModelChanged = null;
        }

        OnCardActivated = null;

        if (!string.IsNullOrEmpty(_loadedSpriteName))
        {
            _cardIconSprite.sprite2D = null;
            DownloadAssetsController.Instance.AssetRemoved(_loadedSpriteName, AssetType.GameCard, 0.5f);
            _loadedSpriteName = null;
        }
    }

    void Update()
    {
        if (_isPressed && Time.time - _pressStartTime >= LongPressDelay)
        {
            _isPressed = false;
            // Hidden cards keep their secret.
            if (_isFaceShown && Card != null)
            {
                GameCardDefinitionView.Create(Card);
            }
        }
    }

    void LateUpdate()
    {
        // The back is shown and hidden by the GameView and the animations, so the face follows it
        // here.
        if (_backSide != null && _isFaceShown == _backSide.activeSelf)
        {
            UpdateFace();
        }
    }

    void OnPress(bool isPressed)
    {
        _isPressed = isPressed;
        _pressStartTime = Time.time;
    }

    void OnDragStart()
    {
        _isPressed = false;
    }

    private void OnModelChanged()
    {
        UpdateCardProperties();
    }

    private void UpdateCardProperties()
    {
        bool hasStats = Card.IsForce || Card.Strength > 0 || Card.Health > 0;

        _cardNameLabel.text = Card.DisplayName;
        _energyCostLabel.text = Card.CastCost.ToString();
        _damageLabel.text = Card.Strength.ToString();
        _healthPointsLabel.text = Card.Health.ToString();
        _durationLabel.text = Card.Duration.ToString();

        NGUITools.SetActive(_damageLabel.gameObject, _isFaceShown && hasStats);
        NGUITools.SetActive(_healthPointsLabel.gameObject, _isFaceShown && hasStats);
        NGUITools.SetActive(_durationLabel.gameObject, _isFaceShown && Card.Duration > 0);

        // An exhausted card is shown dimmed.
        _cardContent.alpha = Card.Ready ? 1f : 0.6f;
    }

    /// <summary>
    /// The face's texts show only while the back is hidden, and the object is named after the card
    /// only then, so a hidden card tells nothing.
    /// </summary>
    private void UpdateFace()
    {
        _isFaceShown = !_backSide.activeSelf;
        gameObject.name = _isFaceShown ? Card.Name : "Card";

        NGUITools.SetActive(_cardNameLabel.gameObject, _isFaceShown);
        NGUITools.SetActive(_energyCostLabel.gameObject, _isFaceShown);
        UpdateCardProperties();
    }

    private void LoadImage()
    {
        IReadOnlyCardDefinition definition = Card.CardDefinition;
        DownloadAssetsController.Instance.LoadCardSpriteAsync(_cardIconSprite.width, _cardIconSprite.height, AssetType.GameCard,
            definition.ImageName, definition.Series.ToString(), true, sprite =>
            {
                // The view may be gone, or bound to another card, by the time the sprite comes.
                if (sprite == null || this == null || Card == null || Card.CardDefinition != definition)
                {
                    return;
                }

                _cardIconSprite.sprite2D = sprite;
                _loadedSpriteName = sprite.name;
            });
    }
}
