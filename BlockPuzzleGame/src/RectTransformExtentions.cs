using UnityEngine;

public static class RectTransformExtentions
{
    /// <summary>
    /// Pivot offset in size units: pivot (0.5,0.5) with sizeDelta (200,100) gives (100,50).
    /// </summary>
    public static Vector2 GetAnchor(this RectTransform trans)
    {
        var pivot = trans.pivot;
        var anchorOffsetX = pivot.x * trans.sizeDelta.x;
        var anchorOffsetY = trans.pivot.y * trans.sizeDelta.y;
        return new Vector2(anchorOffsetX, anchorOffsetY);
    }

    /// <summary>
    /// Subtracts that pivot offset from the world position.
    /// </summary>
    public static Vector2 GetUnanchoredPosition(this RectTransform trans)
    {
        Vector2 unclampedPos = trans.position;
        Vector2 anchorOffset = trans.GetAnchor();
        return unclampedPos - anchorOffset;
    }
}
