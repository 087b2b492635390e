/*
 * Replays the opponent clicking their deck by drawing a paid card for them with the bridge in
 * observe-only mode, then completes after animations end.
 */
using System;
using UnityEngine;

public class DeckClickedCommand : BaseCommand
{
    private INetworkCommandsBridge _bridge;

    public DeckClickedCommand(GameEngine engine, INetworkCommandsBridge bridge) : base(engine)
    {
        _bridge = bridge;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: DeckClicked"));
        _bridge.ObserveOnly = true;
        _engine.DrawCardForPlayerWithCost(_engine.PlayerOpponent, true);
        _bridge.ObserveOnly = false;
        base.Execute();
    }
}
