/// <summary>
/// Pairs a zone id with its video zone type; both fields are public and writable.
/// </summary>
public class ADCVideoZone
{
    public ADCVideoZoneType zoneType;

    public string zoneId = string.Empty;

    public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
    {
        zoneId = newZoneId;
        zoneType = newVideoZoneType;
    }
}
