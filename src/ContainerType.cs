/// <summary>
/// Card piles (discard pile, hand and deck) for both the player and the opponent.
/// </summary>
public enum ContainerType
{
    PlayerDiscardPile,
    PlayerHand,
    PlayerDeck,
    OpponentDiscardPile,
    OpponentHand,
    OpponentDeck
}
