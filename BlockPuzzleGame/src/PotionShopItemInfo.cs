/*
 * Describes one potion shop item by potion type, icon, price and special flag. Instead of storing
 * text, it derives its localized caption and description from the potion type's name.
 */
using SysCollection = System.Collections.Generic;
using WelmeTix;
using UnityEngine;

[CreateAssetMenu(fileName = "PotionShopItem", menuName = "Configs/Potion")]
public class PotionShopItemInfo : ScriptableObject
{
    #region Variables

    [SerializeField]
    private PotionType m_potionType;
    [SerializeField]
    private Sprite m_icon;
    [SerializeField]
    private int m_price;
    [SerializeField]
    private bool m_isSpecial;

    #endregion

    #region Properties

    public PotionType PotionType
    {
        get
        {
            return m_potionType;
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

    /// <summary>
    /// Builds the key from the enum name plus a suffix: a potion type named X looks up XCaption, so
    /// renaming an enum value also requires renaming the matching localization keys.
    /// </summary>
    public string Caption
    {
        get
        {
            return Singleton<LocalizationService>.Instance.GetTextByKey(string.Format("{0}Caption", this.PotionType));
        }
    }

    /// <summary>
    /// Uses the same scheme with the Des suffix, giving XDes for a type named X; like Caption, it
    /// queries LocalizationService on every read.
    /// </summary>
    public string Description
    {
        get
        {
            return Singleton<LocalizationService>.Instance.GetTextByKey(string.Format("{0}Des", this.PotionType));
        }
    }

    #endregion
}
