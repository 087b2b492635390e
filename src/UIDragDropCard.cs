using System;
using UnityEngine;

/// <summary>
/// Drag and drop of a battle card. A card from the hand dropped on a board slot is placed there, a
/// ready elusive card dropped on a slot moves there, a card dropped on the player's discard pile is
/// discarded, and a card that picks the target of its ability (SetMovableForTarget) is dropped on
/// its target. The GameView answers through the callbacks whether the move was taken; a card whose
/// move was not taken goes back where it came from. A double tap activates the card.
/// </summary>
public class UIDragDropCard : UIDragDropItem
{
    /// <summary>
    /// Raised with true when a card starts being dragged and with false when it is dropped.
    /// </summary>
    public static event Action<bool> OnDragging;

    /// <summary>
    /// (card, slot index, slot type, dropped on a slot) -> the card was placed.
    /// </summary>
    public Func<GameCard, int, SlotType, bool, bool> OnCardRelease;

    /// <summary>
    /// As OnCardRelease, for a ready elusive card moving on the board.
    /// </summary>
    public Func<GameCard, int, SlotType, bool, bool> OnElusiveCardRelease;

    public Action<GameCard> OnCardDragStart;

    /// <summary>
    /// (card) -> the card was discarded.
    /// </summary>
    public Func<GameCard, bool> OnCardDiscarded;

    /// <summary>
    /// (card, slot index, slot type) -> the target was taken.
    /// </summary>
    public Func<GameCard, int, SlotType, bool> OnSelectTarget;

    private CardView _cardView;

    private bool _isCardDragged;

    private Transform _startParent;

    private int _startSiblingIndex;

    private Vector3 _startPosition;

    /// <summary>
    /// Set while the card's ability waits for its target: the next drop picks the target.
    /// </summary>
    public bool IsMovableForTarget { get; private set; }

    private CardView View
    {
        get
        {
            if (_cardView == null)
            {
                _cardView = GetComponent<CardView>();
            }

            return _cardView;
        }
    }

    public void SetMovableForTarget(bool isMovable)
    {
        IsMovableForTarget = isMovable;
    }

    protected override void OnDragDropStart()
    {
        _startParent = transform.parent;
        _startSiblingIndex = transform.GetSiblingIndex();
        _startPosition = transform.localPosition;

        // A card picking a target may always be dragged; any other card only when the card allows it
        // and its actions are not blocked.
        GameCard card = View.Card;
        _isCardDragged = card != null && (IsMovableForTarget || !View.IsActionsBlocked && card.CanBeDragged);
        if (!_isCardDragged)
        {
            return;
        }

        base.OnDragDropStart();

        if (TutorialScreenView.Instance != null)
        {
            TutorialScreenView.Instance.IsDraggingCardStarted = true;
        }

        if (OnDragging != null)
        {
            OnDragging(true);
        }

        if (OnCardDragStart != null)
        {
            OnCardDragStart(card);
        }
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        if (_isCardDragged)
        {
            base.OnDragDropMove(delta);
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        bool wasDragged = _isCardDragged;
        _isCardDragged = false;
        // A refused drag never moved the card; it stays where it is now (an animation may be
        // taking it to its slot).
        if (!wasDragged)
        {
            return;
        }

        // The card goes back under its own parent first; a placed card is then moved to its slot.
        base.OnDragDropRelease(null);
        ReturnToStart();

        if (OnDragging != null)
        {
            OnDragging(false);
        }

        GameCard card = View.Card;
        CardContainer container = surface != null ? NGUITools.FindInParents<CardContainer>(surface) : null;
        int slotIndex = 0;
        SlotType slotType = SlotType.OurFront;
        bool isOnSlot = container != null && container.TryGetSlot(out slotIndex, out slotType);

        if (IsMovableForTarget)
        {
            if (isOnSlot)
            {
                if (OnSelectTarget != null && OnSelectTarget(card, slotIndex, slotType))
                {
                    MarkDroppedOnBoard();
                }
            }
            else if (OnCardRelease != null)
            {
                // Dropped beside any slot: the card keeps waiting for its target, and the view is
                // tidied up as after a failed placement.
                OnCardRelease(card, slotIndex, slotType, false);
            }

            return;
        }

        if (!isOnSlot && IsPlayerDiscardPile(surface))
        {
            if (OnCardDiscarded != null)
            {
                OnCardDiscarded(card);
            }

            return;
        }

        bool isElusiveMove = card.IsReadyElusiveOnBoard;
        Func<GameCard, int, SlotType, bool, bool> release = isElusiveMove ? OnElusiveCardRelease : OnCardRelease;
        if (release == null || !release(card, slotIndex, slotType, isOnSlot))
        {
            return;
        }

        // A card placed from the hand has no move of its own (spells and elusive moves have theirs),
        // so it is moved from the hand to its slot here, as the AI's cards are.
        GameSlot slot = card.Container as GameSlot;
        if (!isElusiveMove && !card.IsAction && slot != null && !AnimationController.Instance.HasAnimationForCard(card, AnimationType.AnimateToBoard))
        {
            AnimationController.Instance.AddNewAnimationEffect(new AnimationEffect
            {
                TypeOfAnimation = AnimationType.AnimateToBoard,
                VictimOfAnimation = card,
                MoveFrom = card.Player.Hand,
                MoveTo = slot
            });
        }

        MarkDroppedOnBoard();
    }

    void OnDoubleClick()
    {
        if (!enabled || View.Card == null || View.IsActionsBlocked)
        {
            return;
        }

        if (TutorialScreenView.Instance != null)
        {
            TutorialScreenView.Instance.IsCardDoubleTapped = true;
        }

        if (View.OnCardActivated != null)
        {
            View.OnCardActivated(View);
        }
    }

    private void ReturnToStart()
    {
        if (_startParent == null)
        {
            return;
        }

        transform.parent = _startParent;
        transform.SetSiblingIndex(_startSiblingIndex);
        transform.localPosition = _startPosition;
        NGUITools.MarkParentAsChanged(gameObject);

        UIGrid grid = _startParent.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.repositionNow = true;
        }
    }

    private void MarkDroppedOnBoard()
    {
        if (TutorialScreenView.Instance != null)
        {
            TutorialScreenView.Instance.IsCardDroppedOnBoard = true;
        }
    }

    private bool IsPlayerDiscardPile(GameObject surface)
    {
        if (surface == null)
        {
            return false;
        }

        GameView gameView = NGUITools.FindInParents<GameView>(surface);
        if (gameView == null || gameView.PlayerUI.DiscardedDeck == null)
        {
            return false;
        }

        for (Transform t = surface.transform; t != null; t = t.parent)
        {
            if (t == gameView.PlayerUI.DiscardedDeck.transform)
            {
                return true;
            }
        }

        return false;
    }
}
