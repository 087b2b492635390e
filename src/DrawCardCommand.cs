/*
 * Replays an opponent's draw identified by card tag. The card moves from deck to hand in the
 * model, the bridge shows the draw while in observe-only mode, and the command completes after
 * animations end.
 */
using System;
using UnityEngine;

public class DrawCardCommand : BaseCommand
{
    private bool _isCompleted;
    private UInt32 _cardTag;
    private INetworkCommandsBridge _bridge;

    public DrawCardCommand(GameEngine engine, INetworkCommandsBridge bridge, int cardTag) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
        _bridge = bridge;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: DrawCard (cardTag {0})", _cardTag));

        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        // An unknown tag is logged, and the command completes without changing the model.
        if (card == null)
        {
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            base.Execute();
            return;
        }

        GameLogger.Log("Card found: " + card);

        _engine.PlayerOpponent.Deck.RemoveCard(card);
        _engine.PlayerOpponent.Hand.AddCard(card);
        _engine.PlayerOpponent.MarkModelAsChanged();

        _bridge.ObserveOnly = true;
        // IndexOfLastDrawCard is read after AddCard, so it reflects this card's place in the hand.
        _bridge.DrawCard(card, _engine.PlayerOpponent.Hand.IndexOfLastDrawCard);
        _bridge.ObserveOnly = false;

        base.Execute();
    }
}
