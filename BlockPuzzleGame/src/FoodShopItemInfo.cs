/*
 * Describes one food shop item by food type, icon, price and special flag; ShopItemsBalance
 * reaches these through FoodShopItemCollection or loads a single one by the name of its food type.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ClothShopItem", menuName = "Configs/Food")]
public class FoodShopItemInfo : ScriptableObject
{
    #region Variables

    /// <summary>
    /// LoadFoodShopInfo finds the asset by this type's enum name under Balance/Shop/Items/Foods/,
    /// so the asset's file name has to match that name.
    /// </summary>
    [SerializeField]
    private FoodType m_foodType;
    [SerializeField]
    private Sprite m_icon;
    [SerializeField]
    private int m_price;
    [SerializeField]
    private bool m_isSpecial;

    #endregion

    #region Properties

    public FoodType FoodType
    {
        get
        {
            return m_foodType;
        }
    }

    public Sprite Icon
    {
        get
        {
            return m_icon;
        }
    }

    public int Price
    {
        get
        {
            return m_price;
        }
    }

    public bool IsSpecial
    {
        get
        {
            return m_isSpecial;
        }
    }

    #endregion
}
