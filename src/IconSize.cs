/// <summary>
/// Icon sizes: Small, the default 0, or Large.
/// </summary>
public enum IconSize
{
    Small,
    Large
}
