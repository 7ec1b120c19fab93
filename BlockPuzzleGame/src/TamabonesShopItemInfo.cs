/*
 * Describes one bone shop offer by its bone count, price, icon and special flag;
 * BoneShopItemCollection lists these offers.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BonesShopItem", menuName = "Configs/Bones")]
public class TamabonesShopItemInfo : ScriptableObject
{
    #region Variables

    [SerializeField]
    private Sprite m_icon;
    [SerializeField]
    private bool m_isSpecial;

    /// <summary>
    /// Count and price both default to 50 for new assets until they are edited in the inspector.
    /// </summary>
    [SerializeField]
    private int m_bonesCount = 50;

    [SerializeField]
    private int m_price = 50;

    #endregion

    #region Properties

    public int BonesCount
    {
        get
        {
            return m_bonesCount;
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
