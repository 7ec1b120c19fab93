/*
 * AsRect casts without a check, so a plain, non-UI Transform throws InvalidCastException.
 */
using UnityEngine;

public static class TransformExtentions
{
    public static RectTransform AsRect(this Transform transform)
    {
        return (RectTransform)transform;
    }
}
