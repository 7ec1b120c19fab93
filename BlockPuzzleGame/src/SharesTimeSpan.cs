using System;
using UnityEngine;

/// <summary>
/// Duration stored as whole seconds.
/// </summary>
[Serializable]
public class SharesTimeSpan
{
    #region Fields
    [SerializeField]
    private long m_seconds;
    #endregion

    #region Properties
    /// <summary>
    /// Integer division truncates, e.g. 90000 s gives 1 day.
    /// </summary>
    public int Days
    {
        get { return (int)(m_seconds / 60 / 60 / 24); }
    }

    /// <summary>
    /// This is the hours left after whole days, e.g. 90000 s gives 25 % 24 = 1.
    /// </summary>
    public int Hours
    {
        get { return (int)(m_seconds / 60 / 60 % 24); }
    }

    public double TotalSeconds
    {
        get { return m_seconds; }
    }
    #endregion
}
