/// <summary>
/// Places a pointer arrow can point at; None is explicitly 0, the default.
/// </summary>
public enum ArrowFor
{
    None = 0,
    Health,
    OpponentDeck,
    TurnButton,
    PlayerDeck,
    OverCardInHand,
    OverCardInFirstLine,
    OverCardInSecondLine,
}
