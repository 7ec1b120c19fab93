using System;
using UnityEngine;

/// <summary>
/// Day and month are stored zero-based and read back one-based.
/// </summary>
[Serializable]
public class SharesDate
{
    #region Fields
    [SerializeField]
    private int m_day;

    [SerializeField]
    private int m_month;
    #endregion

    #region Properties
    public int Day
    {
        // A stored 0 reads as day 1.
        get { return m_day + 1; }
    }

    public int Month
    {
        get { return m_month + 1; }
    }
    #endregion
}
