using UnityEngine;

/// <summary>
/// The game's log: every line goes to the engine's log (Debug), so the log callbacks see it too.
/// </summary>
public static class GameLogger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
