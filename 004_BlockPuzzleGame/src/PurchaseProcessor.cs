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

    private void AddBonusItems(SharesBonus bonus)
    {
        AccountInfo accountInfo = SingletonManual<MainManager>.Instance.AccountInfo;
        accountInfo.AddCoins(bonus.CoinsCount, CoinSourceType.SpecialOffer, false);
        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        animalInfo.BonesCount += bonus.BonesCount;
        foreach (SharesFood current in bonus.Food)
        {
            animalInfo[current.FoodType] += current.Count;
        }
        foreach (AnimalDressType current2 in bonus.Cloth)
        {
            animalInfo[current2] = true;
        }
        foreach (SharesPotion current3 in bonus.Potions)
        {
            animalInfo[current3.PotionType] += current3.Count;
        }
        foreach (SharesToy current4 in bonus.Toys)
        {
            animalInfo[current4.ToyType] += current4.Count;
        }
        foreach (SharesRoomProp current5 in bonus.RoomProps)
        {
            SingletonManual<Profile>.Instance.RoomSettings.BoughtRoomProps[current5.Category].Add(current5.Index);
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
            foreach (FoodType foodType in SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes)
            {
                SingletonManual<MainManager>.Instance.AnimalInfo[foodType] += inappItemCount;
            }
            break;
        case PurchaseProductType.ClothPackage:
            {
                AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
                foreach (AnimalDressType current2 in SingletonGameObjectManual<BalanceManager>.Instance.ClothTypes)
                {
                    if (!(current2.GetAnimalSex().IsCompatible(animalInfo.AnimalSex)))
                    {
                        continue;
                    }
                    if (current2.GetAnimalAge() != animalInfo.AnimalAge)
                    {
                        continue;
                    }
                    SingletonManual<MainManager>.Instance.AnimalInfo[current2] = true;
                }
            }
            break;
        case PurchaseProductType.FirstPurchase:
            {
                SharesInfoBalance sharesBalance = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance;
                SharesTypeInfo sharesTypeInfo = sharesBalance.Infos.First((SharesTypeInfo t) => t.SharesType == SharesType.FirstPurchase);
                this.AddBonusItems(sharesTypeInfo.Bonus);
            }
            break;
        case PurchaseProductType.HaloweenPackage:
            {
                SharesInfoBalance sharesBalance = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance;
                SharesTypeInfo sharesTypeInfo = sharesBalance.Infos.First((SharesTypeInfo t) => t.SharesType == SharesType.Holiday && t.Name == "Haloween");
                this.AddBonusItems(sharesTypeInfo.Bonus);
            }
            break;
        }
        this.EventProductPurchased.SafeInvoke(productType);
    }
}
