/*
 * Enumerations for event-recording results, logging verbosity levels and user gender; no behavior
 * is defined here.
 */
namespace Analytics
{
	public enum EventRecordStatus
	{
		Failed,
		Recorded,
		UniqueCountExceeded,
		ParamsCountExceeded,
		LogCountExceeded,
		LoggingDelayed
	}

	public enum LogLevel
	{
		None,
		CriticalOnly,
		Debug,
		All
	}

	public enum UserGender
	{
		None,
		Male,
		Female
	}
}
