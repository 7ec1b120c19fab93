/*
 * Builds the present shop grid from the configured item list. Start creates rows by cloning the
 * row prototype, which is itself the component that clones the item buttons. A click on any item
 * travels up from the item to its row and then to this screen, where it is re-raised as
 * EventPresentBought without saying which item was chosen. The back button is forwarded as
 * EventBackClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoveGamePresentShopScreen : MonoBehaviour
{
    [SerializeField] private Button m_backButton;
    [SerializeField] private LoveGameShopItemsRow m_rowPrototype;
    [SerializeField] private Transform m_rowsParent;
    [SerializeField] private LoveGameShopItemInfo[] m_shopItems = new LoveGameShopItemInfo[0];

    public event Action EventBackClicked;
    public event Action EventPresentBought;

    private readonly List<LoveGameShopItemsRow> m_rows = new List<LoveGameShopItemsRow>();

    #region Unity_lifecycle
    protected void Awake()
    {
        m_backButton.onClick.AddListener(OnBackButtonClicked);
    }

    protected void Start()
    {
        // The counter starts at int.MaxValue so the first item always opens a new row. After that,
        // a row is opened every ItemsInRow items. For example, 7 items with 3 per row give rows of
        // 3, 3 and 1. An empty item list creates no rows.
        int count = int.MaxValue;
        LoveGameShopItemsRow currentRow = null;
        foreach (LoveGameShopItemInfo itemInfo in m_shopItems)
        {
            if (count >= m_rowPrototype.ItemsInRow)
            {
                currentRow = Instantiate(m_rowPrototype, m_rowsParent);
                // The clone is activated explicitly, which leaves the prototype free to stay
                // inactive in the scene.
                currentRow.gameObject.SetActive(true);
                currentRow.EventItemSelected += OnItemSelected;
                m_rows.Add(currentRow);
                count = 0;
            }
            currentRow.AddShopItem(itemInfo);
            count++;
        }
    }

    protected void OnDestroy()
    {
        m_backButton.onClick.RemoveListener(OnBackButtonClicked);
        // Only the rows created in Start were subscribed, so only those are unsubscribed here.
        foreach (LoveGameShopItemsRow row in m_rows)
        {
            row.EventItemSelected -= OnItemSelected;
        }
    }
    
    protected void Reset()
    {
        m_shopItems = new LoveGameShopItemInfo[0];
        m_rowsParent = null;
        m_rowPrototype = null;
    }
    #endregion

    #region Events
    private void OnBackButtonClicked()
    {
        EventBackClicked.SafeInvoke();
    }

    private void OnItemSelected()
    {
        // Any item selection counts as a purchase here. No price check or item data is passed on.
        EventPresentBought.SafeInvoke();
    }
    #endregion
}

[Serializable]
public class LoveGameShopItemInfo
{
    [SerializeField] public Sprite m_icon;
    [SerializeField] public int m_price = 1;
}
