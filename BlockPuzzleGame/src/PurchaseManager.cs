/*
 * Wraps Unity IAP for the configured in-app products. Init registers every product id (lowercased)
 * with the Google Play key and starts initialization with this object as the store listener.
 * OnInitialized stores the controller and raises EventInitialized. BuyProduct sets the in-progress
 * flag, and ProcessPurchase or OnPurchaseFailed clears it. ProcessPurchase skips transaction ids
 * it has already seen, updates payer analytics and raises EventProductPurchased with the game-side
 * product type. Lookups go from PurchaseProductType to store id through m_profuctInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class PurchaseManager : SingletonGameObjectManualLoader<PurchaseManager>, IStoreListener
{
    /// <summary>
    /// Inspector entry mapping a game product type to a store product id and its IAP product type.
    /// </summary>
    [Serializable]
    private class PurchaseProductInfo
    {
        [SerializeField]
        private PurchaseProductType m_purchaseProductType;

        [SerializeField]
        private ProductType m_productType;

        [SerializeField]
        private string m_productId = string.Empty;

        public PurchaseProductType PProductType
        {
            get
            {
                return m_purchaseProductType;
            }
        }

        public string ProductId
        {
            get
            {
                // Ids are lowercased both when registered in Init and when compared in
                // ProcessPurchase, so the two sides match.
                return m_productId.ToLower();
            }
        }

        public ProductType ProductType
        {
            get
            {
                return m_productType;
            }
        }
    }

    private IStoreController m_controller;

    private IAppleExtensions m_appleExtensions;

    private bool m_isPurchaseInProgress;

    [SerializeField]
    private string m_googlePlayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    [SerializeField]
    private PurchaseProductInfo[] m_profuctInfos = new PurchaseProductInfo[0];

    /// <summary>
    /// Transaction ids seen by this instance; the list lives only in memory.
    /// </summary>
    private readonly List<string> m_transactions = new List<string>();

    public bool IsInited
    {
        get;
        private set;
    }

    public bool IsPurchaseInProgress
    {
        get
        {
            return this.m_isPurchaseInProgress;
        }
        private set
        {
            // The event fires only on a real change, so repeated sets with the same value stay
            // silent.
            if (this.m_isPurchaseInProgress == value)
            {
                return;
            }
            this.m_isPurchaseInProgress = value;
            this.EventPurchaseInProgressChanged.SafeInvoke(value);
        }
    }

    public event Action EventInitialized;

    public event Action<bool> EventPurchaseInProgressChanged;

    public event Action<PurchaseProductType> EventProductPurchased;

    public static void TryInitInstance()
    {
        if (SingletonGameObjectManual<PurchaseManager>.Instance == null)
        {
            SingletonGameObjectManualLoader<PurchaseManager>.InitInstance();
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.m_controller = controller;
        this.m_appleExtensions = extensions.GetExtension<IAppleExtensions>();
        this.m_appleExtensions.RegisterPurchaseDeferredListener(new Action<Product>(this.OnDeferred));
        // With zero products IsInited stays false and EventInitialized is not raised, so
        // IsCanBuyProduct keeps returning false.
        if (this.m_controller.products.all.Length > 0)
        {
            this.IsInited = true;
            this.EventInitialized.SafeInvoke();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A repeated transaction is acknowledged as complete without granting or logging it again.
        if (this.m_transactions.Contains(e.purchasedProduct.transactionID))
        {
            return PurchaseProcessingResult.Complete;
        }
        this.m_transactions.Add(e.purchasedProduct.transactionID);
        this.IsPurchaseInProgress = false;
        // First throws if no configured entry has the purchased id.
        PurchaseManager.PurchaseProductInfo first = this.m_profuctInfos.First((PurchaseManager.PurchaseProductInfo t) => t.ProductId == e.purchasedProduct.definition.id);
        // Example: on the first purchase PurchaseNum is 0, so the status becomes payed_once and
        // the count becomes 1; on the next one the status becomes payer and the count becomes 2.
        if (SingletonManual<Profile>.Instance.AnalyticsSettings.PurchaseNum == 0)
        {
            SingletonManual<Profile>.Instance.AnalyticsSettings.PayerStatus = PlayerStatus.payed_once;
        }
        else
        {
            SingletonManual<Profile>.Instance.AnalyticsSettings.PayerStatus = PlayerStatus.payer;
        }
        SingletonManual<Profile>.Instance.AnalyticsSettings.PurchaseNum++;
        Singleton<AnalyticsManager>.Instance.SendPurchase(e);
        // The item label is the balance count followed by "coins", and the price comes from the
        // shop balance with a fixed "USD" currency.
        Singleton<AnalyticsManager>.Instance.Transaction(e.purchasedProduct.transactionID, string.Format("{0}coins", GetCountByProduct(first.PProductType)), GetPriceByProduct(first.PProductType), "USD", e.purchasedProduct.receipt, string.Empty);
        this.EventProductPurchased.SafeInvoke(first.PProductType);
        // Complete tells IAP that the purchase is finished and need not be delivered again.
        return PurchaseProcessingResult.Complete;
    }

    private float GetPriceByProduct(PurchaseProductType productType)
    {
        return SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.GetInappItemPrice(productType);
    }

    private float GetCountByProduct(PurchaseProductType productType)
    {
        return SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.GetInappItemCount(productType);
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
    {
        Singleton<AnalyticsManager>.Instance.CustomEvent("purchase_failed", new Dictionary<string, object>
        {

            {
                "reason",
                reason
            },

            {
                "product_id",
                item.definition.id
            }
        }, AnalyticsType.None);
        // Clearing the flag lets the UI leave its waiting state after a failure.
        this.IsPurchaseInProgress = false;
    }

    public void BuyProduct(PurchaseProductType productType)
    {
        PurchaseManager.PurchaseProductInfo first = this.m_profuctInfos.First((PurchaseManager.PurchaseProductInfo t) => t.PProductType == productType);
        // Relies on m_controller having been set by OnInitialized.
        Product product = this.m_controller.products.WithID(first.ProductId);
        this.IsPurchaseInProgress = true;
        this.m_controller.InitiatePurchase(product);
    }

    public bool IsCanBuyProduct(PurchaseProductType productType)
    {
        if (!this.IsInited)
        {
            return false;
        }
        PurchaseManager.PurchaseProductInfo first = this.m_profuctInfos.First((PurchaseManager.PurchaseProductInfo t) => t.PProductType == productType);
        Product product = this.m_controller.products.WithID(first.ProductId);
        // WithID may return null for an id the store does not know, which counts as not
        // purchasable.
        return product != null && product.availableToPurchase;
    }

    public string GetProductPrice(PurchaseProductType productType)
    {
        string result;
        if (!this.IsCanBuyProduct(productType))
        {
            result = string.Empty;
            return result;
        }
        PurchaseManager.PurchaseProductInfo first = this.m_profuctInfos.First((PurchaseManager.PurchaseProductInfo t) => t.PProductType == productType);
        Product product = this.m_controller.products.WithID(first.ProductId);
        string text = product.metadata.localizedPrice.ToString();
        string currencySymbol = CurrencyUtils.GetCurrencySymbol(product.metadata.isoCurrencyCode);
        // The symbol goes before the amount. Example: price 0.99 with symbol "$" gives "$0.99".
        // Returns an empty string whenever the product cannot be bought.
        result = string.Format("{1}{0}", text, currencySymbol);
        return result;
    }

    public void RestoreTransactions()
    {
        // m_appleExtensions is assigned only in OnInitialized.
        this.m_appleExtensions.RestoreTransactions(new Action<bool>(this.OnTransactionsRestored));
    }

    protected override void Init()
    {
        base.Init();
        this.IsInited = false;
        StandardPurchasingModule standardPurchasingModule = StandardPurchasingModule.Instance();
        standardPurchasingModule.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(standardPurchasingModule, new IPurchasingModule[0]);
        configurationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(this.m_googlePlayKey);
        PurchaseManager.PurchaseProductInfo[] profuctInfos = this.m_profuctInfos;
        for (int i = 0; i < profuctInfos.Length; i++)
        {
            PurchaseManager.PurchaseProductInfo purchaseProductInfo = profuctInfos[i];
            configurationBuilder.AddProduct(purchaseProductInfo.ProductId, purchaseProductInfo.ProductType);
        }
        // Initialization is asynchronous; the result arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, configurationBuilder);
    }

    /// <summary>
    /// Unity editor callback that restores the serialized defaults when the component is reset.
    /// </summary>
    protected void Reset()
    {
        this.m_googlePlayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        this.m_profuctInfos = new PurchaseManager.PurchaseProductInfo[0];
    }

    private void OnDeferred(Product item)
    {
    }

    private void OnTransactionsRestored(bool success)
    {
    }
}
