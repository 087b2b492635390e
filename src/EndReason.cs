/// <summary>
/// Game outcome codes with fixed numbers: Win is 0, Lose is 1 and Aborted is 2.
/// </summary>
public enum EndReason
{
    Win = 0,
    Lose = 1,
    Aborted = 2
};
