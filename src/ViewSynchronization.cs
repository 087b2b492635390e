/// <summary>
/// Four sync modes: Off (0), reliable delta-compressed, unreliable, and unreliable-on-change.
/// </summary>
public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}
