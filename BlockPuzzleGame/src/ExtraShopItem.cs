/*
 * Sells a one-off extra in the shop, paid either with coins or through a store product. A non-zero
 * Price makes it a coin item. The overload without a price leaves Price at 0 and subscribes to the
 * purchase processor instead. Select opens a message board that offers the purchase and passes
 * OnBuyButtonClicked as its callback. That callback either spends coins directly or starts a store
 * purchase. A store purchase reports back through OnProductPurchased, and only then does
 * EventItemBought fire. Availability is recomputed by UpdateAvailability, which dims the icon and
 * disables the button when the extra no longer makes sense.
 */
#pragma warning disable 067

using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using System;

public class ExtraShopItem : ShopItem
{
    /// <summary>
    /// Fired at once for the dog nanny bought with coins, and only after the store confirms for
    /// food and cloth packs.
    /// </summary>
    public event Action EventItemBought;

    [SerializeField]
    private Image m_cointIcon = null;
    
    public ExtraItemType ExtraType { get; private set; }
    public int Price { get; private set; }

    public override string PriceText
    {
        get
        {
            // Coin items show the number; store items show the price string the purchase manager
            // reports for the matching product.
            return IsCoinPrice ? Price.ToString() : SingletonGameObjectManual<PurchaseManager>.Instance.GetProductPrice(ExtraType.ToPurchaseType());
        }
    }

    private bool m_isItemAvailable = false;
    public virtual bool IsItemAvailable
    {
        get
        {
            return m_isItemAvailable;
        }
        set
        {
            // Setting this also toggles the button and shows the icon at full alpha (1.0) or half
            // alpha (0.5).
            m_isItemAvailable = value;
            m_button.interactable = value;

            var col = m_icon.color;
            col.a = value ? 1.0f : 0.5f;
            m_icon.color = col;
        }
    }
    
    private bool IsCoinPrice
    {
        get
        {
            // Price 0 is the marker for a store-priced item, so a coin item must never be given a
            // price of 0.
            return Price != 0;
        }
    }

    public void UpdateAvailability()
    {
        IsItemAvailable = IsAvailable();
    }

    public virtual bool IsAvailable()
    {
        switch (ExtraType)
        {
            case ExtraItemType.DogNanny:
                return !Profile.Instance.AnimalInfoSettings.IsDogNannyActive;
            // A cloth pack is offered only while at least one shop outfit that suits the animal's
            // sex and current age returns false from the AnimalInfo indexer.
            case ExtraItemType.ClothPack:
                bool haveNew = false;
                AnimalInfo animalInfo = MainManager.Instance.AnimalInfo;
                foreach (var dressItemInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Clothes)
                {
                    AnimalDressType dressType = dressItemInfo.DressType;
                    if (!AnimalSexExtentions.IsCompatible(dressType.GetAnimalSex(), animalInfo.AnimalSex))
                        continue;
                    if (dressType.GetAnimalAge() != animalInfo.AnimalAge)
                        continue;

                    if (!MainManager.Instance.AnimalInfo[dressType])
                    {
                        haveNew = true;
                        break;
                    }
                }
                return haveNew; 
            default:
                return true;
        }
    }
    
    public void Init(Sprite icon, ExtraItemType extraType)
    {
        ExtraType = extraType;
        
        // Base Init reads PriceText through UpdatePrice, so ExtraType is assigned first to let the
        // store price be looked up.
        Init(null, icon, true);

        m_cointIcon.gameObject.SetActive(false);

        // Price is still 0 here, so this overload always subscribes; OnDestroy unsubscribes under
        // the same test.
        if (!IsCoinPrice)
        {
            MainManager.Instance.PurchaseProcessor.EventProductPurchased += OnProductPurchased;
        }
    }

    public void Init(Sprite icon, int price, ExtraItemType extraType)
    {
        Price = price;

        // Price is set before base Init so UpdatePrice shows the coin amount.
        Init(null, icon, true);

        ExtraType = extraType;
    }
    
    public override void Select()
    {
        bool isCanBuy = false;
        if (IsCoinPrice)
        {
            // Example: Price 150 with 120 coins gives false, and the board is shown with buying
            // disabled.
            isCanBuy = MainManager.Instance.AccountInfo.TamabuksCount >= Price;
        } else {
            isCanBuy = SingletonGameObjectManual<PurchaseManager>.Instance.IsCanBuyProduct(ExtraType.ToPurchaseType());
        }

        SingletonManual<MessageBoardManager>.Instance.Show(ExtraType.ToMessageType(), OnBuyButtonClicked, null, PriceText, true, isCanBuy, ExtraType);
    }

    public override bool CanSelect()
    {
        return IsItemAvailable;
    }

	protected override void Awake()
    {
        base.Awake();
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!IsCoinPrice)
        {
            MainManager.Instance.PurchaseProcessor.EventProductPurchased -= OnProductPurchased;
        }
    }

    private void OnBuyButtonClicked()
    {
        switch (ExtraType)
        {
            case ExtraItemType.DogNanny:
                Profile.Instance.AnimalInfoSettings.IsDogNannyActive = true;
                // Only the dog nanny is paid in coins here. The packs go through the store, and
                // their EventItemBought comes later from OnProductPurchased.
                MainManager.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyExtra, ExtraType.ToString());
                if (EventItemBought != null)
                    EventItemBought();
                break;
            case ExtraItemType.FoodPack:
                SingletonGameObjectManual<PurchaseManager>.Instance.BuyProduct(ExtraItemTypeExtention.ToPurchaseType(ExtraItemType.FoodPack));
                break; 
            case ExtraItemType.ClothPack:
                SingletonGameObjectManual<PurchaseManager>.Instance.BuyProduct(ExtraItemTypeExtention.ToPurchaseType(ExtraItemType.ClothPack));
                break;
        }
    }

    protected void OnProductPurchased(PurchaseProductType type)
    {
        // Ignores purchases of other products; a matching product that is neither pack throws.
        if (type == ExtraType.ToPurchaseType())
        {
            if (type == PurchaseProductType.FoodPackage || type == PurchaseProductType.ClothPackage)
            {
                ActionExtentions.SafeInvoke(EventItemBought);    
            } else {
                throw new Exception("Unknown purchase roduct type '" + type + "'");
            }
        }
    }
}
