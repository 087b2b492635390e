/// <summary>
/// A trigger checked against the current time as a float, with a completion flag and a reset.
/// </summary>
public interface ITrigger
{
	bool IsCompleted { get; }

	void CheckAndExecute(float currentTime);

    void Reset();
}
