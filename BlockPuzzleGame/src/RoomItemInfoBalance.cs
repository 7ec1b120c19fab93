/*
 * A serialized table of room prop entries whose lookups are keyed by category and index together;
 * each method scans Items with First and returns one field of the first match.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class RoomItemInfoBalance
{
    #region Variables

    [SerializeField]
    private RoomItemInfo[] m_items = new RoomItemInfo[0];

    #endregion

    #region Properties

    public RoomItemInfo[] Items
    {
        get
        {
            return m_items;
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Both keys must match: category C with index 2 finds only the entry holding exactly that
    /// pair. If no such entry exists, including when the array is empty, First throws
    /// InvalidOperationException.
    /// </summary>
    public int GetUnlockLevel(RoomPropCategory category, int index)
    {
        var item = m_items.First(t => t.PropCategory == category && t.Index == index);
        return item.UnlockLevel;
    }

    public bool IsSharesDependent(RoomPropCategory category, int index)
    {
        var item = m_items.First(t => t.PropCategory == category && t.Index == index);
        return item.IsSharesDependent;
    }

    public string GetSharesDependency(RoomPropCategory category, int index)
    {
        var item = m_items.First(t => t.PropCategory == category && t.Index == index);
        return item.SharesDependency;
    }

    #endregion
}
