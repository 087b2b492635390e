/// <summary>
/// Multiplayer menu callbacks: go back, prepare a new game, or start a new game.
/// </summary>
public interface IMultiplayerMenuListener
{
    void Back();

    void PrepareNewGame();

    void StartNewGame();
}
