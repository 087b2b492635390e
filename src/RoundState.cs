/// <summary>
/// Two values marking whether player 1 or player 2 has control.
/// </summary>
public enum RoundState
{
	Player1Control,
	Player2Control
}
