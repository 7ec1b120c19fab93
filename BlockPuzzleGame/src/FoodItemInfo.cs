/*
 * A serializable record of one food type's unlock level and optional shares dependency string;
 * FoodItemInfoBalance reads these entries when it looks food up by type.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class FoodItemInfo
{
    #region Variables

    [SerializeField]
    private FoodType m_foodType;
    [SerializeField]
    private int m_unlockLevel;
    [SerializeField]
    private string m_sharesDepend = string.Empty;

    #endregion

    #region Properties

    public FoodType FoodType
    {
        get
        {
            return m_foodType;
        }
    }

    public int UnlockLevel
    {
        get
        {
            return m_unlockLevel;
        }
    }

    /// <summary>
    /// Any non-empty string marks the food as dependent; both null and the empty default count as
    /// independent, so SharesDependency may return either of them when this is false.
    /// </summary>
    public bool IsSharesDependent
    {
        get
        {
            return !string.IsNullOrEmpty(m_sharesDepend);
        }
    }

    public string SharesDependency
    {
        get
        {
            return m_sharesDepend;
        }
    }

    #endregion
}
