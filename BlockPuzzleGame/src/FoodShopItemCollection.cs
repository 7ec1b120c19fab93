/*
 * An asset listing the food shop items; ShopItemsBalance loads it from Balance/Shop/FoodCollection
 * and exposes the array through Foods.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FoodCollection", menuName = "Configs/Shop/FoodCollection")]
public class FoodShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private FoodShopItemInfo[] m_foods = new FoodShopItemInfo[0];

    #endregion

    #region Properties

    public FoodShopItemInfo[] Foods
    {
        get
        {
            return m_foods;
        }
    }

    #endregion
}
