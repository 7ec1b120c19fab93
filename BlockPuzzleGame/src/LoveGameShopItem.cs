/*
 * A single shop button. Init shows the item's icon on the button and passes the item info to its
 * price label. Each click is re-raised as EventItemSelected with no arguments.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoveGameShopItem : MonoBehaviour
{
    [SerializeField] private Button m_button;
    [SerializeField] private LoveGameShopItemPrice m_price;

    public event Action EventItemSelected;

    public void Init(LoveGameShopItemInfo itemInfo)
    {
        // overrideSprite replaces the displayed image without changing the button's assigned
        // sprite.
        m_button.image.overrideSprite = itemInfo.m_icon;
        m_price.Init(itemInfo);
    }

    #region Unity_lifecycle
    protected void Awake()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    protected void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    protected void Reset()
    {
        m_button = null;
        m_price = null;
    }
    #endregion

    private void OnButtonClicked()
    {
        EventItemSelected.SafeInvoke();
    }
}
