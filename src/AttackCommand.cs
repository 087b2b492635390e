/*
 * Replays an opponent's attack received over the network: the engine resolves it for the opponent,
 * the command waits for animations to finish, then checks for a win.
 */
using System;
using System.Collections;
using UnityEngine;

public class AttackCommand : BaseCommand
{
    public AttackCommand(GameEngine engine) : base(engine){}

    protected override void Execute()
    {
        MainController.StartPersonalCoroutine(Attack());
    }

    private IEnumerator Attack()
    {
        GameLogger.Log(String.Format("NETWORK Command: Attack"));
        yield return MainController.StartPersonalCoroutine(_engine.AttackForPlayer(_engine.PlayerOpponent));
        yield return MainController.StartPersonalCoroutine(WaitForAnimationsEnded());
        _engine.CheckForWin();
    }
}
