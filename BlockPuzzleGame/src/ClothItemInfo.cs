/*
 * A serializable record of one clothing type's unlock level and an optional shares dependency
 * string; ClothItemInfoBalance looks these entries up by cloth type.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class ClothItemInfo
{
    [SerializeField]
    private AnimalDressType m_clothType;
    [SerializeField]
    private int m_unlockLevel;
    [SerializeField]
    private string m_sharesDepend = string.Empty;

    public AnimalDressType ClothType
    {
        get
        {
            return m_clothType;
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
    /// Any non-empty string marks the item as dependent; the empty default means no dependency.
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
}
