using System;
using UnityEngine;

/// <summary>
/// Preview info for single item
/// </summary>
[Serializable]
public class RoomPreviewInfo
{
    #region Variables

    #region Editor

    [SerializeField]
    private RoomPropCategory m_propCategory;
    [SerializeField]
    private int m_index;
    [SerializeField]
    private Sprite m_sprite;
    /// <summary>
    /// The price is 50 unless set in the inspector.
    /// </summary>
    [SerializeField]
    private int m_price = 50;

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Prop category
    /// </summary>
    public RoomPropCategory PropCategory
    {
        get
        {
            return m_propCategory;
        }
    }
    /// <summary>
    /// Index
    /// </summary>
    public int Index
    {
        get
        {
            return m_index;
        }
    }

    /// <summary>
    /// Sprite of room prop
    /// </summary>
    public Sprite Sprite
    {
        get
        {
            return m_sprite;
        }
    }

    /// <summary>
    /// Price for room prop
    /// </summary>
    public int Price
    {
        get
        {
            return m_price;
        }
    }
    #endregion
}
