/*
 * Describes one extra shop item by its ExtraItemType, its icon and its price.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ExtraShopItem", menuName = "Configs/Extra")]
public class ExtraShopItemInfo : ScriptableObject
{
    #region SerializeFields

    [SerializeField]
    private ExtraItemType m_itemType;
    [SerializeField]
    private Sprite m_icon;
    /// <summary>
    /// A new asset starts at a price of 50 until it is changed in the inspector; the other two
    /// fields have no initializer.
    /// </summary>
    [SerializeField]
    private int m_price = 50;

    #endregion

    #region Properties

    public ExtraItemType ExtraItemType
    {
        get { return m_itemType; }
    }

    public Sprite Icon
    {
        get { return m_icon; }
    }

    public int Price
    {
        get { return m_price; }
    }

    #endregion
}
