/// <summary>
/// Video ad zone kinds; None is 0, so it is the default value.
/// </summary>
public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}
