/*
 * Models one player's side of the board as a front row and a back row of RowSlotsCount slots each,
 * with a slot's index shared across both rows as its path. The two factory methods build the rows
 * with the matching SlotType and record whether the board is the active player's. The plain
 * constructor leaves both rows null, so the other members expect a factory-built board. Queries
 * find cards through their slots, pick random slots or cards with GameRandom, and map a slot on
 * one board to the slot at the same index here.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GameBoard : GameCardContainer
{
    public const int RowSlotsCount = 5;

    public List<GameSlot> FrontRow;
    public List<GameSlot> BackRow;

    public GameBoard()
    {
    }

    public static GameBoard CreateSelfGameBoard()
    {
        GameBoard gameboard = new GameBoard();
        gameboard.FrontRow = gameboard.CreateSlotsForType(SlotType.OurFront);
        gameboard.BackRow = gameboard.CreateSlotsForType(SlotType.OurBack);
        gameboard.BelongsToActivePlayer = true;
        return gameboard;
    }

    public static GameBoard CreateOpponentBoard()
    {
        GameBoard gameboard = new GameBoard();
        gameboard.FrontRow = gameboard.CreateSlotsForType(SlotType.OpponentFront);
        gameboard.BackRow = gameboard.CreateSlotsForType(SlotType.OpponentBack);
        gameboard.BelongsToActivePlayer = false;
        return gameboard;
    }

    /// <summary>
    /// Builds RowSlotsCount slots of one type, indexed 0 to 4, so each SlotIndex matches the slot's
    /// position in the list, which the index lookups below rely on.
    /// </summary>
    private List<GameSlot> CreateSlotsForType(SlotType type)
    {
        List<GameSlot> slots = new List<GameSlot>();
        for (int i = 0; i < GameBoard.RowSlotsCount; i++)
        {
            GameSlot slot = new GameSlot { 
                TypeOfSlot = type,
                SlotIndex = i
            };
            slots.Add(slot);
        }

        return slots;
    }

    public override IList<GameCard> Cards {
        get {
            // Returns a new list on each read, with front-row cards first in slot order and
            // back-row cards after them; empty slots are skipped.
            List<GameCard> allCards = new List<GameCard>();
            allCards.AddRange(FrontRow.Where(slot => slot.Card != null).Select(slot => slot.Card));
            allCards.AddRange(BackRow.Where(slot => slot.Card != null).Select(slot => slot.Card));
            return allCards;
        }
    }

    public bool IsBoardReadyForAttack {
        get {
            // Only front-row slots are checked for readiness to attack.
            return FrontRow.Any(c => c.IsCardReadyToAttack);
        }
    }

    public void ReadyYourCards() {
        foreach (GameSlot slot in FrontRow) { 
            slot.MakeReady();
        }

        foreach (GameSlot slot in BackRow) { 
            slot.MakeReady();
        }
    }

    /// <summary>
    /// Compares by reference and checks the front row before the back row; null means the card is
    /// not on this board.
    /// </summary>
    public GameSlot SlotForCard(GameCard card) {
        foreach (GameSlot slot in FrontRow) {
            if (slot.Card == card) {
                return slot;
            }
        }

        foreach (GameSlot slot in BackRow) {
            if (slot.Card == card) {
                return slot;
            }
        }

        return null;
    }

    public List<GameSlot> RowForTypeOfCard(GameCard card) {
        // IsForce is tested first, so a card that is both a force and a back-row type goes to the
        // front row; a card that is neither gets null.
        if (card.IsForce) {
            return FrontRow;
        } else if(card.IsBackRowType) {
            return BackRow;
        }
        return null;
    }

    public List<GameSlot> RowForTypeOfSlot(GameSlot slot) {
        if (slot.IsBackRowType) {
            return BackRow;
        } else if (slot.IsFrontRowType) {
            return FrontRow;
        }
        return null;
    }

    public List<GameSlot> EmptyFrontSlots() {
        return FrontRow.Where(slot => slot.EmptyAndAvaliable).ToList();
    }

    public List<GameSlot> EmptyBackSlots() {
        return BackRow.Where(slot => slot.EmptyAndAvaliable).ToList();
    }

    public List<GameCard> AllForcesExceptActionImmune() {
        return FrontRow.Where(slot => slot.Card != null && slot.Card.IsForce && !slot.Card.IsActionImmune).Select(slot => slot.Card).ToList();
    }

    public List<GameCard> AllRangers() {
        return FrontRow.Where(slot => slot.Card != null && slot.Card.IsRanger).Select(slot => slot.Card).ToList();
    }

    public List<GameCard> AllFrontRowCards() {
        return FrontRow.Select(slot => slot.Card).Where(card => card != null).ToList();
    }

    public List<GameCard> AllBackRowCards() {
        return BackRow.Select(slot => slot.Card).Where(card => card != null).ToList();
    }

    public List<GameCard> AllBackRowPowerItems() {
        return BackRow.Where(slot => slot.Card != null && slot.Card.IsGear && slot.Card.IsUsedForPower).Select(slot => slot.Card).ToList();
    }

    public GameCard RandomHighestCastCostMinion() {
        List<GameCard> cards = AllForcesExceptActionImmune();

        if (cards.Count == 0) {
            return null;
        }

        // Sorting in ascending order puts the highest cast cost last, and every card sharing that
        // cost is a candidate, so costs 2, 5, 5 give a random pick between the two cost-5 cards.
        List<GameCard> sortedCards = cards.OrderBy(c => c.CastCost).ToList();
        List<GameCard> cardMeetsCriteria = sortedCards.Where(c => c.CastCost == sortedCards.Last().CastCost).ToList();

        if (cardMeetsCriteria.Count > 0) {
            return cardMeetsCriteria[GameRandom.NextValue(0, cardMeetsCriteria.Count)];
        }
        return null;
    }

    public GameSlot RandomEmptySlotForCard(GameCard card) {
        List<GameSlot> row = RowForTypeOfCard(card);

        if (row == null) {
            return null;
        }

        List<GameSlot> slots = row.Where(slot => slot.EmptyAndAvaliable).ToList();

        if (slots.Count > 0) {
            return slots[GameRandom.NextValue(0, slots.Count)];
        }
        return null;
    }

    public GameSlot RandomForcesSlotNotWithCard(GameCard card) {
        List<GameSlot> row = RowForTypeOfCard(card);

        if (row == null) {
            return null;
        }

        // Candidates are slots where IsCardForces holds, excluding the slot that holds the given
        // card itself.
        List<GameSlot> slots = row.Where(slot => slot.IsCardForces && slot.Card != card).ToList();

        if (slots.Count > 0) {
            return slots[GameRandom.NextValue(0, slots.Count)];
        }
        return null;
    }

    public GameSlot RandomEmptySlotAdjacentToCard(GameCard card) {
        List<GameSlot> slots = SlotsAdjacentToCard(card).Where(slot => slot.EmptyAndAvaliable).ToList();

        if (slots.Count > 0) {
            return slots[GameRandom.NextValue(0, slots.Count)];
        }
        return null;
    }

    public List<GameSlot> SlotsAdjacentToCard(GameCard card) {
        // The card must be on this board; otherwise cardSlot is null and the filter throws.
        // Neighbours come from the row for the card's type, so index 0 yields only index 1, while
        // index 2 yields indexes 1 and 3.
        GameSlot cardSlot = SlotForCard(card);

        List<GameSlot> rowCardIsIn = RowForTypeOfCard(card);

        return rowCardIsIn.Where(slot => Mathf.Abs(slot.SlotIndex - cardSlot.SlotIndex) == 1).ToList();
    }

    public GameSlot SlotOpposingSlot(GameSlot opposingSlot) {
        if (opposingSlot == null) {
            return null;
        }

        // Maps a slot to the slot at the same index in this board's row of the same kind, back to
        // back and front to front; the index must lie within the row.
        List<GameSlot> row = RowForTypeOfSlot(opposingSlot);

        if (row == null) {
            return null;
        }

        return row[opposingSlot.SlotIndex];
    }

    public GameSlot FrontSlotOpposingSlot(GameSlot opposingSlot) {
        if (opposingSlot == null) {
            return null;
        }

        // Always uses the front row, whatever the row of the given slot.
        return FrontRow[opposingSlot.SlotIndex];
    }

    public GameSlot AvaliableSlotOpposingSlot(GameSlot opposingSlot) {
        if (opposingSlot == null) {
            return null;
        }

        List<GameSlot> row = RowForTypeOfSlot(opposingSlot);

        if (row == null) {
            return null;
        }

        GameSlot slot = row[opposingSlot.SlotIndex];

        // Unlike EmptySlotOpposingSlot, which only tests IsEmpty, this requires EmptyAndAvaliable.
        if (slot.EmptyAndAvaliable) {
            return slot;
        } else {
            return null;
        }
    }

    public GameSlot EmptySlotOpposingSlot(GameSlot opposingSlot) {
        if (opposingSlot == null) {
            return null;
        }

        List<GameSlot> row = RowForTypeOfSlot(opposingSlot);

        if (row == null) {
            return null;
        }

        GameSlot slot = row[opposingSlot.SlotIndex];

        if (slot.IsEmpty) {
            return slot;
        } else {
            return null;
        }
    }

    public GameSlot SlotOfTypeInIndex(SlotType type, int index) {
        // Any type other than the two front types is treated as back, and the index is not
        // range-checked.
        if (type == SlotType.OurFront || type == SlotType.OpponentFront) { 
            return FrontRow[index];
        }
        return BackRow[index];
    }

    public void DisablePathContainingCard(GameCard card) {
        // A negative path means the card is on neither row, so the call is logged and nothing is
        // disabled; otherwise both slots at that index are disabled together.
        int path = PathOfCard(card);
        if (path < 0) {
            GameLogger.Log(string.Format("DisablePathContainingCard called for a card not present on this board, {0}", card));
            return;
        }

        FrontRow[path].DisabledPath = true;
        BackRow[path].DisabledPath = true;
    }

    public List<GameCard> CardsForPathIndex(int pathIndex) {
        List<GameCard> cards = new List<GameCard>(2);

        // Indexes outside 0 to RowSlotsCount - 1 return an empty list; otherwise the list holds up
        // to two cards, front before back.
        if (pathIndex >= 0 && pathIndex <= (RowSlotsCount - 1)) { 
            GameCard frontCard = FrontRow[pathIndex].Card;
            if (frontCard != null) {
                cards.Add(frontCard);
            }

            GameCard backCard = BackRow[pathIndex].Card;
            if (backCard != null) { 
                cards.Add(backCard);
            }
        }

        return cards;
    }

    // if doesn't match this side of the board, must be on the opponent side
    public bool MatchesSideOfSlot(GameSlot slot) {
        // True when this is the active player's board and the slot is not an opponent slot, or
        // when this is the opponent's board and the slot is an opponent slot.
        return !this.BelongsToActivePlayer == slot.IsOpponentSlot;
    }

    public override int CountOfRangers {
        get {
            return FrontRow.Count(slot => slot.Card != null && slot.Card.IsRanger);
        }
    }

    public override int CountOfForces {
        get {
            // Counts every occupied front-row slot without checking IsForce on the card.
            return FrontRow.Count(slot => slot.Card != null);
        }
    }

    public bool BackRowContainsCardWithName(string cardName)
    {
        return AllBackRowCards().Any(c => c.Name.Equals(cardName));
    }

    public override bool ContainsCard(GameCard card) {
        return SlotForCard(card) != null;
    }

    public int PathOfCard(GameCard card) {
        GameSlot cardSlot = SlotForCard(card);
        if (cardSlot != null) {
            return cardSlot.SlotIndex;
        }

        return -1;
    }

    public bool AlreadyContainsUniqueCardName(string cardName){
        // Matches by name against all cards on the board whether or not they are unique, while
        // AlreadyContainsUniqueCard only counts on-board cards marked Unique.
        return Cards.Any(card => card.Name.Equals(cardName));
    }

    public bool AlreadyContainsUniqueCard(GameCard card){
        return Cards.Any(cardOnBoard => cardOnBoard.Unique && cardOnBoard.Name.Equals(card.Name));
    }
}
