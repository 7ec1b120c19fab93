/*
 * Mirrors a UI graphic's vertices horizontally, vertically or both about the centre of its
 * RectTransform while the graphic builds its mesh.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (RectTransform))]
[RequireComponent(typeof (Graphic))]
[DisallowMultipleComponent]
public class UIFlippable : MonoBehaviour, IMeshModifier {
    [SerializeField]
    bool m_horizontal;

    [SerializeField]
    bool m_veritical;

    #region public methods
    /// <summary>
    /// The setters only store the flag; the result shows when the graphic's mesh is next rebuilt.
    /// </summary>
    public bool Horizontal
    {
        get{ return m_horizontal; }
        set{ m_horizontal = value; }
    }

    public bool Vertical
    {
        get{ return m_veritical; }
        set{ m_veritical = value;}
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Inspector edits only change the flags, so the graphic is marked dirty to rebuild its mesh
    /// with them.
    /// </summary>
    protected void OnValidate()
    {
        GetComponent<Graphic>().SetVerticesDirty();
    }
    #endregion

    #region IMeshModifier
    public void ModifyMesh(VertexHelper verts)
    {
        RectTransform rectTransform = transform as RectTransform;

        // Each flipped coordinate becomes 2 * centre - value; with a centre x of 10, a vertex at x
        // 50 moves to 10 + (10 - 50) * 2 = -30.
        for (int i = 0; i < verts.currentVertCount; i++) {
            UIVertex vertex = new UIVertex();
            verts.PopulateUIVertex(ref vertex, i);
            // Modify positions
            vertex.position = new Vector3(
                m_horizontal
                    ? vertex.position.x + (rectTransform.rect.center.x - vertex.position.x)*2
                    : vertex.position.x,

                m_veritical
                    ? vertex.position.y + (rectTransform.rect.center.y - vertex.position.y)*2
                    : vertex.position.y,

                vertex.position.z);

            verts.SetUIVertex(vertex, i);
        }
    }

    /// <summary>
    /// The Mesh overload leaves the mesh unchanged; only the VertexHelper path flips.
    /// </summary>
    public void ModifyMesh (Mesh mesh)
    {}

    #endregion
}
