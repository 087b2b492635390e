using UnityEngine;

/// <summary>
/// A slot of the battle board on screen: the GameView's lines of slots are made of these, and cards
/// are dropped on them. The card standing in the slot is its child after the slot's own picture
/// (child 0). The slot's place on the board is its place in the GameView's lines.
/// </summary>
public class CardContainer : MonoBehaviour
{
    /// <summary>
    /// Finds this slot's index and type (OurFront for the player's first line, OurBack for the
    /// second, OpponentFront and OpponentBack for the opponent's). False when the slot is in no line
    /// of a GameView.
    /// </summary>
    public bool TryGetSlot(out int index, out SlotType slotType)
    {
        GameView gameView = NGUITools.FindInParents<GameView>(gameObject);
        if (gameView != null)
        {
            if (FindIn(gameView.PlayerUI.FirstLine, out index)) { slotType = SlotType.OurFront; return true; }
            if (FindIn(gameView.PlayerUI.SecondLine, out index)) { slotType = SlotType.OurBack; return true; }
            if (FindIn(gameView.OpponentUI.FirstLine, out index)) { slotType = SlotType.OpponentFront; return true; }
            if (FindIn(gameView.OpponentUI.SecondLine, out index)) { slotType = SlotType.OpponentBack; return true; }
        }

        index = 0;
        slotType = SlotType.OurFront;
        return false;
    }

    private bool FindIn(CardContainer[] line, out int index)
    {
        index = line != null ? System.Array.IndexOf(line, this) : -1;
        return index >= 0;
    }
}
