/*
 * A serializable balance entry for one toy type: its unlock level and two float happiness values,
 * which ToyItemInfoBalance reads by toy type.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class ToyItemInfo
{
    #region Variables

    [SerializeField]
    private ToyType m_toyType;
    [SerializeField]
    private int m_unlockLevel;
    /// <summary>
    /// Defaults are 0.25 for HappyPlayIncreate and 0.05 for HappySleepDecrease; this class only
    /// stores them, and how they are applied is left to the callers of ToyItemInfoBalance.
    /// </summary>
    [SerializeField]
    private float m_happyPlayIncreate = 0.25f;
    [SerializeField]
    private float m_happySleepDecrease = 0.05f;

    #endregion

    #region Properties

    public ToyType ToyType
    {
        get
        {
            return m_toyType;
        }
    }

    public int UnlockLevel
    {
        get
        {
            return m_unlockLevel;
        }
    }

    public float HappyPlayIncreate
    {
        get
        {
            return m_happyPlayIncreate;
        }
    }

    public float HappySleepDecrease
    {
        get
        {
            return m_happySleepDecrease;
        }
    }

    #endregion
}
