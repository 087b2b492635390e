using System;
using UnityEngine;

/// <summary>
/// Drag handler of the deck designer's cards. A collection card dropped on the deck (any object
/// under the deck area's UIDragDropContainer) is added to the deck when CanAddToDeck allows it; a
/// deck card dropped anywhere else goes back to the collection. The dragged view itself always
/// returns to its own grid: the deck changes only through the designer's callbacks.
/// </summary>
public class UIDragDropDeckCard : UIDragDropItem
{
    /// <summary>
    /// The designer's handler for a deck view joining the deck. A drop does not call it with the
    /// dragged collection view; the activation used instead ends in it with a pooled deck view.
    /// </summary>
    public Action<DesignerCardView> OnCardAddedToDeck;

    public Action<DesignerCardView> OnCardReturnedToCollection;

    public Func<GameCard, bool> CanAddToDeck;

    protected override void OnDragDropRelease(GameObject surface)
    {
        var cardView = GetComponent<DesignerCardView>();
        bool isDroppedOnDeck = surface != null && NGUITools.FindInParents<UIDragDropContainer>(surface) != null;

        // Released with no surface, the view goes back to the grid it was dragged from.
        base.OnDragDropRelease(null);

        if (cardView == null || cardView.Card == null)
        {
            return;
        }

        if (cardView.InDeck)
        {
            if (!isDroppedOnDeck && OnCardReturnedToCollection != null)
            {
                OnCardReturnedToCollection(cardView);
            }
            return;
        }

        if (isDroppedOnDeck && CanAddToDeck != null && CanAddToDeck(cardView.Card))
        {
            // A collection view stays in the collection: its activation, the same path as a double
            // click, takes a deck view from the designer's pool and adds that one.
            if (cardView.OnCardActivated != null)
            {
                cardView.OnCardActivated(cardView);
            }
        }
    }
}
