/*
 * An asset holding the array of skin items. SkinItems returns the array itself, so callers can
 * change its elements.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SkinCollection",menuName = "Configs/SkinCollection")]
public class SkinItemCollection : ScriptableObject
{
    #region Variables

    [SerializeField]
    private SkinCustomizeItemInfo[] m_skinItems = new SkinCustomizeItemInfo[0];

    #endregion

    #region Properties

    public SkinCustomizeItemInfo[] SkinItems
    {
        get
        {
            return m_skinItems;
        }
    }

    #endregion
}
