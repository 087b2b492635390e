/// <summary>
/// Three storefront values, Google, Amazon and iTunes, numbered 0 to 2.
/// </summary>
public enum StoreType
{
	Google,
	Amazon,
	iTunes
}
