/*
 * Base for network commands run through ICommand. Execute starts the work, and IsCompleted turns
 * true only after the shared animation controller reports no running animations, checked every 0.3
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class BaseCommand : ICommand
{
    protected bool _isCompleted;
    protected GameEngine _engine;

    protected BaseCommand(GameEngine engine)
    {
        _isCompleted = false;
        _engine = engine;
    }

    void ICommand.Execute()
    {
        Execute();
    }

    bool ICommand.IsCompleted
    {
        get { return _isCompleted; }
    }

    protected virtual void Execute()
    {
        MainController.StartPersonalCoroutine(WaitForAnimationsEnded());
    }

    /// <summary>
    /// Completion is set only here, so a subclass that skips this wait must set _isCompleted
    /// itself.
    /// </summary>
    protected IEnumerator WaitForAnimationsEnded()
    {
        while (AnimationController.Instance.RunningAnimationsCount > 0)
        {
            yield return new WaitForSeconds(0.3f);
        }
        _isCompleted = true;
    }

}
