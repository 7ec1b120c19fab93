/*
 * Shows one animal dress as a shop entry that can be bought or owned and locked until an unlock
 * level. InitSellable gives it a coin price and InitOwn gives it none. Buy spends the price in
 * coins, stops the entry being sellable and marks the dress as owned. Select makes the dress the
 * one the animal wears.
 */
using System.Collections.Generic;

using UnityEngine;

using WelmeTix;

public class ClothShopItem : ShopItemLockable<AnimalDressType>
{
    public override AnimalDressType ItemType { get { return m_clothType; } }

    public int Price { get; private set; }

    public override string PriceText { get { return Price.ToString(); } }

    protected override List<AnimalDressType> UnlockedItems { get { return SingletonManual<Profile>.Instance.TutorialSettings.UnlockedClothItems; } }

    protected override Transform LockParent { get { return m_lockRoot; } }

    [SerializeField]
    private Transform m_lockRoot;

    private AnimalDressType m_clothType;

    public void InitSellable(Sprite icon, int price, AnimalDressType clothType, int unlockLevel)
    {
        Init(icon, true, price, clothType);
        InitLockable(unlockLevel);
    }

    /// <summary>
    /// An owned dress gets price 0. A zero unlock level calls the parameterless InitLockable, and
    /// any other level is passed on as 1.
    /// </summary>
    public void InitOwn(Sprite icon, AnimalDressType clothType, int unlockLevel)
    {
        Init(icon, false, 0, clothType);
        if(unlockLevel == 0)
        {
            InitLockable();
        }
        else
        {
            InitLockable(1);
        }
    }

    public override void Select()
    {
        base.Select();
        SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType = ItemType;
    }

    /// <summary>
    /// Runs the base purchase first, then charges Price with the dress name as the spend detail.
    /// Clearing IsSellable and setting the owned flag keep the entry from being bought twice.
    /// </summary>
    public override void Buy()
    {
        base.Buy();
        SingletonManual<MainManager>.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyCloth, ItemType.ToString());
        IsSellable = false;
        SingletonManual<MainManager>.Instance.AnimalInfo[ItemType] = true;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Reset()
    {
        base.Reset();
        m_lockRoot = null;
    }

    private void Init(Sprite icon, bool isWithPrice, int price, AnimalDressType clothType)
    {
        Price = price;
        Init(null, icon, isWithPrice);
        m_clothType = clothType;
    }
}
