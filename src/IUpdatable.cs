/// <summary>
/// Anything exposing a parameterless Update method.
/// </summary>
public interface IUpdatable
{
    void Update();
}
