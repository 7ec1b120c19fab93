/*
 * One balance entry pairing a key word type with its price.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class EducationWordBalance
{
    /// <summary>
    /// A new entry starts as KeyWordType.None with price 1 until it is edited.
    /// </summary>
    [SerializeField]
    private KeyWordType m_wordType = KeyWordType.None;
    [SerializeField]
    private int m_price = 1;

    public KeyWordType WordType
    {
        get
        {
            return m_wordType;
        }
    }

    public int Price
    {
        get
        {
            return m_price;
        }
    }
}
