/*
 * Holds one row of shop items. Each AddShopItem call clones the item prototype into the container,
 * initialises and activates the clone, and forwards its click as the row's EventItemSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoveGameShopItemsRow : MonoBehaviour
{
    [SerializeField] private LoveGameShopItem m_itemPrototype;
    [SerializeField] private Transform m_itemsContainer;
    [SerializeField] private int m_itemsInRow = 3;

    public event Action EventItemSelected;

    private readonly List<LoveGameShopItem> m_items = new List<LoveGameShopItem>();

    /// <summary>
    /// The row does not enforce this limit itself. LoveGamePresentShopScreen reads it to decide
    /// when to start a new row.
    /// </summary>
    public int ItemsInRow { get { return m_itemsInRow; } }

    public void AddShopItem(LoveGameShopItemInfo itemInfo)
    {
        LoveGameShopItem item = Instantiate(m_itemPrototype, m_itemsContainer);
        item.Init(itemInfo);
        item.gameObject.SetActive(true);
        // Every added item is subscribed and kept in m_items, so OnDestroy can detach each
        // handler.
        item.EventItemSelected += OnItemSelected;
        m_items.Add(item);
    }

    #region Unity_lifecycle
    protected void Awake()
    {
    }

    protected void OnDestroy()
    {
        foreach (LoveGameShopItem item in m_items)
        {
            item.EventItemSelected -= OnItemSelected;
        }
    }

    protected void Reset()
    {
        m_itemsInRow = 3;
        m_itemPrototype = null;
        m_itemsContainer = null;
    }
    #endregion

    private void OnItemSelected()
    {
        EventItemSelected.SafeInvoke();
    }
}
