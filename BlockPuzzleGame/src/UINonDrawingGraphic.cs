/*
 * Graphic that produces no geometry and ignores material and vertex dirtying, so it occupies a
 * rect while drawing nothing.
 */
using UnityEngine.UI;

public class UINonDrawingGraphic : Graphic
{
    #region Graphic
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
    #endregion
}
