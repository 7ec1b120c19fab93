using System;
using UnityEngine;

/// <summary>
/// Toy reward entry filled in the Inspector. It is read-only at runtime.
/// </summary>
[Serializable]
public class SharesToy
{
    #region Fields
    [SerializeField]
    private ToyType m_toyType;

    [SerializeField]
    private int m_count;
    #endregion

    #region Properties
    public ToyType ToyType
    {
        get { return m_toyType; }
    }

    public int Count
    {
        get { return m_count; }
    }
    #endregion
}
