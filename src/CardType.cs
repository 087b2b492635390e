/// <summary>
/// Card categories; Unknown is the last value, 8, not the default 0.
/// </summary>
public enum CardType
{
    Ordinary,
    Ranger,
    Zord,
    MegaZord,
    Gear,
    Action,
    Edge,
    Tactic,
    Unknown
}
