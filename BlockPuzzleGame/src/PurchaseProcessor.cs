/*
 * Subscribes to a PurchaseManager's events in its constructor and raises matching events of its
 * own. Before re-raising a purchase, it grants what was bought. Coin packs add coins, the food
 * pack adds to every food type, and the cloth pack unlocks outfits for the current animal. The
 * first-purchase and Halloween packs apply a bonus bundle from the shares balance. DeInit removes
 * the subscriptions. Without it, the manager keeps this object alive and continues to call it.
 */
using System;
using System.Linq;
using WelmeTix;

public class PurchaseProcessor
{
    private readonly PurchaseManager m_manager;

    public event Action EventManagerInitialized;

    public event Action<bool> EventPurchaseInProgressChanged;

    public event Action<PurchaseProductType> EventProductPurchased;

    public PurchaseProcessor(PurchaseManager manager)
    {
        this.m_manager = manager;
        manager.EventInitialized += this.OnManagerInited;
        manager.EventPurchaseInProgressChanged += this.OnPurchaseInProgressChanged;
        manager.EventProductPurchased += this.OnProductPurchased;
    }

    public void DeInit()
    {
        this.m_manager.EventProductPurchased -= this.OnProductPurchased;
        this.m_manager.EventPurchaseInProgressChanged -= this.OnPurchaseInProgressChanged;
        this.m_manager.EventInitialized -= this.OnManagerInited;
    }

    /// <summary>
    /// Applies every part of a bonus bundle: coins, bones, food, potion and toy counts, unlocked
    /// clothes, and room props added to the bought set for their category.
    /// </summary>
    private void AddBonusItems(SharesBonus bonus)
    {
        AccountInfo accountInfo = SingletonManual<MainManager>.Instance.AccountInfo;
        accountInfo.AddCoins(bonus.CoinsCount, CoinSourceType.SpecialOffer, false);
        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        animalInfo.BonesCount += bonus.BonesCount;
        foreach (SharesFood food in bonus.Food)
        {
            animalInfo[food.FoodType] += food.Count;
        }
        foreach (AnimalDressType cloth in bonus.Cloth)
        {
            animalInfo[cloth] = true;
        }
        foreach (SharesPotion potion in bonus.Potions)
        {
            animalInfo[potion.PotionType] += potion.Count;
        }
        foreach (SharesToy toy in bonus.Toys)
        {
            animalInfo[toy.ToyType] += toy.Count;
        }
        foreach (SharesRoomProp roomProp in bonus.RoomProps)
        {
            SingletonManual<Profile>.Instance.RoomSettings.BoughtRoomProps[roomProp.Category].Add(roomProp.Index);
        }
    }

    private void OnManagerInited()
    {
        this.EventManagerInitialized.SafeInvoke();
    }

    private void OnPurchaseInProgressChanged(bool isInProgress)
    {
        this.EventPurchaseInProgressChanged.SafeInvoke(isInProgress);
    }

    private void OnProductPurchased(PurchaseProductType productType)
    {
        // One balance count serves both coin packs, as a coin amount, and the food pack, as an
        // amount per food type.
        int inappItemCount = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.GetInappItemCount(productType);
        switch (productType)
        {
        case PurchaseProductType.Small1Package:
        case PurchaseProductType.Small2Package:
        case PurchaseProductType.Small3Package:
        case PurchaseProductType.MediumPackage:
        case PurchaseProductType.LargePackage:
        case PurchaseProductType.Huge1Package:
        case PurchaseProductType.Huge2Package:
        case PurchaseProductType.Huge3Package:
            SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(inappItemCount, CoinSourceType.PurchaseCoins, true);
            break;
        case PurchaseProductType.FoodPackage:
            // Example: with a count of 5 and three food types, each type gains 5.
            foreach (FoodType foodType in SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes)
            {
                SingletonManual<MainManager>.Instance.AnimalInfo[foodType] += inappItemCount;
            }
            break;
        case PurchaseProductType.ClothPackage:
            {
                AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
                foreach (AnimalDressType clothType in SingletonGameObjectManual<BalanceManager>.Instance.ClothTypes)
                {
                    // Only clothes whose sex is compatible and whose age matches the current
                    // animal are unlocked.
                    if (!(clothType.GetAnimalSex().IsCompatible(animalInfo.AnimalSex)))
                    {
                        continue;
                    }
                    if (clothType.GetAnimalAge() != animalInfo.AnimalAge)
                    {
                        continue;
                    }
                    SingletonManual<MainManager>.Instance.AnimalInfo[clothType] = true;
                }
            }
            break;
        case PurchaseProductType.FirstPurchase:
            {
                SharesInfoBalance sharesBalance = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance;
                // First throws if the shares balance has no FirstPurchase entry.
                SharesTypeInfo sharesTypeInfo = sharesBalance.Infos.First((SharesTypeInfo t) => t.SharesType == SharesType.FirstPurchase);
                this.AddBonusItems(sharesTypeInfo.Bonus);
            }
            break;
        case PurchaseProductType.HaloweenPackage:
            {
                SharesInfoBalance sharesBalance = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance;
                // The Halloween bundle is found by the exact name "Haloween" among holiday shares.
                SharesTypeInfo sharesTypeInfo = sharesBalance.Infos.First((SharesTypeInfo t) => t.SharesType == SharesType.Holiday && t.Name == "Haloween");
                this.AddBonusItems(sharesTypeInfo.Bonus);
            }
            break;
        }
        // Raised after granting, and also for product types the switch does not handle, which
        // grant nothing.
        this.EventProductPurchased.SafeInvoke(productType);
    }
}
