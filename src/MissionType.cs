/// <summary>
/// Mission kinds: battle, boss, or reward.
/// </summary>
public enum MissionType
{
    Battle,
    Boss,
    Reward
}
