/*
 * Holds an offer board's background sprite and headline translation key. The board loads this
 * asset from Resources by offer name, translates the headline, and unloads the asset when the
 * board is destroyed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SharesItem", menuName = "Configs/Shares/Item")]
public class SharesTypeItem : ScriptableObject
{
    #region editor
    [SerializeField]
    private Sprite m_background = null;

    [SerializeField]
    private string m_headline = string.Empty;
    #endregion

    public Sprite Background
    {
        get
        {
            return m_background;
        }
    }

    public string Headline
    {
        get
        {
            return m_headline;
        }
    }
}
