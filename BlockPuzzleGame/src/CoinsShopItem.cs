/*
 * Shows one coin pack that is bought with real money. The price text comes from PurchaseManager
 * for the pack's product type, and Buy starts the store purchase for that product. The entry
 * subscribes to the purchase processor in Awake and unsubscribes in OnDestroy. It refreshes its
 * price once the processor reports it is initialized, and raises EventInappBought only when the
 * processor reports a purchase of this entry's own product.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using UnityEngine.Purchasing;
public class CoinsShopItem : ShopItem
{
    /// <summary>
    /// Raised only for purchases of this entry's PurchaseProductType, never for other packs.
    /// </summary>
    public event Action EventInappBought;
    public int CoinCount
    {
        get { return m_coinCount; }
        // The setter also writes the number into the label, so the label always shows the stored
        // count.
        private set
        {
            m_coinCount = value;
            m_countText.text = value.ToString();
        }
    }

    public override string PriceText
    {
        get { return SingletonGameObjectManual<PurchaseManager>.Instance.GetProductPrice(PurchaseProductType); }
    }

    public Sprite Sprite { get { return m_icon.overrideSprite; } }

    [SerializeField]
    private Sprite[] m_hearts = new Sprite[0];

    public PurchaseProductType PurchaseProductType { get; private set; }

    [SerializeField]
    private Text m_countText;
    [SerializeField]
    private Image m_heartImage;

    
    private int m_coinCount;

    /// <summary>
    /// PurchaseProductType is set before the base Init and the price refresh read it. The heart
    /// sprite is picked by the enum value as an index, so m_hearts needs an entry for every heart
    /// type that is used.
    /// </summary>
    public void Init(Sprite icon, bool isWithPrice, int coinCount, PurchaseProductType productType, PurchaseHeartType heartType)
    {
        PurchaseProductType = productType;
        Init(null, icon, isWithPrice);
        CoinCount = coinCount;
        m_heartImage.overrideSprite = m_hearts[(int)heartType];
    }

    public override void Buy()
    {
        base.Buy();
        SingletonGameObjectManual<PurchaseManager>.Instance.BuyProduct(PurchaseProductType);
    }

    protected override void Awake()
    {
        base.Awake();
        UpdatePrice();
        // The price is read once here. It is read again when the processor reports it is
        // initialized, in case the store prices were not ready in Awake.
        SingletonManual<MainManager>.Instance.PurchaseProcessor.EventManagerInitialized += OnPurchaseManagerInited;
        SingletonManual<MainManager>.Instance.PurchaseProcessor.EventProductPurchased += OnProductPurchased;
    }

   

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SingletonManual<MainManager>.Instance.PurchaseProcessor.EventProductPurchased -= OnProductPurchased;
        SingletonManual<MainManager>.Instance.PurchaseProcessor.EventManagerInitialized -= OnPurchaseManagerInited;
    }

    protected override void Reset()
    {
        base.Reset();
        m_countText = null;
        m_heartImage = null;
        m_hearts = new Sprite[0];
    }

    protected void OnProductPurchased(PurchaseProductType type)
    {
        // Every coin pack receives every purchase, so this filter keeps one purchase from raising
        // the event on every entry.
        if(type != PurchaseProductType)
        {
            return;
        }
        EventInappBought.SafeInvoke();
    }

    private void OnPurchaseManagerInited()
    {
        UpdatePrice();
    }
}
