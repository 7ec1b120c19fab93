/*
 * An asset listing the coin shop entries; ShopItemsBalance loads it from
 * Balance/Shop/CoinCollection and exposes the array as Coin.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CoinCollection", menuName = "Configs/Shop/CoinCollection")]
public class CoinShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private CoinsShopItemInfo[] m_coins = new CoinsShopItemInfo[0];

    #endregion

    #region Properties

    public CoinsShopItemInfo[] Coins
    {
        get
        {
            return m_coins;
        }
    }

    #endregion
}
