/*
 * Describes one in-app package by its icon and PurchaseProductType. It is listed in
 * ExtraShopItemCollection.Packages, and its count and price can be read from ShopItemsBalance by
 * that product type.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PackageShopItem", menuName = "Configs/Inapps/Package")]
public class PackageShopItemInfo : ScriptableObject
{
    #region SerializeFields

    [SerializeField]
    private Sprite m_icon;

    [SerializeField]
    private PurchaseProductType m_purchProdType;

    #endregion

    #region Properties

    public Sprite Icon
    {
        get
        {
            return m_icon;
        }
    }

    public PurchaseProductType PurchaseProductType
    {
        get
        {
            return m_purchProdType;
        }
    }

    #endregion
}
