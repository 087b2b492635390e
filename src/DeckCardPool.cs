/*
 * Keeps a fixed set of DesignerCardView objects for the deck list and reuses them. The constructor
 * stacks them as free views, and GetDeckCard pops one and sets it up for a card. RemoveDeckCard
 * and Clear hide views and push them back, and UsedCardViews lists the views currently handed out.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckCardPool
{
    private readonly Stack<DesignerCardView> _cardList = new Stack<DesignerCardView>(); 

    private readonly List<DesignerCardView> _usedCardViews = new List<DesignerCardView>();

    public List<DesignerCardView> UsedCardViews
    {
        get
        {
            return _usedCardViews;
        }
    }

    public DeckCardPool( IEnumerable<DesignerCardView> cardList)
    {
        foreach (var card in cardList)
        {
            _cardList.Push(card);
        }
    }

    public DesignerCardView GetDeckCard(GameCard cardForInit)
    {
        // Pop throws InvalidOperationException once every pooled view is in use; the pool never
        // creates new views.
        var card = _cardList.Pop();

        card.Init(cardForInit, isDeckCard: true);
        // InDeck must be set before UpdateCount, so that UpdateCardReady returns early instead of
        // applying the unavailable material for the count of -1.
        card.InDeck = true;
        card.UpdateCount(-1);
        card.IsVisible = true;
        card.LoadImage();
        _usedCardViews.Add(card);

        return card;
    }

    public void RemoveDeckCard(DesignerCardView cardView)
    {
        cardView.IsVisible = false;
        NGUITools.SetActive(cardView.gameObject, false);
        _usedCardViews.Remove(cardView);
        _cardList.Push(cardView);
    }

    public void Clear()
    {
        foreach (var card in _usedCardViews)
        {
            NGUITools.SetActive(card.gameObject, false);
            _cardList.Push(card);
        }

        _usedCardViews.Clear();
    }
}
