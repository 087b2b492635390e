/// <summary>
/// Four slots: back and front positions for the opponent and our side.
/// </summary>
public enum SlotType
{
	OpponentBack,
	OpponentFront,
	OurBack,
	OurFront
}
