using UnityEngine;

/// <summary>
/// Possible room materials
/// </summary>
[CreateAssetMenu(fileName = "RoomMaterial", menuName = "Configs/Room/RoomMaterial")]
public class RoomMaterialInfo : RoomPropInfo
{
    #region Variables
    #region Editor

    [SerializeField]
    private Material m_material;

    #endregion
    #endregion

    /// <summary>
    /// Material for room object
    /// </summary>
    public Material Material
    {
        get
        {
            return m_material;
        }
    }
}
