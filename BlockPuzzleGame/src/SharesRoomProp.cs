using System;
using UnityEngine;

/// <summary>
/// Room item reference made of a category and an index within it.
/// </summary>
[Serializable]
public class SharesRoomProp
{
    #region Fields
    [SerializeField]
    private RoomPropCategory m_category;

    [SerializeField]
    private int m_index;
    #endregion

    #region Properties
    public RoomPropCategory Category
    {
        get { return m_category; }
    }

    public int Index
    {
        get { return m_index; }
    }
    #endregion
}
