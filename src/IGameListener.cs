/// <summary>
/// Game screen callbacks: battle flow actions, plus placing, moving, activating, discarding and
/// targeting cards by slot index and SlotType, several of which return a bool result.
/// </summary>
public interface IGameListener
{
	void Settings();

	void StopGame();

	void ReloadCurrentBattle();

	void NextBattle();

    void OnDeckClicked();

    bool CardPlaced(GameCard card, int index, SlotType slot);

    bool MoveElusiveCard(GameCard card, int index, SlotType slot);

    void CardActivated(GameCard card);

    bool MoveCardToDiscardPile(GameCard card);

    void Turn();

    bool SelectTarget(GameCard card, int index, SlotType slot);

    bool CheckSlotForPlace(GameCard card, int index, SlotType slotType);

    bool CheckSlotForTarget(GameCard card, int index, SlotType slotType);

    void UpdateTurnButton();
}
