/// <summary>
/// Serializable holder pairing one key with one value, both freely settable.
/// </summary>
[System.Serializable]
public class CustomPair<TKey, TValue>
{
    public CustomPair() { }
	public TKey Key { get; set; }
	public TValue Value { get; set; }
}
