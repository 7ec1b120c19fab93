/*
 * Looks up the count and price of an in-app product by PurchaseProductType in a serialized array;
 * each query is a linear First scan.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ShopInAppItemsBalance
{
    [SerializeField]
    private ShopInAppItemInfo[] m_itemInfos = new ShopInAppItemInfo[0];

    /// <summary>
    /// A product type missing from the array throws InvalidOperationException; duplicates resolve
    /// to the first entry.
    /// </summary>
    public int GetInappItemCount(PurchaseProductType productType)
    {
        var item = m_itemInfos.First(t => t.ProductType == productType);
        return item.Count;
    }

    public float GetInappItemPrice(PurchaseProductType productType)
    {
        var item = m_itemInfos.First(t => t.ProductType == productType);
        return item.Price;
    }
}
