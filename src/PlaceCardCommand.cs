/*
 * Replays the opponent playing a card from hand. The slot sent over the network is mirrored to the
 * local view, an animation carries the card from its owner's hand to that slot, and the casting
 * effects run when the animation completes. The bridge stays in observe-only mode from the start
 * until that completion callback; on an unknown tag it is cleared at once.
 */
using System;
using UnityEngine;

public class PlaceCardCommand : BaseCommand
{
    private UInt32 _cardTag;
    private int _index;
    private int _slot;
    private INetworkCommandsBridge _bridge;

    public PlaceCardCommand(GameEngine engine, INetworkCommandsBridge bridge, int cardTag, int index, int slot) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
        _index = index;
        _slot = slot;
        _bridge = bridge;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: PlaceCard (cardTag {0}, index {1}, slot {2})", _cardTag, _index, _slot));
        _bridge.ObserveOnly = true;
        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        if (card == null)
        {            
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            _bridge.ObserveOnly = false;
            base.Execute();
            return;
        }

        GameLogger.Log("Card found: " + card);
       
        SlotType slotType = (SlotType)_slot;
        GameSlot gameSlot;
        // Opponent slot types in the message map to this player's board, so after
        // GetOpposingSlotType converts the type the slot comes from PlayerSelf; all other types
        // map onto the opponent's board.
        if (slotType == SlotType.OpponentBack || slotType == SlotType.OpponentFront)
        {
            gameSlot = _engine.PlayerSelf.Board.SlotOfTypeInIndex(_bridge.GetOpposingSlotType(slotType), _index);
        }
        else
        {
            gameSlot = _engine.PlayerOpponent.Board.SlotOfTypeInIndex(_bridge.GetOpposingSlotType(slotType), _index);
        }

        var anim = new AnimationEffect {
            TypeOfAnimation = AnimationType.AnimateToBoard,
            VictimOfAnimation = card,
            MoveFrom = card.Player.Hand,
            MoveTo = gameSlot,
            AnimationCompleteAction = () =>
            {
                _engine.CastCard(card, gameSlot, card.Player);
                // Cast triggers run only for cards that are not actions; continuous abilities are
                // reset for every card.
                if (!card.IsAction) _engine.TriggerOnCastOfCard(card);
                _engine.ResetContinuousAbilitiesWithCost(false);
                card.AdjustReadyIfNeeded();
                card.MarkCardAsChanged();
                _bridge.ObserveOnly = false;
            }
        };

        AnimationController.Instance.AddNewAnimationEffect(anim);
        base.Execute();
    }
}
