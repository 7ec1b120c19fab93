/*
 * A serializable record of one room prop, identified by category and index together, with its
 * unlock level and an optional shares dependency string; RoomItemInfoBalance matches entries on
 * both keys.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class RoomItemInfo
{
    #region Variables

    [SerializeField]
    private RoomPropCategory m_propCategory;
    [SerializeField]
    private int m_index;
    [SerializeField]
    private int m_unlockLevel;
    [SerializeField]
    private string m_sharesDepend = string.Empty;

    #endregion

    #region Properties

    public RoomPropCategory PropCategory
    {
        get
        {
            return m_propCategory;
        }
    }

    /// <summary>
    /// Lookups pair this with PropCategory, so the same index can appear again in other categories.
    /// </summary>
    public int Index
    {
        get
        {
            return m_index;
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
    /// Any non-empty string marks a dependency; the empty default means there is none.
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
