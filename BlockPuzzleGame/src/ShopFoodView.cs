/*
 * Runs the food shop screen. Init reads the shop balance and the animal's stock. It creates a
 * sellable item for each offered food, in the buy or special scroll list, and a consumable item
 * for each food the animal has, either in the owned list or on one of three plates. Tapping any
 * item goes to OnItemSelected, which shows the buy button for sellable items or moves owned items
 * between the list and the plates. Buying adds or moves the owned copy and flies the icon toward
 * it. Init loads the food balance and subscribes each item, and DeInit detaches the item handlers
 * and unloads the food balance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class ShopFoodView : MonoBehaviour
{
    public event Action EventShopViewInited;
    public event Action EventItemsRevealed;
    public event Action EventFoodViewClosed;

    public List<FoodShopItem> OwnItems { get { return m_ownItems; } }

    /// <summary>
    /// Owned items that are not on a plate. Items move between this list and m_selectedItems, so an
    /// owned item is in one or the other.
    /// </summary>
    private readonly List<FoodShopItem> m_ownItems = new List<FoodShopItem>();
    private readonly List<FoodShopItem> m_buyItems = new List<FoodShopItem>();
    private readonly List<FoodShopItem> m_specialItems = new List<FoodShopItem>();
    /// <summary>
    /// Plate slots 0 to 2, matching GetPlateTransform. A null entry means an empty plate.
    /// </summary>
    private readonly FoodShopItem[] m_selectedItems = new FoodShopItem[3];
    /// <summary>
    /// Flying buy animations still running, kept so OnDisable can destroy them.
    /// </summary>
    private readonly List<ShopItemAnimation> m_shopAnims = new List<ShopItemAnimation>();

    [SerializeField]
    private ScrollRect m_ownRoot;
    [SerializeField]
    private ScrollRect m_buyRoot;
    [SerializeField]
    private ScrollRect m_specialRoot;
    [SerializeField]
    private Transform m_firstPlate;
    [SerializeField]
    private Transform m_secondPlate;
    [SerializeField]
    private Transform m_thirdPlate;
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private AudioClip m_buySound;
    [SerializeField]
    private Text m_buyText;
    [SerializeField]
    private Button m_feedButton;
    [SerializeField]
    private FoodShopItem m_shopItemPrototype;
    [SerializeField]
    private ShopItemAnimation m_itemAnimation;
    private Camera m_camera;
    private FoodShopItem m_selectedShopItem;
    /// <summary>
    /// A newly created owned item whose icon stays hidden while its buy animation flies toward it.
    /// Only one is tracked at a time.
    /// </summary>
    private FoodShopItem m_flyingShopItem;

    public void Init(Camera cam)
    {
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadFoods();
        m_camera = cam;
        // Removes items and plate slots left from an earlier Init so stale items are not treated
        // as still listed or on a plate.
        for (int i = 0; i < m_selectedItems.Length; ++i)
        {
            if (m_selectedItems[i] != null)
            {
                Destroy(m_selectedItems[i].gameObject);
            }
            m_selectedItems[i] = null;
        }
        foreach (FoodShopItem oldItem in m_ownItems.Concat(m_buyItems).Concat(m_specialItems))
        {
            if (oldItem != null)
            {
                Destroy(oldItem.gameObject);
            }
        }
        m_ownItems.Clear();
        m_buyItems.Clear();
        m_specialItems.Clear();
        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        FoodShopItemInfo[] shopInfos = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Foods;
        foreach (FoodShopItemInfo info in shopInfos)
        {
            // One food can produce two items: a sellable one in the buy or special list and, when
            // the animal has any of it, a consumable one in the owned list or on a plate.
            int count = animalInfo[info.FoodType];
            bool isSelected = false;
            if (count > 0)
            {
                isSelected = SingletonManual<MainManager>.Instance.AnimalInfo.IsFoodSelected(info.FoodType);
            }
            FoodItemInfoBalance foodBalance = SingletonGameObjectManual<BalanceManager>.Instance.FoodBalance;
            int unlockLevel = foodBalance.GetUnlockLevel(info.FoodType);
            Transform parent = info.IsSpecial ? m_specialRoot.transform : m_buyRoot.transform;
            bool isSpecInited = true;
            // A food that depends on a share is only offered for sale while that share is active.
            // The animal's owned stock of it is still shown below.
            if (foodBalance.IsSharesDependent(info.FoodType))
            {
                string shareId = foodBalance.GetSharesDependency(info.FoodType);
                isSpecInited = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.IsSharesActive(shareId);
            }
            if (isSpecInited)
            {
                FoodShopItem shopItem = CreateShopItem(parent);
                shopItem.InitSellable(info.Icon, info.Price, info.FoodType, unlockLevel);
                if (info.IsSpecial)
                {
                    m_specialItems.Add(shopItem);
                }
                else
                {
                    m_buyItems.Add(shopItem);
                }
            }
            if (count > 0)
            {
                Transform plate;
                int selectedIndex = 0;
                if (isSelected)
                {
                    // The plate comes from the stored order. A value outside 0 to 2 makes
                    // GetPlateTransform throw.
                    selectedIndex = animalInfo.GetSelectedFoodOrder(info.FoodType);
                    plate = GetPlateTransform(selectedIndex);
                }
                else
                {
                    plate = m_ownRoot.transform;
                }
                FoodShopItem shopItem = CreateShopItem(plate);
                shopItem.InitConsumable(info.Icon, count, info.FoodType);
                if (isSelected)
                {
                    m_selectedItems[selectedIndex] = shopItem;
                    shopItem.transform.AsRect().anchoredPosition = Vector2.zero;
                }
                else
                {
                    m_ownItems.Add(shopItem);
                }
            }
        }
        // Each pass finds the owned item whose stored order equals i and moves it to the end. The
        // list ends up in ascending order. For example, items with orders 2, 0 and 1 end as 0, 1,
        // 2. Items whose order is not below Count stay in front.
        for (int i = 0; i < m_ownItems.Count; ++i)
        {
            foreach (FoodShopItem item in m_ownItems)
            {
                int order = animalInfo.GetFoodOrder(item.ItemType);
                if (order == i)
                {
                    item.transform.SetAsLastSibling();
                    break;
                }
            }
        }
        OnOwnListCountUpdated();
        OnBuyListCountUpdated();
        OnSpecialListCountUpdated();
        OnSelectedListCountUpdated();
        EventShopViewInited.SafeInvoke();
    }

    public void DeInit()
    {
        foreach (FoodShopItem shopItem in m_selectedItems)
        {
            if (shopItem != null)
            {
                shopItem.EventItemSelected -= OnItemSelected;
            }
        }
        foreach (FoodShopItem shopItem in m_buyItems)
        {
            shopItem.EventItemSelected -= OnItemSelected;
        }
        foreach (FoodShopItem shopItem in m_specialItems)
        {
            shopItem.EventItemSelected -= OnItemSelected;
        }
        foreach (FoodShopItem shopItem in m_ownItems)
        {
            shopItem.EventItemSelected -= OnItemSelected;
        }
        m_camera = null;
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadFood();
    }

    public void UpdateCount()
    {
        FoodShopItemInfo[] shopInfos = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Foods;
        for (int i = 0; i < shopInfos.Length; ++i)
        {
            FoodShopItemInfo info = shopInfos[i];

            // Skips food types already shown as owned, either in the list or on a plate, so only
            // newly owned types get an item; types with a zero count are skipped.
            bool isContinue = m_ownItems.Any(t => t.ItemType == info.FoodType);
            if (isContinue)
            {
                continue;
            }
            isContinue = m_selectedItems.Any(t => t != null && t.ItemType == info.FoodType);
            if (isContinue)
            {
                continue;
            }

            int count = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[info.FoodType];
            if (count <= 0)
            {
                continue;
            }
            FoodShopItem shopItem = CreateShopItem(m_ownRoot.transform);
            shopItem.InitConsumable(info.Icon, count, info.FoodType);
            m_ownItems.Add(shopItem);
        }
    }

    /// <summary>
    /// The templates are hidden so that only the clones show. CreateShopItem turns its clones on.
    /// The listeners added here are removed in OnDestroy.
    /// </summary>
    protected void Awake()
    {
        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        m_feedButton.onClick.AddListener(OnFeedButtonClicked);
        m_buyRoot.onValueChanged.AddListener(OnBuyRootScrollValueChanged);
        m_specialRoot.onValueChanged.AddListener(OnSpecRootScrollValueChanged);
        m_ownRoot.onValueChanged.AddListener(OnOwnRootScrollValueChanged);

        m_shopItemPrototype.gameObject.SetActive(false);
        m_itemAnimation.gameObject.SetActive(false);
    }

    protected void Start()
    {
        // The first reveal check is delayed by a coroutine, and the init event is raised here as
        // well as at the end of each Init.
        StartCoroutine(CheckRevealedItems());
        EventShopViewInited.SafeInvoke();
    }

    protected void OnEnable()
    {
        // The buy button stays hidden until a sellable item is tapped. The feed button needs at
        // least one filled plate.
        m_buyButton.gameObject.SetActive(false);
        m_feedButton.interactable = m_selectedItems.Any(t => t != null);
        // Unsubscribed in OnDisable, so coin changes only update the buy button while the view is
        // enabled.
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;
        OnOwnListCountUpdated();
        OnBuyListCountUpdated();
        OnSpecialListCountUpdated();
        OnSelectedListCountUpdated();
    }

    protected void OnDisable()
    {
        // Destroyed animations never report that they finished. So the flying item's hidden icon
        // is restored here rather than in OnShopItemFlyingFinished, and the selection mark is
        // cleared.
        foreach (ShopItemAnimation it in m_shopAnims)
        {
            Destroy(it.gameObject);
        }
        m_shopAnims.Clear();
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
            m_selectedShopItem = null;
        }
        if (m_flyingShopItem != null)
        {
            m_flyingShopItem.IsIconEnable = true;
            m_flyingShopItem = null;
        }
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
    }

    protected void OnDestroy()
    {
        m_itemAnimation.EventAnimationFinished -= OnShopItemFlyingFinished;

        m_ownRoot.onValueChanged.RemoveListener(OnOwnRootScrollValueChanged);
        m_specialRoot.onValueChanged.RemoveListener(OnSpecRootScrollValueChanged);
        m_buyRoot.onValueChanged.RemoveListener(OnBuyRootScrollValueChanged);
        m_feedButton.onClick.RemoveListener(OnFeedButtonClicked);
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
    }

    protected void Reset()
    {
        m_ownRoot = null;
        m_buyRoot = null;
        m_specialRoot = null;
        m_firstPlate = null;
        m_secondPlate = null;
        m_thirdPlate = null;
        m_buyButton = null;
        m_buySound = null;
        m_buyText = null;
        m_feedButton = null;
        m_shopItemPrototype = null;
        m_itemAnimation = null;
    }

    private FoodShopItem CreateShopItem(Transform parent)
    {
        // Clones are turned on because the template was turned off in Awake. Each clone is given
        // OnItemSelected, which DeInit removes again.
        FoodShopItem shopItem = Instantiate(m_shopItemPrototype, parent);
        shopItem.gameObject.SetActive(true);
        shopItem.EventItemSelected += OnItemSelected;
        shopItem.transform.AsRect().anchoredPosition = Vector2.zero;
        return shopItem;
    }

    private Transform GetPlateTransform(int index)
    {
        // Indices 0, 1 and 2 map to the three plates, the same size as m_selectedItems. Any other
        // index throws.
        switch (index)
        {
            case 0:
                {
                    return m_firstPlate;
                }
            case 1:
                {
                    return m_secondPlate;
                }
            case 2:
                {
                    return m_thirdPlate;
                }
            default:
                {
                    throw new Exception("Try get plate transform with index out of range '" + index + "'");
                }
        }
    }

    /// <summary>
    /// Returns the item's plate slot, or -1 if the item is not on a plate.
    /// </summary>
    private int GetSelectedIndex(FoodShopItem shopItem)
    {
        for (int i = 0; i < m_selectedItems.Length; ++i)
        {
            if (m_selectedItems[i] == shopItem)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first empty plate slot, or -1 if all three plates are full.
    /// </summary>
    private int GetSelectedNullIndex()
    {
        for (int i = 0; i < m_selectedItems.Length; ++i)
        {
            if (m_selectedItems[i] == null)
            {
                return i;
            }
        }
        return -1;
    }

    private FoodShopItem GetOwnItem(FoodType foodType)
    {
        // Looks in the owned list first, then on the plates. First throws
        // InvalidOperationException if neither has the type, so callers must only pass a type the
        // animal already owns.
        FoodShopItem item = m_ownItems.FirstOrDefault(t => t.ItemType == foodType);
        if (item != null)
        {
            return item;
        }
        return m_selectedItems.First(t => t != null && t.ItemType == foodType);
    }

    private void PlaceShopItemToSelected(FoodShopItem item, int index)
    {
        // The caller must pass an empty slot. The item leaves the owned list and is centred on its
        // plate, and filling a plate enables the feed button.
        item.UpdateCountPosition(true);
        m_ownItems.Remove(item);
        m_selectedItems[index] = item;
        m_feedButton.interactable = true;
        Transform plate = GetPlateTransform(index);
        item.transform.SetParent(plate);
        item.transform.AsRect().anchoredPosition = Vector2.zero;
    }

    private void ActivateBuyAnimation(RectTransform dest)
    {
        ShopItemAnimation anim = Instantiate(m_itemAnimation, transform);
        anim.EventAnimationFinished += OnShopItemFlyingFinished;
        m_shopAnims.Add(anim);
        RectTransform parent = transform.AsRect();
        // The source icon and the destination are both converted from world to screen to local
        // points of this view's rect through m_camera. This lets the animation, which is parented
        // here, move between them. It needs m_camera from Init and a selected item.
        Vector2 screenPos = m_selectedShopItem.IconTransform.GetUnanchoredPosition();
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(m_camera, screenPos);
        Vector2 from = new Vector2();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, pos, m_camera, out from);
        screenPos = dest.GetUnanchoredPosition();
        pos = RectTransformUtility.WorldToScreenPoint(m_camera, screenPos);
        Vector2 to = new Vector2();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, pos, m_camera, out to);
        anim.Init(from, to, m_selectedShopItem.Sprite);
    }

    private IEnumerator CheckRevealedItems()
    {
        // Waits two frames before the first reveal check, so it uses positions after the view's
        // first frames rather than at Start.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        CheckRevealedItems(m_buyRoot, m_buyItems);
        CheckRevealedItems(m_specialRoot, m_specialItems);
    }

    private void CheckRevealedItems(ScrollRect scrollRect, List<FoodShopItem> items)
    {
        RectTransform rect = scrollRect.transform.AsRect();
        // An item counts as visible when the scroll offset plus its own x lies strictly between 0
        // and this view's width. For example, with a width of 800 and a scroll of -300, an item at
        // 500 gives 200 and is revealed, while an item at 1200 gives 900 and is skipped.
        float scrollPos = rect.anchoredPosition.x;
        RectTransform parent = transform.AsRect();
        float parentWidth = parent.rect.width;

        bool isEnable = false;
        foreach (FoodShopItem item in items)
        {
            // Only items that still need unlocking are checked. Every check calls OnItemRevealed
            // on each one in range and raises EventItemsRevealed once if there were any.
            if (!item.IsNeedUnlock)
            {
                continue;
            }
            RectTransform itemRect = item.transform.AsRect();
            float realPos = scrollPos + itemRect.anchoredPosition.x;
            if (realPos <= 0 || realPos >= parentWidth)
            {
                continue;
            }
            item.OnItemRevealed();
            isEnable = true;
        }
        if (isEnable)
        {
            EventItemsRevealed.SafeInvoke();
        }
    }

    private void OnItemSelected(ShopItem item)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }
        FoodShopItem shopItem = (FoodShopItem)item;
        m_selectedShopItem = shopItem;
        // An item counts as sellable only by being in the buy or special list. Owned copies of the
        // same food are separate items.
        bool isSellable = m_buyItems.Contains(shopItem) || m_specialItems.Contains(shopItem);
        if (isSellable)
        {
            m_selectedShopItem.MarkSelected();
            m_buyButton.gameObject.SetActive(true);
            // The buy button is enabled only when the coins cover the price. For example, 50 coins
            // against a price of 60 disables it. OnTamabuksCountChanged keeps this up to date.
            m_buyButton.interactable = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount >= shopItem.Price;
            m_buyText.text = m_selectedShopItem.PriceText;
        }
        else
        {
            m_buyButton.gameObject.SetActive(false);
            int selectedIndex = GetSelectedIndex(m_selectedShopItem);
            bool isSelected = selectedIndex != -1;
            // Tapping an item on a plate takes it off. It goes to the front of the owned list and
            // the list scrolls back to the start.
            if (isSelected)
            {
                m_selectedShopItem.Select();
                m_selectedShopItem.UpdateCountPosition(false);
                m_selectedItems[selectedIndex] = null;
                m_feedButton.interactable = m_selectedItems.Any(t => t != null);
                m_ownItems.Add(m_selectedShopItem);
                m_selectedShopItem.transform.SetParent(m_ownRoot.transform);
                m_selectedShopItem.transform.SetAsFirstSibling();
                m_ownRoot.horizontalNormalizedPosition = 0f;
            }
            else
            {
                int firstAvailableIndex = GetSelectedNullIndex();
                // When all three plates are full, a tapped owned item stays where it is.
                if (firstAvailableIndex != -1)
                {
                    m_selectedShopItem.Select();
                    PlaceShopItemToSelected(m_selectedShopItem, firstAvailableIndex);
                }
            }
            OnOwnListCountUpdated();
            OnSelectedListCountUpdated();
        }
    }

    private void OnBuyButtonClicked()
    {
        // A pending flying item of another food gets its icon back, because only one flying item
        // is tracked.
        if (m_flyingShopItem != null && m_flyingShopItem.ItemType != m_selectedShopItem.ItemType)
        {
            m_flyingShopItem.IsIconEnable = true;
            m_flyingShopItem = null;
        }
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
        // The count and plate state are read before Buy, so they describe the stock before this
        // purchase. A count of 0 means no owned item exists yet.
        int count = SingletonManual<MainManager>.Instance.AnimalInfo[m_selectedShopItem.ItemType];
        bool isSelected = SingletonManual<MainManager>.Instance.AnimalInfo.IsFoodSelected(m_selectedShopItem.ItemType);
        m_selectedShopItem.Buy();
        int firstAvailableIndex = GetSelectedNullIndex();
        bool isSelecting = firstAvailableIndex != -1;
        FoodShopItem shopItem;
        if (count == 0)
        {
            // A first purchase creates a consumable item with count 1. It goes on the first free
            // plate, or to the front of the owned list, and its icon stays hidden until the
            // animation lands.
            Transform plate = isSelecting ? GetPlateTransform(firstAvailableIndex) : m_ownRoot.transform;
            shopItem = CreateShopItem(plate);
            shopItem.InitConsumable(m_selectedShopItem.Sprite, 1, m_selectedShopItem.ItemType);
            shopItem.IsIconEnable = false;
            m_flyingShopItem = shopItem;
            if (isSelecting)
            {
                PlaceShopItemToSelected(shopItem, firstAvailableIndex);
            }
            else
            {
                shopItem.transform.SetAsFirstSibling();
                // Forces the layout so the new item has its position before the animation reads
                // it.
                Canvas.ForceUpdateCanvases();
                m_ownItems.Add(shopItem);
                OnOwnListCountUpdated();
            }
        }
        else
        {
            shopItem = GetOwnItem(m_selectedShopItem.ItemType);
            // A food that is already owned moves onto a free plate only if it is not already on
            // one. Otherwise its item is moved to the front of its parent.
            if (isSelecting && !isSelected)
            {
                PlaceShopItemToSelected(shopItem, firstAvailableIndex);
            }
            else
            {
                shopItem.transform.SetAsFirstSibling();
                Canvas.ForceUpdateCanvases();
            }
        }
      
        ActivateBuyAnimation(shopItem.IconTransform);
        // The profile is saved after every purchase, once the items have been rearranged.
        SingletonManual<Profile>.Instance.Save();
    }

    private void OnFeedButtonClicked()
    {
        EventFoodViewClosed.SafeInvoke();
    }

    private void OnOwnListCountUpdated()
    {
    }

    private void OnBuyListCountUpdated()
    {
    }

    private void OnSpecialListCountUpdated()
    {
    }

    private void OnSelectedListCountUpdated()
    {
    }

    private void OnBuyRootScrollValueChanged(Vector2 newPos)
    {
        CheckRevealedItems(m_buyRoot, m_buyItems);
    }

    private void OnSpecRootScrollValueChanged(Vector2 newPos)
    {
        CheckRevealedItems(m_specialRoot, m_specialItems);
    }

    private void OnOwnRootScrollValueChanged(Vector2 newPos)
    {
    }

    private void OnTamabuksCountChanged(int newValue)
    {
        // Only a sellable selection has a price to compare, so the buy button is left alone for
        // owned items.
        if (m_selectedShopItem != null && m_selectedShopItem.IsSellable)
        {
            m_buyButton.interactable = newValue >= m_selectedShopItem.Price;
        }
    }

    /// <summary>
    /// Called when an animation lands. It stops tracking the animation and shows the flying item's
    /// icon again.
    /// </summary>
    private void OnShopItemFlyingFinished(ShopItemAnimation itemAnim)
    {
        m_shopAnims.Remove(itemAnim);
        itemAnim.EventAnimationFinished -= OnShopItemFlyingFinished;
        if (m_flyingShopItem != null)
        {
            m_flyingShopItem.IsIconEnable = true;
            m_flyingShopItem = null;
        }
    }
}
