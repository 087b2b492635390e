/*
 * Replays the opponent targeting with a card. The card animates from its current container to the
 * mirrored slot, the engine applies the target when that animation completes, and a second
 * animation brings it back. Both animations are queued before the command waits for animations to
 * end.
 */
using System;
using UnityEngine;

public class TargetCardCommand : BaseCommand
{
    private UInt32 _cardTag;
    private int _index;
    private int _slot;
    private INetworkCommandsBridge _bridge;

    public TargetCardCommand(GameEngine engine, INetworkCommandsBridge bridge, int cardTag, int index, int slot) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
        _index = index;
        _slot = slot;
        _bridge = bridge;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: TargetCard (cardTag {0}, index {1}, slot {2})", _cardTag, _index, _slot));
        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        if (card == null)
        {
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            base.Execute();
            return;
        }

        GameLogger.Log("Card found: " + card);

        SlotType slotType = (SlotType)_slot;
        GameSlot slot;
        // Same mirroring as placement: for opponent slot types the converted type is looked up on
        // PlayerSelf's board, and for all others on the opponent's.
        if (slotType == SlotType.OpponentBack || slotType == SlotType.OpponentFront)
        {
            slot = _engine.PlayerSelf.Board.SlotOfTypeInIndex(_bridge.GetOpposingSlotType(slotType), _index);
        }
        else
        {
            slot = _engine.PlayerOpponent.Board.SlotOfTypeInIndex(_bridge.GetOpposingSlotType(slotType), _index);
        }

        // The container is read separately for each animation; the as cast gives null if it is not
        // a GameCardContainer.
        var moveToTarget = new AnimationEffect {
            TypeOfAnimation = AnimationType.AnimateToBoard,
            VictimOfAnimation = card,
            MoveFrom = card.Container as GameCardContainer,
            MoveTo = slot,
            AnimationCompleteAction = () =>
            {
                _engine.TargetCard(card, slot);
            }
        };
            
        AnimationController.Instance.AddNewAnimationEffect(moveToTarget);

        // No completion action, so the return trip only moves the card back visually.
        var moveBack = new AnimationEffect {
            TypeOfAnimation = AnimationType.AnimateToBoard,
            VictimOfAnimation = card,
            MoveFrom = slot,
            MoveTo = card.Container as GameCardContainer
        };
            
        AnimationController.Instance.AddNewAnimationEffect(moveBack);
        base.Execute();
    }
}
