using System;
using UnityEngine;

/// <summary>
/// Food reward entry filled in the Inspector. It is read-only at runtime.
/// </summary>
[Serializable]
public class SharesFood
{
    #region Fields
    [SerializeField]
    private FoodType m_foodType;

    [SerializeField]
    private int m_count;
    #endregion

    #region Properties
    public FoodType FoodType
    {
        get { return m_foodType; }
    }

    public int Count
    {
        get { return m_count; }
    }
    #endregion
}
