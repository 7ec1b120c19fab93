using UnityEngine;

/// <summary>
/// Room prop collection
/// </summary>
[CreateAssetMenu(fileName = "RoomCollection", menuName = "Configs/Room/RoomCollection")]
public class RoomPropCollection : ScriptableObject
{
    #region Variables
    #region Editor

    [SerializeField]
    private RoomPreviewInfo[] m_previews =
        new RoomPreviewInfo[0];

    #endregion
    #endregion

    #region Properties

    /// <summary>
    /// All possible room previews
    /// </summary>
    public RoomPreviewInfo[] Previews
    {
        get { return m_previews; }
    }

    #endregion
}
