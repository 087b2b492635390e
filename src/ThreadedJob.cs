using System;
using System.Threading;

/// <summary>
/// Runs ThreadFunction on a worker thread. Update is called each frame on the main thread: once
/// the work is done it runs OnFinished there and returns true.
/// </summary>
public abstract class ThreadedJob
{
    private volatile bool _isDone;

    public void Start()
    {
        var thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    public bool Update()
    {
        if (!_isDone)
        {
            return false;
        }

        OnFinished();
        return true;
    }

    protected abstract void ThreadFunction();

    protected abstract void OnFinished();

    private void Run()
    {
        try
        {
            ThreadFunction();
        }
        catch (Exception e)
        {
            GameLogger.LogWarning(GetType().Name + " failed: " + e.Message);
        }

        _isDone = true;
    }
}
