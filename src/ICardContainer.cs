/// <summary>
/// A holder of game cards that adds and removes cards, tells whether a card is on top, and names
/// its receiving animation.
/// </summary>
public interface ICardContainer
{
    void AddCard(GameCard card);

    void RemoveCard(GameCard card);

    bool IsTopCard(GameCard card);

    AnimationType ReceivingAnimationType { get; }
}
