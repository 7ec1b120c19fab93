using UnityEngine;

/// <summary>
/// This is a struct, so a property set on a copy leaves the original unchanged.
/// </summary>
internal struct Line
{
    public Vector2 Position { get; set; }
    public float Angle { get; set; }
    public Color Color { get; set; }
}
