/// <summary>
/// Assessed game outcomes; None is 0 and therefore the default.
/// </summary>
public enum OutcomeAssessment
{
    None,
    TotallyWinning,
    Winning,
    Losing,
    Even
}
