/*
 * Describes one toy shop item by toy type, icon, price, special flag and a count. ShopItemsBalance
 * lists these through ToyShopItemCollection or loads one by the name of its toy type.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ToyShopItem", menuName = "Configs/Toy")]
public class ToyShopItemInfo : ScriptableObject
{
    #region Variables

    [SerializeField]
    private ToyType m_toyType;
    [SerializeField]
    private Sprite m_icon;
    [SerializeField]
    private int m_price;
    [SerializeField]
    private bool m_isSpecial;
    /// <summary>
    /// Unlike the other shop items, this one carries a quantity, which defaults to 1 for new
    /// assets; price has no initializer and starts at zero.
    /// </summary>
    [SerializeField]
    private int m_count = 1;

    #endregion

    #region Properties

    public ToyType ToyType
    {
        get
        {
            return m_toyType;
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

    public int Count
    {
        get
        {
            return m_count;
        }
    }

    #endregion
}
