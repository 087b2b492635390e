/*
 * Receives engine events: card draws with their hand index, player and round updates, attacks,
 * turn button refreshes and the finish result dictionary.
 */
using System.Collections.Generic;

public interface IEngineListener
{
    bool ObserveOnly { get; set; }

    void UpdateTurnButton();

    void DrawCard(GameCard card, int indexInHand);

    void FinishGame(Dictionary<string, object> finishGameResult);

    void SendAttackForOpponent();

    void SendRoundChange(RoundState roundState);

    void UpdatePlayer(GamePlayer player);
}
