/*
 * Answers per-cloth-type queries from a serialized array of ClothItemInfo entries; each method
 * searches the array linearly with First for the matching type and returns one field of that
 * entry.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ClothItemInfoBalance
{
    #region Variables

    [SerializeField]
    private ClothItemInfo[] m_foodItems = new ClothItemInfo[0];

    #endregion

    #region Public methods

    /// <summary>
    /// First returns the earliest match, so a duplicated type resolves to its first entry; a type
    /// missing from the array, or any call while it is empty, throws InvalidOperationException.
    /// </summary>
    public int GetUnlockLevel(AnimalDressType clothType)
    {
        var item = m_foodItems.First(t => t.ClothType == clothType);
        return item.UnlockLevel;
    }

    public bool IsSharesDependent(AnimalDressType clothType)
    {
        var item = m_foodItems.First(t => t.ClothType == clothType);
        return item.IsSharesDependent;
    }

    public string GetSharesDependency(AnimalDressType clothType)
    {
        var item = m_foodItems.First(t => t.ClothType == clothType);
        return item.SharesDependency;
    }

    #endregion
}
