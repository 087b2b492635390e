/// <summary>
/// Thirteen tutorial view targets, numbered 0 (OpponentHealth) to 12 (CriticalHit).
/// </summary>
public enum TutorialGameViewObjects
{
	OpponentHealth,
	OpponentFullDeck,
	SuperMegaforceRedCard,
	PlayerHand,
	TurnButton,
	PowerStrikeCard,
	PlayerFullDeck,
	PlayerDiscardPile,
	JakeCard,
	MentorJiCard,
	SamuraiBlueRanger,
	PowerDisc,
	CriticalHit
}
