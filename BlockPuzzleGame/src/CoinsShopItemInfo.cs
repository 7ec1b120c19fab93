/*
 * Describes one coin shop entry by its icon, special flag and the purchase product and heart types
 * it maps to; unlike the other shop items, it stores no price or count of its own.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CoinsShopItem", menuName = "Configs/Coins")]
public class CoinsShopItemInfo : ScriptableObject
{
    #region SerializeFields

    [SerializeField]
    private Sprite m_icon;
    [SerializeField]
    private bool m_isSpecial;

    /// <summary>
    /// The in-app count and price for a product type can be looked up through
    /// ShopItemsBalance.GetInappItemCount and GetInappItemPrice.
    /// </summary>
    [SerializeField]
    private PurchaseProductType m_purchProdType;
    [SerializeField]
    private PurchaseHeartType m_purchHeartType;

    #endregion

    #region Properties

    public Sprite Icon
    {
        get
        {
            return m_icon;
        }
    }

    public bool IsSpecial
    {
        get
        {
            return m_isSpecial;
        }
    }

    public PurchaseProductType PurchaseProductType
    {
        get
        {
            return m_purchProdType;
        }
    }

    public PurchaseHeartType PurchaseHeartType
    {
        get
        {
            return m_purchHeartType;
        }
    }

    #endregion
}
