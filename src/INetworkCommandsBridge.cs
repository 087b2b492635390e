/// <summary>
/// Bridge exposing card draws, the opposing slot type lookup, and a write-only ObserveOnly flag.
/// </summary>
public interface INetworkCommandsBridge
{
    void DrawCard(GameCard card, int indexInHand);

    SlotType GetOpposingSlotType(SlotType slotType);

    bool ObserveOnly { set; }
}
