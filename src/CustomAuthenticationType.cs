/// <summary>
/// Byte-sized authentication provider codes; None is 255, separate from the provider values 0 to 2.
/// </summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = 255
}
