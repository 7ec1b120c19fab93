using System;
using UnityEngine;

/// <summary>
/// Potion reward entry filled in the Inspector. It is read-only at runtime.
/// </summary>
[Serializable]
public class SharesPotion
{
    #region Fields
    [SerializeField]
    private PotionType m_foodType;

    [SerializeField]
    private int m_count;
    #endregion

    #region Properties
    public PotionType PotionType
    {
        get { return m_foodType; }
    }

    public int Count
    {
        get { return m_count; }
    }
    #endregion
}
