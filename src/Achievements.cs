/// <summary>
/// Achievement identifiers, one for each named level milestone: 20, 40, 50 and 75.
/// </summary>
public enum Achievements
{
    Level20,
    Level40,
    Level50,
    Level75
}
