/// <summary>
/// Game events used as triggers; Unknown is 0, so it is the default, while None is the distinct
/// value 1.
/// </summary>
public enum GameTrigger
{
    Unknown,
    None,
    StartRound,
    Cast,
    Activated,
    TakingDamage,
    TakingCombatDamage,
    Damaging,
    Destroyed,
    CombatDestroyed,
    DurationExpired,
    DamagingSelf,
    DamagingOpponent,
    Continuous,
    Movement,
    OwnEnergyGained,
    EnemyTapToDraw,
    EndRound
}
