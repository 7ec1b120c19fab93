/*
 * An asset holding the purchasable clothes for one age and sex pair; ShopItemsBalance.LoadClothes
 * chooses which of these assets to load by building a path from the age and sex.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ClothCollection", menuName = "Configs/Shop/ClothCollection")]
public class ClothShopItemCollection : ScriptableObject
{
    #region Variables

    /// <summary>
    /// Age and sex are only exposed here; nothing in this class compares them with the path the
    /// asset was loaded from.
    /// </summary>
    [SerializeField]
    private AnimalAge m_age;
    [SerializeField]
    private AnimalSex m_sex;
    [SerializeField]
    private ClothShopItemInfo[] m_clothes = new ClothShopItemInfo[0];

    #endregion

    #region Properties

    public AnimalAge Age
    {
        get
        {
            return m_age;
        }
    }

    public AnimalSex Sex
    {
        get
        {
            return m_sex;
        }
    }

    public ClothShopItemInfo[] Clothes
    {
        get
        {
            return m_clothes;
        }
    }

    #endregion
}
