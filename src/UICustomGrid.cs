using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of a hand in battle. Cards stand in a row from the left, cellWidth apart; the step is
/// a card's width plus a gap of MaxCellWidth at most, and shrinks so the whole hand keeps within
/// MaxGridWidth, the cards overlapping. Until GameView has given the sizes, the grid's own
/// cellWidth is used.
/// </summary>
public class UICustomGrid : UIGrid
{
    public float MaxGridWidth { get; set; }

    public float MaxCellWidth { get; set; }

    public float CardWidth { get; set; }

    public override void Reposition()
    {
        repositionNow = false;
        PlaceChildren(GetChildList(), -1);
    }

    /// <summary>
    /// Lays the cards out as if one more card stood at freeIndex, leaving its place free for a card
    /// that is on its way to the hand.
    /// </summary>
    public void EarlyReposition(int freeIndex)
    {
        PlaceChildren(GetChildList(), freeIndex);
    }

    private void PlaceChildren(List<Transform> children, int freeIndex)
    {
        int count = children.Count + (freeIndex >= 0 ? 1 : 0);
        if (CardWidth > 0f)
        {
            cellWidth = CardWidth + MaxCellWidth;
            if (count > 1)
            {
                cellWidth = Mathf.Min(cellWidth, (MaxGridWidth - CardWidth) / (count - 1));
            }
        }

        int place = 0;
        foreach (Transform child in children)
        {
            if (place == freeIndex)
            {
                place++;
            }

            child.localPosition = new Vector3(cellWidth * place, 0f, child.localPosition.z);
            place++;
        }
    }
}
