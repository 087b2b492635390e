/// <summary>
/// A command started by Execute, whose IsCompleted tells callers whether it has finished.
/// </summary>
public interface ICommand
{
	void Execute();

	bool IsCompleted { get; }

}
