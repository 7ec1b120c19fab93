/*
 * Answers per-food-type queries from a serialized array of FoodItemInfo; each method scans the
 * array with First for the matching type and returns one field of that entry.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class FoodItemInfoBalance
{
    #region Variables

    [SerializeField]
    private FoodItemInfo[] m_foodItems = new FoodItemInfo[0];

    #endregion

    #region Public methods

    /// <summary>
    /// A duplicated type resolves to its first entry; a type missing from the array, or any call
    /// while it is empty, throws InvalidOperationException.
    /// </summary>
    public int GetUnlockLevel(FoodType foodType)
    {
        var item = m_foodItems.First(t => t.FoodType == foodType);
        return item.UnlockLevel;
    }

    public bool IsSharesDependent(FoodType foodType)
    {
        var item = m_foodItems.First(t => t.FoodType == foodType);
        return item.IsSharesDependent;
    }

    public string GetSharesDependency(FoodType foodType)
    {
        var item = m_foodItems.First(t => t.FoodType == foodType);
        return item.SharesDependency;
    }

    #endregion
}
