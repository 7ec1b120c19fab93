/*
 * Per-toy lookups over a serialized ToyItemInfo array; each method finds the first entry with the
 * given toy type via First and returns one field of it.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ToyItemInfoBalance
{
    #region Variables

    [SerializeField]
    private ToyItemInfo[] m_toyItems = new ToyItemInfo[0];

    #endregion

    #region Public methods

    /// <summary>
    /// An unlisted toy type, or any call while the array is empty, throws
    /// InvalidOperationException; duplicate types resolve to the earliest entry.
    /// </summary>
    public int GetUnlockLevel(ToyType toyType)
    {
        var item = m_toyItems.First(t => t.ToyType == toyType);
        return item.UnlockLevel;
    }

    public float GetPlayIncrease(ToyType toyType)
    {
        var item = m_toyItems.First(t => t.ToyType == toyType);
        return item.HappyPlayIncreate;
    }

    public float GetSleepDecrease(ToyType toyType)
    {
        var item = m_toyItems.First(t => t.ToyType == toyType);
        return item.HappySleepDecrease;
    }

    #endregion
}
