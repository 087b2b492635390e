/*
 * Multiplayer game contract where cards travel as int tags, and slots, round state and slot type
 * as plain ints, alongside opponent setup, a random number exchange, and a start that takes a
 * player-1 flag and a seed.
 */
using System.Collections.Generic;


public interface IMultiplayerGame
{
    Dictionary<string, object> GetSelfParams();

    void SetOpponentParams(CardDeck opponentDeck, string name, int rank);

    void TryStartGame();

    void SetRandomOpponentNumber(int rndNumber);

    void StartGame(bool isPlayer1, int seed);

    void GameScreenLoaded();

    void DrawCardsComplete();

    void DrawCard(int cardTag);

    void PlaceCard(int cardTag, int index, int slot);

    void UpdatePlayer(Dictionary<string, object> updateData, bool isOpponent);

    /// <summary>
    /// roundState is an int here, whereas IEngineListener.SendRoundChange takes a RoundState.
    /// </summary>
    void RoundChange(int roundState);

    void Attack();

    void OpponentCardActivated(int cardTag);

    void MoveElusiveCard(int cardTag, int index, int slot);

    void MoveCardToDiscardPile(int cardTag);

    void DeckClicked();

    void TargetCard(int cardTag, int slotIndex, int slotType);

    void OpponentSurrended();
}
