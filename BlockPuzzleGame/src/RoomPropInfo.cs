using UnityEngine;

/// <summary>
/// Base class for all room prop infos
/// </summary>
public abstract class RoomPropInfo : ScriptableObject
{
    #region Variables
    #region Editor

    [SerializeField]
    private RoomPropCategory m_propCategory;
    [SerializeField]
    private int m_index;
    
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

    #endregion
}
