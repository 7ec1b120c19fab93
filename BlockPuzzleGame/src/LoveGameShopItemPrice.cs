/*
 * Writes an item's integer price into a text label when Init is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoveGameShopItemPrice : MonoBehaviour
{
    [SerializeField] private Text m_text;

    public void Init(LoveGameShopItemInfo itemInfo)
    {
        m_text.text = itemInfo.m_price.ToString();
    }

    #region Unity_lifecycle
    protected void Awake()
    {
    }

    protected void Reset()
    {
        m_text = null;
    }
    #endregion
}
