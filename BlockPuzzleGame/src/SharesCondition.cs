/*
 * A serializable level window for first-purchase offers. The loader shows the offer at MinLevel
 * and again every LevelRepeat levels, up to MaxLevel.
 */
using System;
using UnityEngine;

[Serializable]
public class SharesCondition
{
    #region editor
    [SerializeField]
    private int m_minLevel;
    [SerializeField]
    private int m_maxLevel;
    /// <summary>
    /// Defaults to 3. The loader treats 0 as never showing the offer.
    /// </summary>
    [SerializeField]
    private int m_levelRepeat = 3;
    #endregion

    public int MinLevel
    {
        get
        {
            return m_minLevel;
        }
    }

    public int MaxLevel
    {
        get
        {
            return m_maxLevel;
        }
    }

    public int LevelRepeat
    {
        get
        {
            return m_levelRepeat;
        }
    }
}
