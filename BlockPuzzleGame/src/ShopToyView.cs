/*
 * Runs a toy shop panel. Init builds one sellable entry per shop toy under the buy or special
 * root, plus a second, consumable entry for each owned toy, placed on one of three plates or in
 * the own list. Every entry reports clicks through EventItemSelected to OnItemSelected, which
 * either shows the buy and advertise buttons or moves an owned entry between a plate and the own
 * list. A purchase creates or moves the consumable entry and flies the icon towards it. The lists,
 * the plate slots, and the selected and flying entries are shared state; DeInit undoes Init's
 * subscriptions and toy loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class ShopToyView : MonoBehaviour
{
    public event Action OnItemsRevealed;

    public event Action EventToyViewClosed;

    /// <summary>
    /// Own, unplated consumable entries are parented directly to this scroll rect's transform.
    /// </summary>
    [SerializeField] private ScrollRect m_ownRoot;
    [SerializeField] private Transform m_buyRoot;
    [SerializeField] private Transform m_specialRoot;
    /// <summary>
    /// The three plates map to indexes 0, 1 and 2 of m_selectedItems through GetPlateTransform.
    /// </summary>
    [SerializeField] private Transform m_firstPlate;
    [SerializeField] private Transform m_secondPlate;
    [SerializeField] private Transform m_thirdPlate;
    /// <summary>
    /// Init re-parents this star under the advertised toy's sellable entry; OnEnable and OnAdsShown
    /// show it only while free toys remain.
    /// </summary>
    [SerializeField] private RectTransform m_advertiveStar;
    [SerializeField] private Button m_buyButton;
    [SerializeField] private AudioClip m_buySound;
    [SerializeField] private Text m_buyText;
    [SerializeField] private Button m_playButton;
    [SerializeField] private Button m_advertiseButton;
    [SerializeField] private ToyShopItem m_shopItemPrototype;
    [SerializeField] private ShopItemAnimation m_itemAnimation;

    private Camera m_camera;
    private readonly List<ToyShopItem> m_ownItems = new List<ToyShopItem>();
    private readonly List<ToyShopItem> m_buyItems = new List<ToyShopItem>();
    private readonly List<ToyShopItem> m_specialItems = new List<ToyShopItem>();
    /// <summary>
    /// Slot i holds the consumable entry on plate i, or null when that plate is empty; the play
    /// button is interactable only while some slot is non-null.
    /// </summary>
    private readonly ToyShopItem[] m_selectedItems = new ToyShopItem[3];
    private readonly List<ShopItemAnimation> m_shopAnims = new List<ShopItemAnimation>();
    private ToyShopItem m_selectedShopItem;
    /// <summary>
    /// Entry whose icon is hidden while a buy animation flies towards it; re-enabled when the
    /// animation finishes, the view is disabled, or another toy is bought.
    /// </summary>
    private ToyShopItem m_flyingShopItem;
    /// <summary>
    /// Only the sellable entry of this toy offers the advertise button.
    /// </summary>
    ToyType m_advertiseToyType;

    /// <summary>
    /// Must run before any purchase, since ActivateBuyAnimation converts positions through the
    /// camera stored here.
    /// </summary>
    public void Init(Camera cam)
    {
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadToys();
        m_camera = cam;
        for (var i = 0; i < m_selectedItems.Length; i++)
        {
            m_selectedItems[i] = null;
        }

        // May roll a new toy and rewrite the profile's free-toy settings when the stored pick is
        // from an earlier day.
        m_advertiseToyType = GetAdvertiseToy();
        var animalInfo = MainManager.Instance.AnimalInfo;
        foreach (var shopItemInfo in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Toys)
        {
            var count = animalInfo[shopItemInfo.ToyType];
            var isSelected = false;
            // Plate order is only asked for toys the player owns.
            if (count > 0)
            {
                isSelected = animalInfo.IsToySelected(shopItemInfo.ToyType);
            }

            var unlockLevel = SingletonGameObjectManual<BalanceManager>.Instance.ToyBalance.GetUnlockLevel(shopItemInfo.ToyType);
            var parent = shopItemInfo.IsSpecial ? m_specialRoot.transform : m_buyRoot;
            var newItem = CreateShopItem(parent);
            newItem.InitSellable(shopItemInfo.Icon, shopItemInfo.Count, shopItemInfo.Price,
                shopItemInfo.ToyType, unlockLevel);
            if (shopItemInfo.IsSpecial)
            {
                m_specialItems.Add(newItem);
            }
            else
            {
                m_buyItems.Add(newItem);
            }

            if (shopItemInfo.ToyType == m_advertiseToyType)
            {
                m_advertiveStar.SetParent(newItem.transform);
                m_advertiveStar.anchoredPosition = Vector2.zero;
            }
            
            // Unowned toys get only the sellable entry; owned ones go on to get a consumable entry
            // too.
            if (count <= 0)
            {
                continue;
            }

            Transform newParent;
            var newParentIndex = 0;
            if (isSelected)
            {
                // GetPlateTransform throws for an order outside 0 to 2, so the stored order must
                // fit the three plates.
                newParentIndex = animalInfo.GetSelectedToyOrder(shopItemInfo.ToyType);
                newParent = GetPlateTransform(newParentIndex);
            }
            else
            {
                newParent = m_ownRoot.transform;
            }

            newItem = CreateShopItem(newParent);
            newItem.InitConsumable(shopItemInfo.Icon, count, shopItemInfo.ToyType);
            if (isSelected)
            {
                m_selectedItems[newParentIndex] = newItem;
                ((RectTransform) newItem.transform).anchoredPosition = Vector2.zero;
            }
            else
            {
                m_ownItems.Add(newItem);
            }
        }
    }

    /// <summary>
    /// Entries are only unsubscribed here, not destroyed.
    /// </summary>
    public void DeInit()
    {
        foreach (var item in m_selectedItems)
        {
            if (item != null)
            {
                item.EventItemSelected -= OnItemSelected;
            }
        }

        foreach (var item in m_buyItems)
        {
            item.EventItemSelected -= OnItemSelected;
        }

        foreach (var item in m_specialItems)
        {
            item.EventItemSelected -= OnItemSelected;
        }

        foreach (var item in m_ownItems)
        {
            item.EventItemSelected -= OnItemSelected;
        }

        m_camera = null;
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadToys();
    }

    /// <summary>
    /// Adds own-list entries for toys that have neither an owned copy nor a plate copy. Toys
    /// already shown are skipped, so calling this twice adds no duplicates. A toy with count 0
    /// gets no entry.
    /// </summary>
    public void UpdateCount()
    {
        var animalInfo = MainManager.Instance.AnimalInfo;
        foreach (var info in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Toys)
        {
            if (m_ownItems.Any(t => t.ItemType == info.ToyType))
                continue;
            if (m_selectedItems.Any(t => t != null && t.ItemType == info.ToyType))
                continue;

            var count = animalInfo[info.ToyType];
            if (count <= 0)
                continue;
            var ownItem = CreateShopItem(m_ownRoot.transform);
            ownItem.InitConsumable(info.Icon, count, info.ToyType);

            m_ownItems.Add(ownItem);
        }
    }

    /// <summary>
    /// The prototypes are deactivated so only the clones made by CreateShopItem and
    /// ActivateBuyAnimation show up.
    /// </summary>
    protected void Awake()
    {
        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        m_playButton.onClick.AddListener(OnPlayButtonClicked);
        m_advertiseButton.onClick.AddListener(OnAdvertiseButtonClicked);
        m_ownRoot.onValueChanged.AddListener(OnOwnRootScrollValueChanged);
        m_shopItemPrototype.gameObject.SetActive(false);
        m_itemAnimation.gameObject.SetActive(false);
        m_advertiseButton.gameObject.SetActive(false);
    }

    protected void Start()
    {
        // CheckRevealedItems waits two end-of-frame yields before checking the buy and special
        // entries.
        StartCoroutine(CheckRevealedItems());
    }

    /// <summary>
    /// Buy and advertise buttons stay hidden until OnItemSelected picks a sellable entry.
    /// </summary>
    protected void OnEnable()
    {
        m_buyButton.gameObject.SetActive(false);
        m_advertiseButton.gameObject.SetActive(false);
        m_playButton.interactable = m_selectedItems.Any(t => t != null);
        // Paired with the unsubscribe in OnDisable so balance changes only update the buy button
        // while the view is active.
        MainManager.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;
        var newValue = Profile.Instance.ApplicationSettings.FreeToysLeft > 0;
        m_advertiveStar.gameObject.SetActive(newValue);
        OnOwnListCountUpdated();
    }

    /// <summary>
    /// Resets transient purchase state: in-flight animations are destroyed, and the hidden icon is
    /// re-enabled here, since those animations were just destroyed.
    /// </summary>
    protected void OnDisable()
    {
        foreach (var anim in m_shopAnims)
        {
            Destroy(anim.gameObject);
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

        MainManager.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
    }

    protected void OnDestroy()
    {
        m_itemAnimation.EventAnimationFinished -= OnShopItemFlyingFinished;
        m_ownRoot.onValueChanged.RemoveListener(OnOwnRootScrollValueChanged);
        m_advertiseButton.onClick.RemoveListener(OnAdvertiseButtonClicked);
        m_playButton.onClick.RemoveListener(OnPlayButtonClicked);
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, clearing every
    /// serialized reference.
    /// </summary>
    protected void Reset()
    {
        m_ownRoot = null;
        m_buyRoot = null;
        m_specialRoot = null;
        m_firstPlate = null;
        m_secondPlate = null;
        m_thirdPlate = null;
        m_advertiveStar = null;
        m_buyButton = null;
        m_buySound = null;
        m_buyText = null;
        m_playButton = null;
        m_advertiseButton = null;
        m_shopItemPrototype = null;
        m_itemAnimation = null;
    }

    /// <summary>
    /// The clone is activated because the prototype was deactivated in Awake; its selection handler
    /// is removed again in DeInit.
    /// </summary>
    private ToyShopItem CreateShopItem(Transform parent)
    {
        var shopItem = Instantiate(m_shopItemPrototype, parent);
        shopItem.gameObject.SetActive(true);
        shopItem.EventItemSelected += OnItemSelected;
        ((RectTransform) shopItem.transform).anchoredPosition = Vector2.zero;
        return shopItem;
    }

    /// <summary>
    /// Maps slot indexes to plates; any other index, such as 3 or -1, throws with the index in the
    /// message.
    /// </summary>
    private Transform GetPlateTransform(int index)
    {
        const string exceptionMessage = "Try get plate transform with index out of range '{0}'";
        switch (index)
        {
            case 0:
                return m_firstPlate;
            case 1:
                return m_secondPlate;
            case 2:
                return m_thirdPlate;
            default:
                throw new Exception(string.Format(exceptionMessage, index));
        }
    }

    /// <summary>
    /// Compares by reference; -1 means the entry is not on a plate.
    /// </summary>
    private int GetSelectedIndex(ToyShopItem shopItem)
    {
        for (var i = 0; i < m_selectedItems.Length; i++)
        {
            if (m_selectedItems[i] == shopItem)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Returns the lowest empty slot, so plates fill in the order 0, 1, 2; -1 when all three are
    /// taken.
    /// </summary>
    private int GetSelectedNullIndex()
    {
        for (var i = 0; i < m_selectedItems.Length; i++)
        {
            if (m_selectedItems[i] == null)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Looks in the own list first, then on the plates; First throws if the toy has neither, so the
    /// toy must already have a consumable entry.
    /// </summary>
    private ToyShopItem GetOwnItem(ToyType toyType)
    {
        var result = m_ownItems.FirstOrDefault(t => t.ItemType == toyType);
        if (result != null)
            return result;
        return m_selectedItems.First(t => t != null && t.ItemType == toyType);
    }

    /// <summary>
    /// Index must be a free slot from GetSelectedNullIndex. Removing from the own list does nothing
    /// for a freshly created entry that was never added.
    /// </summary>
    private void PlaceShopItemToSelected(ToyShopItem item, int index)
    {
        item.UpdateCountPosition(true);
        m_ownItems.Remove(item);
        m_selectedItems[index] = item;
        m_playButton.interactable = true;
        var parent = GetPlateTransform(index);
        item.transform.SetParent(parent);
        ((RectTransform) item.transform).anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Needs m_selectedShopItem set. Both the selected item's icon and the destination are taken
    /// from world space to screen through m_camera, then into this view's local rect, so the
    /// animation runs in one coordinate space.
    /// </summary>
    private void ActivateBuyAnimation(RectTransform dest)
    {
        var anim = Instantiate(m_itemAnimation, transform);
        anim.EventAnimationFinished += OnShopItemFlyingFinished;
        m_shopAnims.Add(anim);
        var canvasRect = (RectTransform) transform;
        Vector2 sourceLocalPos;
        var pos1 = m_selectedShopItem.IconTransform.GetUnanchoredPosition();
        var screen1 = RectTransformUtility.WorldToScreenPoint(m_camera, pos1);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screen1, m_camera, out sourceLocalPos);
        Vector2 destLocalPos;
        var pos2 = dest.GetUnanchoredPosition();
        var screen2 = RectTransformUtility.WorldToScreenPoint(m_camera, pos2);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screen2, m_camera, out destLocalPos);
        anim.Init(sourceLocalPos, destLocalPos, m_selectedShopItem.Sprite);
    }

    /// <summary>
    /// Position is x times the absolute width: with x 0.25 and width -800, pos is 200. The left
    /// arrow animates when pos is at least ArrowOffset, the right one when pos is at most 800 minus
    /// ArrowOffset.
    /// </summary>
    private void UpdateArrowsAnimations(Animator left, Animator right, float x, float width)
    {
        if (!left.gameObject.activeSelf)
            return;
        width = Mathf.Abs(width);
        var pos = x * width;
        left.SetBool(ShopPanel.ArrowAnimTriggerName, pos >= ShopPanel.ArrowOffset);
        right.SetBool(ShopPanel.ArrowAnimTriggerName, pos <= width - ShopPanel.ArrowOffset);
    }

    private IEnumerator CheckRevealedItems()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        CheckRevealedItems(m_buyItems);
        CheckRevealedItems(m_specialItems);
    }

    /// <summary>
    /// Reveals every entry that needs unlocking and raises OnItemsRevealed once per list with at
    /// least one, so it can fire twice per start.
    /// </summary>
    private void CheckRevealedItems(List<ToyShopItem> items)
    {
        var isNewItems = false;
        foreach (var item in items)
        {
            if (!item.IsNeedUnlock)
                continue;
            item.OnItemRevealed();
            isNewItems = true;
        }

        if (isNewItems)
            OnItemsRevealed.SafeInvoke();
    }

    /// <summary>
    /// Compares whole-day counts since DateTime.MinValue, so a stored time of 23:00 and a current
    /// time of 00:10 the next day count as a new day. Only then is a new index picked from the shop
    /// toys' counts, ordered by their position in ToyTypes; the pick, the current time and four
    /// free toys are saved. Otherwise the stored index is reused.
    /// </summary>
    private ToyType GetAdvertiseToy()
    {
        const int advertiseToysCount = 4;
        var randomIndex = Profile.Instance.ApplicationSettings.FreeToyRandomIndex;
        var randomDate = Profile.Instance.ApplicationSettings.FreeToyRandomDate;
        var curTime = DateTime.Now;
        if (Math.Floor((randomDate - DateTime.MinValue).TotalDays) <
            Math.Floor((curTime - DateTime.MinValue).TotalDays))
        {
            var counts = new List<int>();
            foreach (var item in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Toys
                .OrderBy(t => Array.IndexOf(SingletonGameObjectManual<BalanceManager>.Instance.ToyTypes, t.ToyType)))
            {
                counts.Add(item.Count);
            }

            var randomClass = new EquiprobableRandom();
            randomIndex = randomClass.PickEquiprobableReverseRandom(counts);
            Profile.Instance.ApplicationSettings.FreeToyRandomDate = curTime;
            Profile.Instance.ApplicationSettings.FreeToyRandomIndex = randomIndex;
            Profile.Instance.ApplicationSettings.FreeToysLeft = advertiseToysCount;
        }

        return SingletonGameObjectManual<BalanceManager>.Instance.ToyTypes[randomIndex];
    }

    private void OnBuyButtonClicked()
    {
        OnBuyButtonClicked(false);
    }

    /// <summary>
    /// Requires a selected sellable entry, which the buy and advertise buttons only appear after.
    /// </summary>
    private void OnBuyButtonClicked(bool isFree)
    {
        // Only one flying entry is tracked, so an earlier purchase of a different toy gets its
        // icon back at once.
        if (m_flyingShopItem != null && m_flyingShopItem.ItemType != m_selectedShopItem.ItemType)
        {
            m_flyingShopItem.IsIconEnable = true;
            m_flyingShopItem = null;
        }

        SoundController.Instance.PlaySound(m_buySound);
        // Read before Buy, so the branches below see the state from before this purchase.
        var oldCount = MainManager.Instance.AnimalInfo[m_selectedShopItem.ItemType];
        var oldIsSelect = MainManager.Instance.AnimalInfo.IsToySelected(m_selectedShopItem.ItemType);
        m_selectedShopItem.Buy(isFree);
        var emptySelectedItemIndex = GetSelectedNullIndex();
        var isEmptySelectedPlace = emptySelectedItemIndex != -1;
        ToyShopItem buyItem;
        // First copy of the toy: a new consumable entry goes to the lowest free plate or the front
        // of the own list, with its icon hidden until the flight ends.
        if (oldCount == 0)
        {
            var newParent = isEmptySelectedPlace
                ? GetPlateTransform(emptySelectedItemIndex)
                : m_ownRoot.transform;
            buyItem = CreateShopItem(newParent);
            buyItem.InitConsumable(m_selectedShopItem.Sprite, m_selectedShopItem.SellCount,
                m_selectedShopItem.ItemType);
            buyItem.IsIconEnable = false;
            m_flyingShopItem = buyItem;
            if (isEmptySelectedPlace)
            {
                PlaceShopItemToSelected(buyItem, emptySelectedItemIndex);
            }
            else
            {
                buyItem.transform.SetAsFirstSibling();
                // Forces the layout rebuild so ActivateBuyAnimation reads the entry's new
                // position.
                Canvas.ForceUpdateCanvases();
                m_ownItems.Add(buyItem);
                OnOwnListCountUpdated();
            }
        }
        else
        {
            // Already owned: the existing entry is reused and moves to a plate only if one is free
            // and it is not already plated. Its icon stays visible, since m_flyingShopItem is not
            // set here.
            buyItem = GetOwnItem(m_selectedShopItem.ItemType);
            if (isEmptySelectedPlace && !oldIsSelect)
            {
                PlaceShopItemToSelected(buyItem, emptySelectedItemIndex);
            }
            else
            {
                buyItem.transform.SetAsFirstSibling();
                Canvas.ForceUpdateCanvases();
            }
        }

        ActivateBuyAnimation(buyItem.IconTransform);
        // The profile is saved after every purchase, free ones included.
        Profile.Instance.Save();
    }

    private void OnOwnRootScrollValueChanged(Vector2 newPos)
    {
    }

    private void OnOwnListCountUpdated()
    {
    }

    private void OnPlayButtonClicked()
    {
        EventToyViewClosed.SafeInvoke();
    }

    private void OnAdvertiseButtonClicked()
    {
        UnityAdsController.ShowRewardedAd(OnAdsShown, null);
    }

    /// <summary>
    /// The free purchase runs before the counter drops; at zero, the advertise button and star are
    /// hidden.
    /// </summary>
    private void OnAdsShown()
    {
        OnBuyButtonClicked(true);
        Profile.Instance.ApplicationSettings.FreeToysLeft -= 1;
        var newValue = Profile.Instance.ApplicationSettings.FreeToysLeft > 0;
        m_advertiseButton.gameObject.SetActive(newValue);
        m_advertiveStar.gameObject.SetActive(newValue);
    }

    /// <summary>
    /// A sellable entry gets the buy button, which is enabled when the balance covers the price,
    /// and the advertise button when it is the advertised toy and free toys remain. A consumable
    /// entry swaps sides: from a plate it returns to the front of the own list, and the list
    /// scrolls to the start; from the list it takes the lowest free plate. With all plates full, it
    /// stays put.
    /// </summary>
    private void OnItemSelected(ShopItem item)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }

        var selected = (ToyShopItem) item;
        m_selectedShopItem = selected;
        var isShopItem = m_buyItems.Contains(selected) || m_specialItems.Contains(selected);
        if (isShopItem)
        {
            m_selectedShopItem.MarkSelected();
            m_buyButton.gameObject.SetActive(true);
            m_buyButton.interactable =
                MainManager.Instance.AccountInfo.TamabuksCount >= selected.Price;
            m_buyText.text = m_selectedShopItem.PriceText;
            var newState = selected.ItemType == m_advertiseToyType;
            newState &= Profile.Instance.ApplicationSettings.FreeToysLeft > 0;
            m_advertiseButton.gameObject.SetActive(newState);
        }
        else
        {
            m_buyButton.gameObject.SetActive(false);
            m_advertiseButton.gameObject.SetActive(false);
            var itemIndex = GetSelectedIndex(m_selectedShopItem);
            var isSelected = itemIndex != -1;
            if (isSelected)
            {
                m_selectedShopItem.Select();
                m_selectedShopItem.UpdateCountPosition(false);
                m_selectedItems[itemIndex] = null;
                m_playButton.interactable = m_selectedItems.Any(t => t != null);
                m_ownItems.Add(m_selectedShopItem);
                m_selectedShopItem.transform.SetParent(m_ownRoot.transform);
                m_selectedShopItem.transform.SetAsFirstSibling();
                m_ownRoot.horizontalNormalizedPosition = 0;
            }
            else
            {
                var emptyIndex = GetSelectedNullIndex();
                if (emptyIndex != -1)
                {
                    m_selectedShopItem.Select();
                    PlaceShopItemToSelected(m_selectedShopItem, emptyIndex);
                }
            }

            OnOwnListCountUpdated();
        }
    }

    /// <summary>
    /// Consumable selections are skipped, since only sellable entries show a buy button.
    /// </summary>
    private void OnTamabuksCountChanged(int newValue)
    {
        if (m_selectedShopItem != null && m_selectedShopItem.IsSellable)
        {
            m_buyButton.interactable = newValue >= m_selectedShopItem.Price;
        }
    }

    /// <summary>
    /// Re-enables the flying entry's icon when any animation finishes, then forgets that entry.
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
