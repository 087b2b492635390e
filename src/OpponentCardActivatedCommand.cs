using System;
using UnityEngine;

public class OpponentCardActivatedCommand : BaseCommand
{
    private UInt32 _cardTag;

    public OpponentCardActivatedCommand(GameEngine engine, int cardTag) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
    }

    /// <summary>
    /// Activates the opponent's card when the tag resolves. Otherwise an error is logged and the
    /// command completes.
    /// </summary>
    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: OpponentCardActivated (cardTag {0})", _cardTag));

        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        if (card == null)
        {
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            base.Execute();
            return;
        }

        GameLogger.Log("Card found: " + card);

        _engine.ActivateCard(card);
        base.Execute();
    }
}
