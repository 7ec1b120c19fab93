/*
 * Builds the shop's item lists from the tables in BalanceManager.ShopBalance and routes item
 * selection and purchase events through one shared selection, m_selectedShopItem. Init creates
 * copies of the hidden prototypes under their root transforms and subscribes to each copy's
 * events. DeInit undoes this and unloads the tables, so calling Init twice without DeInit in
 * between adds a second set of items. Bones and extra items are checked against
 * AccountInfo.TamabuksCount through one shared buy button. Coin items open the ShopElbi panel
 * instead, and its buy event is forwarded to the selected item. A wait overlay is shown while the
 * purchase processor reports a purchase in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinView : MonoBehaviour
{
    /// <summary>
    /// Происходит при обновлении числа предметов в инвентаре.
    /// </summary>
    public Action EventFoodUpdated;

    /// <summary>
    /// Происходит при обновлении числа предметов в инвентаре.
    /// </summary>
    public Action EventClothUpdated;

    [SerializeField]
    private Transform m_coinsRoot;
    [SerializeField]
    private Transform m_coinsSpecialRoot;
    [SerializeField]
    private Transform m_bonesRoot;
    [SerializeField]
    private Transform m_extraRoot;
    [SerializeField]
    private Button m_boneBuyButton;
    [SerializeField]
    private AudioClip m_buySound;
    [SerializeField]
    private Text m_boneBuyText;

    [SerializeField]
    private WaitView m_waitView;

    [SerializeField]
    private ShopElbi m_elbiView;
    [SerializeField]
    private TamabonesShopItem m_bonesItemPrototype;
    [SerializeField]
    private CoinsShopItem m_coinsItemPrototype;
    [SerializeField]
    private ExtraShopItem m_extraItemPrototype;
    [SerializeField]
    private GameObject m_emptyItemPrototype;

    /// <summary>
    /// These lists hold the instances Init created; DeInit detaches and destroys whatever is still
    /// in them.
    /// </summary>
    private readonly List<TamabonesShopItem> m_bonesList = new List<TamabonesShopItem>();
    private readonly List<CoinsShopItem> m_coinsList = new List<CoinsShopItem>();
    private readonly List<ExtraShopItem> m_extrasList = new List<ExtraShopItem>();
    /// <summary>
    /// Package items reuse the extra prototype and root but are kept apart. This way OnEnable
    /// refreshes only them, and DeInit detaches OnPackageInappBought instead of OnExtraItemBought.
    /// </summary>
    private readonly List<ExtraShopItem> m_packageList = new List<ExtraShopItem>();

    /// <summary>
    /// The single item marked selected across all lists. It is null before the first selection,
    /// after OnDisable, and after an extra item runs out. The buy handlers cast it to the type they
    /// expect.
    /// </summary>
    private ShopItem m_selectedShopItem;

    public void Init()
    {
        // The tables must be loaded before the loops below read them; DeInit unloads them in the
        // reverse order.
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadBones();
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadCoins();
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadExtras();

        foreach (var bonesItemInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Bones)
        {
            var parent = m_bonesRoot;
            // Instantiate copies the prototype's inactive state set in Awake, so each copy is
            // activated explicitly.
            var item = Instantiate(m_bonesItemPrototype, parent);
            item.gameObject.SetActive(true);
            item.Init(bonesItemInfo.Icon, true, bonesItemInfo.Price, bonesItemInfo.BonesCount);
            item.EventItemSelected += OnTamabonesItemSelected;
            m_bonesList.Add(item);
        }

        foreach (var bonesItemInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Coin)
        {
            // Coin entries flagged IsSpecial are parented to a separate root from ordinary coin
            // entries.
            var parent = bonesItemInfo.IsSpecial ? m_coinsSpecialRoot : m_coinsRoot;
            var item = Instantiate(m_coinsItemPrototype, parent);
            item.gameObject.SetActive(true);

            // The count shown is looked up by purchase product type, not read from the table
            // entry.
            var count = SingletonGameObjectManual<BalanceManager>.Instance
                .ShopBalance.GetInappItemCount(bonesItemInfo.PurchaseProductType);
            item.Init(bonesItemInfo.Icon, true, count,
                bonesItemInfo.PurchaseProductType, bonesItemInfo.PurchaseHeartType);
            item.EventItemSelected += OnCoinsItemSelected;
            // Coin items also raise EventInappBought, which plays the buy sound and saves the
            // profile.
            item.EventInappBought += OnInAppBought;
            m_coinsList.Add(item);
        }

        foreach (var extraInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Extras)
        {
            //подарок
            if (extraInfo.ExtraItemType == ExtraItemType.Gift &&
                WelmeTix.SingletonManual<Profile>.Instance.AnimalInfoSettings.IsThisNewPlayer())
            {
                continue;
            }
            var item = Instantiate(m_extraItemPrototype, m_extraRoot);
            item.gameObject.SetActive(true);
            item.Init(extraInfo.Icon, extraInfo.Price, extraInfo.ExtraItemType);
            item.EventItemBought += OnExtraItemBought;
            item.EventItemSelected += OnExtraItemSelected;
            // Availability is evaluated once here; afterwards OnEnable refreshes only package
            // items.
            item.UpdateAvailability();
            m_extrasList.Add(item);
        }

        foreach (var extraInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Packages)
        {
            // Packages whose product maps to ExtraItemType.ClothPack are skipped. The rest use the
            // Init overload without a price, and their purchases go to OnPackageInappBought.
            if (extraInfo.PurchaseProductType.ToExtraItemType() == ExtraItemType.ClothPack)
            {
                continue;
            }

            var item = Instantiate(m_extraItemPrototype, m_extraRoot);
            item.gameObject.SetActive(true);
            item.Init(extraInfo.Icon, extraInfo.PurchaseProductType.ToExtraItemType());
            item.EventItemBought += OnPackageInappBought;
            item.EventItemSelected += OnExtraItemSelected;
            item.UpdateAvailability();
            m_packageList.Add(item);
        }
    }

    /// <summary>
    /// Unsubscribes, destroys and forgets every listed item, then unloads the balance tables Init
    /// loaded.
    /// </summary>
    public void DeInit()
    {
        // Handlers are detached before Destroy because Unity destroys the object only at the end
        // of the frame, and an event raised before then would still reach this view.
        foreach (var extraShopItem in m_packageList)
        {
            extraShopItem.EventItemSelected -= OnExtraItemSelected;
            extraShopItem.EventItemBought -= OnPackageInappBought;
            Destroy(extraShopItem.gameObject);
        }
        m_packageList.Clear();

        foreach (var extraShopItem in m_extrasList)
        {
            extraShopItem.EventItemSelected -= OnExtraItemSelected;
            extraShopItem.EventItemBought -= OnExtraItemBought;
            Destroy(extraShopItem.gameObject);
        }
        m_extrasList.Clear();
        foreach (var shopItem in m_coinsList)
        {
            shopItem.EventInappBought -= OnInAppBought;
            shopItem.EventItemSelected -= OnCoinsItemSelected;
            Destroy(shopItem.gameObject);
        }
        m_coinsList.Clear();
        foreach (var shopItem in m_bonesList)
        {
            shopItem.EventItemSelected -= OnTamabonesItemSelected;
            Destroy(shopItem.gameObject);
        }
        m_bonesList.Clear();

        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadExtras();
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadCoins();
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadBones();
    }

    protected void Awake()
    {
        // Added once here and removed in OnDestroy, so the listener survives enable and disable
        // cycles.
        m_boneBuyButton.onClick.AddListener(OnBoneBuyButtonClicked);

        m_elbiView.gameObject.SetActive(false);
        m_elbiView.EventBought += OnElbiViewBought;
        m_elbiView.EventClosed += OnElbiViewClosed;

        m_waitView.gameObject.SetActive(false);
        m_waitView.EventTimeout += OnWaitViewTimeout;

        m_bonesItemPrototype.gameObject.SetActive(false);
        m_coinsItemPrototype.gameObject.SetActive(false);
        m_extraItemPrototype.gameObject.SetActive(false);
        m_emptyItemPrototype.gameObject.SetActive(false);
    }

    protected void OnDestroy()
    {
        m_waitView.EventTimeout -= OnWaitViewTimeout;

        m_elbiView.EventClosed -= OnElbiViewClosed;
        m_elbiView.EventBought -= OnElbiViewBought;

        m_boneBuyButton.onClick.RemoveListener(OnBoneBuyButtonClicked);
    }

    protected void OnEnable()
    {
        // Balance and purchase-progress subscriptions last only while the view is enabled, so the
        // buy button and wait overlay are not updated while it is hidden.
        WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;
        // The shared button starts hidden each time the view opens; only selecting a bones item
        // shows it.
        m_boneBuyButton.gameObject.SetActive(false);
        // Package availability is re-evaluated each time the shop is shown.
        m_packageList.ForEach(t => t.UpdateAvailability());
        WelmeTix.SingletonManual<MainManager>.Instance.PurchaseProcessor.EventPurchaseInProgressChanged += OnPurchaseInProgressChanged;
    }

    protected void OnDisable()
    {
        // Clearing the selection means reopening the shop starts with nothing marked.
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
            m_selectedShopItem = null;
        }

        WelmeTix.SingletonManual<MainManager>.Instance.PurchaseProcessor.EventPurchaseInProgressChanged -= OnPurchaseInProgressChanged;
        WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
    }

    /// <summary>
    /// Unity calls this when the component is reset in the editor; it clears the serialized
    /// references.
    /// </summary>
    protected void Reset()
    {
        m_bonesRoot = null;
        m_coinsRoot = null;
        m_coinsSpecialRoot = null;
        m_extraRoot = null;
        m_boneBuyButton = null;
        m_buySound = null;
        m_boneBuyText = null;
        m_waitView = null;
        m_bonesItemPrototype = null;
        m_coinsItemPrototype = null;
        m_extraItemPrototype = null;
        m_emptyItemPrototype = null;
    }

    /// <summary>
    /// Re-checks the shared button against the new balance for whichever kind of item is selected.
    /// With a coins item or no selection, the button is left unchanged. Example: a bones item
    /// priced 50 disables the button at a balance of 49 and enables it at 50. An extra item must
    /// also still be IsItemAvailable.
    /// </summary>
    private void OnTamabuksCountChanged(int newValue)
    {
        var bonesItem = m_selectedShopItem as TamabonesShopItem;
        if (bonesItem != null)
        {
            m_boneBuyButton.interactable = newValue >= bonesItem.Price;
        }

        var extraItem = m_selectedShopItem as ExtraShopItem;
        if (extraItem != null)
        {
            m_boneBuyButton.interactable = extraItem.IsItemAvailable && !(newValue < extraItem.Price);
        }
    }

    /// <summary>
    /// Moves the selection marker and shows the price on the shared button. The button is enabled
    /// only when the current balance covers the price, matching what OnTamabuksCountChanged would
    /// set.
    /// </summary>
    private void OnTamabonesItemSelected(ShopItem item)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }

        var selectedItem = (TamabonesShopItem)item;
        m_boneBuyText.text = selectedItem.Price.ToString();

        m_selectedShopItem = item;
        m_selectedShopItem.MarkSelected();
        m_boneBuyButton.gameObject.SetActive(true);
        m_boneBuyButton.interactable =
            selectedItem.Price <= WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount;
    }

    /// <summary>
    /// Coin items are not bought with the balance, so the shared button is hidden and the ShopElbi
    /// panel is shown with the item's price text instead.
    /// </summary>
    private void OnCoinsItemSelected(ShopItem item)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }

        var selectedItem = (CoinsShopItem)item;

        m_selectedShopItem = item;
        m_selectedShopItem.MarkSelected();

        m_elbiView.Price = selectedItem.PriceText;
        // While another purchase is in progress, the panel's buy button is disabled whatever
        // IsCanBuyProduct would return.
        if (SingletonGameObjectManual<PurchaseManager>.Instance.IsPurchaseInProgress)
        {
            m_elbiView.IsBuyable = false;
        }
        else
        {
            var canBuy = SingletonGameObjectManual<PurchaseManager>.Instance.IsCanBuyProduct(
                selectedItem.PurchaseProductType);
            m_elbiView.IsBuyable = canBuy;
        }

        m_elbiView.gameObject.SetActive(true);

        m_boneBuyButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the price text but hides the shared button. The item's own Select is called in
    /// addition to MarkSelected.
    /// </summary>
    private void OnExtraItemSelected(ShopItem item)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }

        var selectedItem = (ExtraShopItem)item;
        m_boneBuyText.text = selectedItem.Price.ToString();

        m_selectedShopItem = item;
        m_selectedShopItem.MarkSelected();
        m_selectedShopItem.Select();
        m_boneBuyButton.gameObject.SetActive(false);
    }

    private void OnInAppBought()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
        WelmeTix.SingletonManual<Profile>.Instance.Save();
    }

    /// <summary>
    /// Runs the common in-app handling, then the availability check on the current selection, then
    /// tells listeners that food and cloth may have changed.
    /// </summary>
    private void OnPackageInappBought()
    {
        OnInAppBought();
        OnExtraItemBought();
        EventFoodUpdated.SafeInvoke();
        EventClothUpdated.SafeInvoke();
    }

    /// <summary>
    /// The button is visible only after OnTamabonesItemSelected, and every other selection hides
    /// it, so the cast expects a bones item. The profile is saved after Buy.
    /// </summary>
    private void OnBoneBuyButtonClicked()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
        var item = (TamabonesShopItem)m_selectedShopItem;
        item.Buy();
        WelmeTix.SingletonManual<Profile>.Instance.Save();
    }

    /// <summary>
    /// The panel is shown only from OnCoinsItemSelected, so the selection is expected to be a coins
    /// item here.
    /// </summary>
    private void OnElbiViewBought()
    {
        var item = (CoinsShopItem)m_selectedShopItem;
        item.Buy();
    }

    /// <summary>
    /// The overlay follows the in-progress flag; OnWaitViewTimeout can also hide it before the flag
    /// clears.
    /// </summary>
    private void OnPurchaseInProgressChanged(bool newValue)
    {
        if (newValue)
        {
            m_waitView.gameObject.SetActive(true);
        }
        else
        {
            m_waitView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Once the selected extra item reports it is no longer available, it is detached from this
    /// view's handlers, removed from m_extrasList, marked unavailable and deselected, and the
    /// shared button is disabled.
    /// </summary>
    private void OnExtraItemBought()
    {
        var item = (ExtraShopItem)m_selectedShopItem;
        if (!item.IsAvailable())
        {
            item.EventItemBought -= OnExtraItemBought;
            item.EventItemSelected -= OnExtraItemSelected;
            m_extrasList.Remove(item);
            item.IsItemAvailable = false;
            m_selectedShopItem = null;
            m_boneBuyButton.interactable = false;
        }
    }

    private void OnElbiViewClosed()
    {
        m_elbiView.gameObject.SetActive(false);
    }

    private void OnWaitViewTimeout()
    {
        m_waitView.gameObject.SetActive(false);
    }
}
