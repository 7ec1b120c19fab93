/*
 * Shop entry for one toy type, working in one of two modes. Sellable entries show a price and the
 * number given per purchase, and take an unlock level. Consumable entries show how many toys the
 * player owns, follow toy count changes and move their count badge when selected. Buy spends coins
 * unless free, adds SellCount toys and selects the toy if the selection has room; Select toggles
 * the toy in the animal's selection.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class ToyShopItem : ShopItemLockable<ToyType>
{
    #region Inspector Variables

    [SerializeField]
    private GameObject m_countRoot;
    [SerializeField]
    private GameObject m_sellCountRoot;

    [SerializeField]
    private Text m_sellCountText;
    [SerializeField]
    private Text m_countText;

    [SerializeField]
    private Vector2 m_normalCountPosition = Vector2.zero;
    [SerializeField]
    private Vector2 m_selectCountPosition = Vector2.zero;
    [SerializeField]
    private Vector3 m_selectScale = Vector3.one;

    #endregion


    #region Global Variables

    /// <summary>
    /// Set in the private Init and exposed through ItemType.
    /// </summary>
    private ToyType m_itemType;

    #endregion


    #region Properties

    public override ToyType ItemType
    {
        get
        {
            return m_itemType;
        }
    }

    public Sprite Sprite
    {
        get
        {
            return m_icon.overrideSprite;
        }
    }

    public int Price { get; private set; }

    public override string PriceText
    {
        get
        {
            return Price.ToString();
        }
    }

    public int SellCount { get; private set; }


    /// <summary>
    /// Unlock list read from the profile's tutorial settings for the ShopItemLockable base.
    /// </summary>
    protected override List<ToyType> UnlockedItems
    {
        get
        {
            return SingletonManual<Profile>.Instance.TutorialSettings.UnlockedToyItems;
        }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Sellable entry: count is both the number shown and the number added per Buy, and unlockLevel
    /// goes to InitLockable.
    /// </summary>
    public void InitSellable(Sprite icon, int count, int price, ToyType toyType, int unlockLevel)
    {
        Init(icon,
             count,
             price,
             toyType,
             true);

        InitLockable(unlockLevel);
        SellCount = count;
    }

    /// <summary>
    /// Consumable entry: price 0, no unlock level and SellCount 0, so a Buy adds no toys and spends
    /// 0 coins.
    /// </summary>
    public void InitConsumable(Sprite icon, int count, ToyType toyType)
    {
        Init(icon,
             count,
             0,
             toyType,
             false);

        InitLockable();
        SellCount = 0;
    }

    public override void Buy()
    {
        Buy(false);
    }

    /// <summary>
    /// isFreebie skips only the coin spend; the toys are still added and may be auto-selected. For
    /// example, SellCount 3 adds 3 to the animal's count for ItemType.
    /// </summary>
    public void Buy(bool isFreebie)
    {
        base.Buy();

        if (isFreebie == false)
        {
            SingletonManual<MainManager>.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyToy, ItemType.ToString());
        }

        SingletonManual<MainManager>.Instance.AnimalInfo[ItemType] += SellCount;

        // Auto-selects the toy only if it is not already selected and the selection can take more.
        if (SingletonManual<MainManager>.Instance.AnimalInfo.IsToySelected(ItemType) == false &&
            SingletonManual<MainManager>.Instance.AnimalInfo.IsCanAddSelectedToys == true)
        {
            SingletonManual<MainManager>.Instance.AnimalInfo.AddSelectedToy(ItemType);
        }
    }

    public override void Select()
    {
        base.Select();
        // After the base handling, each call flips the toy in or out of the selection.
        if (SingletonManual<MainManager>.Instance.AnimalInfo.IsToySelected(ItemType))
        {
            SingletonManual<MainManager>.Instance.AnimalInfo.RemoveSelectedToy(ItemType);
        }
        else
        {
            SingletonManual<MainManager>.Instance.AnimalInfo.AddSelectedToy(ItemType);
        }
    }

    /// <summary>
    /// A selected entry uses the select position and scale; any other uses the normal position and
    /// unit scale. m_countRoot must have a RectTransform, or the cast throws.
    /// </summary>
    public void UpdateCountPosition(bool isSelected)
    {
        ((RectTransform)m_countRoot.transform).anchoredPosition = !isSelected ? m_normalCountPosition : m_selectCountPosition;
        m_countRoot.transform.localScale = !isSelected ? Vector3.one : m_selectScale;
    }

    #endregion


    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        SingletonManual<MainManager>.Instance.AnimalInfo.EventToyCountChanged += OnToysCountChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SingletonManual<MainManager>.Instance.AnimalInfo.EventToyCountChanged -= OnToysCountChanged;
    }

    protected override void Reset()
    {
        base.Reset();
        m_countRoot = null;
        m_sellCountRoot = null;
        m_sellCountText = null;
        m_countText = null;

        m_normalCountPosition = Vector2.zero;
        m_selectCountPosition = Vector2.zero;
        m_selectScale = Vector3.one;
    }

    /// <summary>
    /// IsSellable is read only after the base Init call. A sellable entry shows the sell-count
    /// badge and hides the owned-count root. A consumable entry does the opposite and places its
    /// count by the toy's current selection.
    /// </summary>
    private void Init(Sprite icon, int count, int price, ToyType toyType, bool isSellable)
    {
        Price = price;
        Init(null, icon, isSellable);

        m_countRoot.SetActive(!IsSellable);
        m_itemType = toyType;

        if (IsSellable == true)
        {
            m_sellCountRoot.SetActive(true);
            m_sellCountText.text = count.ToString();
        }
        else
        {
            m_sellCountRoot.SetActive(false);
            m_countText.text = count.ToString();
            bool isSelected = SingletonManual<MainManager>.Instance.AnimalInfo.IsToySelected(ItemType);
            UpdateCountPosition(isSelected);
        }
    }

    /// <summary>
    /// Returns early for other toy types and for sellable entries, so only a consumable entry of
    /// this type updates its owned count.
    /// </summary>
    private void OnToysCountChanged(ToyType toyType, int newCount)
    {
        if (toyType != ItemType)
        {
            return;
        }

        if (IsSellable == true)
        {
            return;
        }
        
        m_countText.text = newCount.ToString();
    }
    #endregion
}
