using System;
using UnityEngine;

public class MoveCardToDiscardPileCommand : BaseCommand
{
    private UInt32 _cardTag;

    public MoveCardToDiscardPileCommand(GameEngine engine, int cardTag) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
    }

    /// <summary>
    /// Sends the opponent's card to the discard pile. The card must exist in the opponent's card
    /// set; otherwise the command only completes.
    /// </summary>
    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: MoveCardToDiscardPile (cardTag {0})", _cardTag));

        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        if (card == null)
        {
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            base.Execute();
            return;
        }

        _engine.MoveCardToDiscardPile(card, false);
        base.Execute();
    }

}
