/*
 * Holds the configured list of bone shop items as a ScriptableObject asset. ShopItemsBalance loads
 * it from Balance/Shop/BoneCollection and exposes the list as Bones.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BoneCollection", menuName = "Configs/Shop/BoneCollection")]
public class BoneShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private TamabonesShopItemInfo[] m_bones = new TamabonesShopItemInfo[0];

    #endregion

    #region Properties

    public TamabonesShopItemInfo[] Bones
    {
        get
        {
            return m_bones;
        }
    }

    #endregion
}
