/*
 * An asset holding two lists: extra shop items and in-app packages. ShopItemsBalance exposes both
 * from this single loaded asset, so UnloadExtras drops Extras and Packages together.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ExtraCollection", menuName = "Configs/Shop/ExtraCollection")]
public class ExtraShopItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private ExtraShopItemInfo[] m_extras = new ExtraShopItemInfo[0];
    [SerializeField]
    private PackageShopItemInfo[] m_packages = new PackageShopItemInfo[0];

    #endregion

    #region Properties

    public ExtraShopItemInfo[] Extras
    {
        get
        {
            return m_extras;
        }
    }

    public PackageShopItemInfo[] Packages
    {
        get
        {
            return m_packages;
        }
    }

    #endregion
}
