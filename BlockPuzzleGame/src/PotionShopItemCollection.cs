/*
 * An asset listing the potion shop items; ShopItemsBalance loads it from
 * Balance/Shop/PotionCollection and exposes the array through Potions.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PotionCollection", menuName = "Configs/Shop/PotionCollection")]
public class PotionShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private PotionShopItemInfo[] m_potions = new PotionShopItemInfo[0];

    #endregion

    #region Properties

    public PotionShopItemInfo[] Potions
    {
        get
        {
            return m_potions;
        }
    }

    #endregion
}
