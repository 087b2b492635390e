/// <summary>
/// Line ids of a player's card containers on the board, as GameView.GetOwnContainersByLineId takes
/// them: 1 is the first (front) line, 2 the second (back) line.
/// </summary>
public enum ContainerOfLine
{
    First = 1,
    Second = 2
}
