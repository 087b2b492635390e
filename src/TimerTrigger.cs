/*
 * Trigger holding a time threshold and an optional action. CheckAndExecute compares the current
 * time with the threshold, runs the action and marks itself completed; Reset clears the completed
 * flag.
 */
using UnityEngine;
using System;

public class TimerTrigger : ITrigger
{
    private bool _isCompleted;
    private float _triggerValue;
    private Action _triggerAction;

    public TimerTrigger(float triggerValue, Action triggerAction)
    {
        _triggerValue = triggerValue;
        _triggerAction = triggerAction;
    }

    bool ITrigger.IsCompleted
    {
        get { return _isCompleted; }
    }

    void ITrigger.CheckAndExecute(float currentTime)
    {
        if (currentTime > _triggerValue)
        {
            return;
        }

        if (_triggerAction != null)
        {
            _triggerAction();
        }
        _isCompleted = true;
    }

    void ITrigger.Reset()
    {
        _isCompleted = false;
    }
}
