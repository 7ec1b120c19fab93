using UnityEngine;

/// <summary>
/// Room wall types
/// </summary>
[CreateAssetMenu(fileName = "RoomModel", menuName = "Configs/Room/RoomModel")]
public class RoomModelInfo : RoomMaterialInfo
{
    #region Variables
    #region Editor

    [SerializeField]
    private Mesh m_model;

    #endregion
    #endregion

    /// <summary>
    /// Mesh for room object
    /// </summary>
    public Mesh Mesh
    {
        get
        {
            return m_model;
        }
    }
}
