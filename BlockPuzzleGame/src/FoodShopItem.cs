/*
 * Shop slot for one food type, working in two modes. InitSellable sets a coin price, and the lock
 * state comes from the animal's level. InitConsumable shows how many the player owns and toggles
 * that food in the animal's selected-food list when clicked. Buy spends coins and adds one to the
 * food count, and it auto-selects the food if there is room. The count label follows
 * EventFoodCountChanged from AnimalInfo. It is subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using System.Collections.Generic;

public class FoodShopItem : ShopItemLockable<FoodType>
{
    [SerializeField]
    private GameObject m_countRoot = null;

    [SerializeField]
    private Text m_countText = null;
    
    /// <summary>
    /// Anchored positions of the count badge for the unselected and selected states;
    /// UpdateCountPosition switches between them.
    /// </summary>
    [SerializeField]
    private Vector2 m_normalCountPosition = Vector2.zero;
    [SerializeField]
    private Vector2 m_selectCountPosition = Vector2.zero;

    /// <summary>
    /// Scale of the count badge while the food is selected; unselected uses Vector3.one.
    /// </summary>
    [SerializeField]
    private Vector3 m_selectScale = Vector3.one;
    
    private FoodType m_foodType;
    public override FoodType ItemType
    {
        get
        {
            return m_foodType;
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

    protected override List<FoodType> UnlockedItems
    {
        get
        {
            return Profile.Instance.TutorialSettings.UnlockedFoodItems;
        }
    }

    public void InitSellable(Sprite icon, int price, FoodType foodType, int unlockLevel)
    {
        // Count 0 makes Init treat the item as sellable, so the price row is shown.
        Init(icon, 0, price, foodType);
        InitLockable(unlockLevel);
    }

    public void InitConsumable(Sprite icon, int count, FoodType foodType)
    {
        Init(icon, count, 0, foodType);
        // Owned foods are never locked.
        InitLockable();
    }

    public override void Buy()
    {
        base.Buy();

        // Base Buy does nothing; coins are spent here before the count is raised.
        MainManager.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyFood, ItemType.ToString());

        // Adds one to the owned count, which raises EventFoodCountChanged for any consumable slot
        // of the same food.
        MainManager.Instance.AnimalInfo[ItemType] = MainManager.Instance.AnimalInfo[ItemType] + 1;

        // A newly bought food joins the selected list only when it isn't already there and
        // AnimalInfo still has room.
        if (!MainManager.Instance.AnimalInfo.IsFoodSelected(ItemType) && 
            MainManager.Instance.AnimalInfo.IsCanAddSelectedFood)
        {
            MainManager.Instance.AnimalInfo.AddSelectedFood(ItemType);
        }
    }

    public override void Select()
    {
        base.Select();

        bool isSelected = MainManager.Instance.AnimalInfo.IsFoodSelected(ItemType);
        // Toggles membership in the selected-food list; the background is hidden while selected,
        // matching the state Init sets up.
        if (isSelected)
        {
            MainManager.Instance.AnimalInfo.RemoveSelectedFood(ItemType);
            m_background.gameObject.SetActive(true);
        } else {
            MainManager.Instance.AnimalInfo.AddSelectedFood(ItemType);
            m_background.gameObject.SetActive(false);
        }
    }

    public void UpdateCountPosition(bool isSelected)
    {
        ((RectTransform)m_countRoot.transform).anchoredPosition = isSelected ? m_selectCountPosition : m_normalCountPosition;
        m_countRoot.transform.localScale = isSelected ? m_selectScale : Vector3.one;
    }

    protected override void Awake()
    {
        base.Awake();
        MainManager.Instance.AnimalInfo.EventFoodCountChanged += OnFoodCountChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.Instance.AnimalInfo.EventFoodCountChanged -= OnFoodCountChanged;
    }

    protected override void Reset()
    {
        base.Reset();
        m_countRoot = null;
        m_countText = null;
        m_normalCountPosition = Vector2.zero;
        m_selectCountPosition = Vector2.zero;
        m_selectScale = Vector3.one;
    }

    private void Init(Sprite icon, int count, int price, FoodType foodType)
    {
        // Price is set before base Init so UpdatePrice shows it.
        Price = price;

        // The price row is shown exactly when count is 0; the count badge is shown in the opposite
        // case.
        Init(null, icon, count == 0);

        m_countRoot.SetActive(count != 0);
        if (count != 0)
        {
            m_countText.text = count.ToString();
        }
        
        // m_foodType must be set before the IsFoodSelected check below, which reads ItemType.
        m_foodType = foodType;

        // Only consumable slots reflect selection, through the background and the badge position.
        if (!IsSellable)
        {
            bool isSelected = MainManager.Instance.AnimalInfo.IsFoodSelected(ItemType);
            m_background.gameObject.SetActive(!isSelected);

            UpdateCountPosition(isSelected);
        }
    }

    private void OnFoodCountChanged(FoodType foodType, int newCount)
    {
        if (foodType != ItemType)
            return;
        
        // Sellable slots show a price, not a count, so count changes are ignored.
        if (IsSellable)
            return;

        m_countText.text = newCount.ToString();

        m_countRoot.SetActive(true);
    }
}
