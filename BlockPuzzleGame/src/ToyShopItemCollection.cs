/*
 * An asset listing the toy shop items; ShopItemsBalance loads it from Balance/Shop/ToyCollection
 * and exposes the array through Toys.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ToyCollection", menuName = "Configs/Shop/ToyCollection")]
public class ToyShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private ToyShopItemInfo[] m_toys = new ToyShopItemInfo[0];

    #endregion

    #region Properties

    public ToyShopItemInfo[] Toys
    {
        get
        {
            return m_toys;
        }
    }

    #endregion
}
