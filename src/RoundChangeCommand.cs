/*
 * Replays the opponent ending a round: their end-of-round triggers run, then the engine switches
 * to the round state cast from the integer.
 */
using System;
using UnityEngine;

public class RoundChangeCommand : BaseCommand
{
    private int _roundState;
    private INetworkCommandsBridge _bridge;

    public RoundChangeCommand(GameEngine engine, INetworkCommandsBridge bridge, int roundState) : base(engine)
    {
        _roundState = roundState;
        _bridge = bridge;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: RoundChange"));
        RoundState state = (RoundState)_roundState;
        _engine.TriggerEndRoundForPlayer(_engine.PlayerOpponent);
        _engine.RoundChange(state);
        // Completes at once without waiting for animations.
        _isCompleted = true;
    }
}
