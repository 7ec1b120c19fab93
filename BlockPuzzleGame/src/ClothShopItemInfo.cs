/*
 * Describes one clothing shop item by the dress type it stands for, its icon, price and special
 * flag; these sit in ClothShopItemCollection and can also be loaded one at a time through
 * ShopItemsBalance.LoadClothShopInfo.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ClothShopItem", menuName = "Configs/Cloth")]
public class ClothShopItemInfo : ScriptableObject
{
    #region Variables

    [SerializeField]
    private AnimalDressType m_dressType;
    [SerializeField]
    private Sprite m_icon;
    /// <summary>
    /// A plain int with no initializer, so a new asset starts at price zero until it is set in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private int m_price;
    [SerializeField]
    private bool m_isSpecial;

    #endregion

    #region Properties

    public AnimalDressType DressType
    {
        get
        {
            return m_dressType;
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
