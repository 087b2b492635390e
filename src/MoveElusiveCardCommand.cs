/*
 * Replays the opponent moving an elusive card. The tag resolves to one of the opponent's cards,
 * and the slot type and index pick a slot on the opponent's own board. The engine moves the card
 * there, then the command waits for animations.
 */
using System;
using UnityEngine;

public class MoveElusiveCardCommand : BaseCommand
{
    private UInt32 _cardTag;
    private int _index;
    private int _slot;

    public MoveElusiveCardCommand(GameEngine engine, int cardTag, int index, int slot) : base(engine)
    {
        _cardTag = (UInt32)cardTag;
        _index = index;
        _slot = slot;
    }

    protected override void Execute()
    {
        GameLogger.Log(String.Format("NETWORK Command: MoveElusiveCard (cardTag {0}, index {1}, slot {2})", _cardTag, _index, _slot));

        // An unknown tag is logged and the command completes without a move.
        GameCard card = _engine.PlayerOpponent.GetPlayerCardByTag(_cardTag);
        if (card == null)
        {
            GameLogger.LogError(String.Format("Error: Card with tag {0} not found in opponent player", _cardTag));
            base.Execute();
            return;
        }

        GameLogger.Log("Card found: " + card);

        // The raw slot number is cast straight to SlotType and looked up on the opponent's board,
        // with no GetOpposingSlotType mirroring as in the place and target commands.
        SlotType slotType = (SlotType)_slot;
        GameSlot slot = _engine.PlayerOpponent.Board.SlotOfTypeInIndex(slotType, _index);
        _engine.MoveElusiveCard(card, slot);
        base.Execute();
    }
}
