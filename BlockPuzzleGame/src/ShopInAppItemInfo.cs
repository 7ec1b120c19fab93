/*
 * One in-app product entry holding its product type, a float price and an item count.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class ShopInAppItemInfo
{
    [SerializeField]
    private int m_count;
    /// <summary>
    /// A new entry defaults to Small1Package at 0.99, with a count of zero until it is edited.
    /// </summary>
    [SerializeField]
    private PurchaseProductType m_productType = PurchaseProductType.Small1Package;
    [SerializeField]
    private float m_price = 0.99f;

    public PurchaseProductType ProductType
    {
        get
        {
            return m_productType;
        }
    }

    public float Price
    {
        get
        {
            return m_price;
        }
    }

    public int Count
    {
        get
        {
            return m_count;
        }
    }
}
