/*
 * Describes one skin choice by its icon and AnimalSkinType; SkinItemCollection lists these.
 */
using SysCollection = System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SkinCustomizeItemInfo", menuName = "Tutorial/Skin")]
public class SkinCustomizeItemInfo : ScriptableObject
{
    #region SerializeFields

    [SerializeField]
    private Sprite m_icon;
    /// <summary>
    /// A new asset defaults to Skin1 until another skin is chosen in the inspector.
    /// </summary>
    [SerializeField]
    private AnimalSkinType m_skinType = AnimalSkinType.Skin1;

    #endregion

    #region Properties

    public AnimalSkinType AnimalSkinType
    {
        get { return m_skinType; }
    }

    public Sprite Icon
    {
        get { return m_icon; }
    }

    #endregion
}
