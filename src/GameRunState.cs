/// <summary>
/// Run states of a game, from WaitingForMatch at 0 to Done at 4.
/// </summary>
public enum GameRunState
{
    WaitingForMatch,
    WaitingForRundomNumber,
    WaintingForStart,
    Active,
    Done
}
