// Stand-in for the Google Play billing plug-in's product record (GoogleProductTemplate).
public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string Description;
    public float Price;
    public string PriceCurrencyCode;
}
