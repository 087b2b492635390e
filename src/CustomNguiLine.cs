/*
 * Draws a line sprite between two transforms under an NGUI parent. Each public method loads its
 * own prefab, adds it as a child, and passes its UI2DSprite to one shared helper that positions,
 * stretches and rotates it.
 */
using UnityEngine;

public static class CustomNguiLine
{
    public static void DrawDotLine(Transform firstPoint, Transform secondPoint, GameObject parent)
    {
        var go = Resources.Load<GameObject>("Prefabs/DotLineSprite");
        var instLine = NGUITools.AddChild(parent, go);

        var instLineSprite = instLine.GetComponent<UI2DSprite>();

        SetLineParams(instLineSprite, firstPoint, secondPoint);
    }

    public static void DrawThreeLines(Transform firstPoint, Transform secondPoint, GameObject parent)
    {
        var go = Resources.Load<GameObject>("Prefabs/ThreeLinesSprite");
        var instLine = NGUITools.AddChild(parent, go);

        var instLineSprite = instLine.GetComponent<UI2DSprite>();

        SetLineParams(instLineSprite, firstPoint, secondPoint);
    }

    private static void SetLineParams(UI2DSprite instLine, Transform firstPoint, Transform secondPoint)
    {
        Vector3 first = firstPoint.transform.localPosition;
        Vector3 second = secondPoint.transform.localPosition;
        Vector3 dif = second - first;

        Vector3 dir = Vector3.left;
        // Vector2.Angle is unsigned (0 to 180), so it is measured from right when the second point
        // is higher and from left otherwise; the result still matches the line's slope. For
        // example, (0,0) to (10,-10) gives 135 from left, the same line as -45.
        if ((first.x > second.x && first.y < second.y)
            || (first.x < second.x && first.y < second.y))
        {
            dir = Vector3.right;
        }

        float angle = Vector2.Angle(dir, dif);
        float dist = Vector2.Distance(first, second);

        // Puts the sprite's centre halfway along the segment.
        Vector2 instLinePos = first + dif.normalized * dist * 0.5f;
        instLine.transform.localPosition = instLinePos;
        // The length is truncated to whole pixels.
        instLine.width = (int)dist;

        instLine.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }
}
