/*
 * Drives the room decoration screen: four tabs pick a prop category, a scrollable strip of pooled
 * preview tiles shows that category's props, and buy and apply buttons act on the chosen tile.
 * SetUpView builds the tile pool and the per-category selection table, and it runs only when the
 * applyer reports its room bundle loaded, so tabs must not be used before that. A tab click
 * rebuilds m_categoryInfos, binds the front tiles to it and selects the profile's applied prop.
 * Tile clicks then go through OnPropButtonClicked, which picks the buttons to show and raises
 * EventCategoryIndexChanged. Scrolling reveals tiles whose pending level locks have come into
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoomDesignerView : MonoBehaviour
{
    /// <summary>
    /// Raised by the back button and by the Android back key.
    /// </summary>
    public event Action EventClosed;

    /// <summary>
    /// Carries the category and the chosen prop's own Index, not its list position. It is raised
    /// only when the selection moves to another list position, so clicking the selected tile again
    /// stays silent.
    /// </summary>
    public event Action<RoomPropCategory, int> EventCategoryIndexChanged;

    [SerializeField]
    private RoomDesignApplyer m_applyer;
    [SerializeField]
    private Button m_backButton;
    [SerializeField]
    private Text m_coinText;

    [SerializeField]
    private TabButton m_wallButton;
    [SerializeField]
    private TabButton m_windowButton;
    [SerializeField]
    private TabButton m_leftGroupButton;
    [SerializeField]
    private TabButton m_rightGroupButton;

    [SerializeField]
    private Animator m_wallExclaim;
    [SerializeField]
    private Animator m_windowExclaim;
    [SerializeField]
    private Animator m_leftGroupExclaim;
    [SerializeField]
    private Animator m_rightGroupExclaim;

    [SerializeField]
    private GameObject m_preview;
    [SerializeField]
    private ScrollRect m_previewScroll;
    [SerializeField]
    private GameObject m_previewBacklight;
    [SerializeField]
    private Animator m_leftScrollButton;
    [SerializeField]
    private Animator m_rightScrollButton;
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private Button m_applyButton;
    [SerializeField]
    private ScrollRect m_previewRoot;
    [SerializeField]
    private Text m_priceText;

    [SerializeField]
    private RoomPropPreview m_propPreviewPrototype;
    [SerializeField]
    private Sprite m_lockIcon;

    /// <summary>
    /// Null until the first tab click. SelectedCategory reads .Value, so it and every member built
    /// on it need a tab chosen first.
    /// </summary>
    private RoomPropCategory? m_selectedCategory;
    /// <summary>
    /// The current category's props in display order. Entry i is shown by m_propsPreviews[i], and
    /// SelectedListIndex is a position in this list.
    /// </summary>
    private readonly List<RoomPreviewInfo> m_categoryInfos = new List<RoomPreviewInfo>();
    /// <summary>
    /// Tile pool built in SetUpView. The active tiles form a run at the front, which
    /// CheckRevealedItems relies on when it stops at the first inactive one.
    /// </summary>
    private readonly List<RoomPropPreview> m_propsPreviews = new List<RoomPropPreview>();
    /// <summary>
    /// Remembered list position per category, kept across tab switches. SetUpView seeds each
    /// category with -1, meaning not yet resolved, and OnCategoryChanged replaces that with the
    /// list position of the profile's applied prop.
    /// </summary>
    private readonly Dictionary<RoomPropCategory, int> m_selectedListProps = new Dictionary<RoomPropCategory, int>();

    /// <summary>
    /// Stays true unless SetUpView finds that the room bundle must be loaded and its file does not
    /// exist. When false, only default props are listed and a lock tile follows them.
    /// </summary>
    private bool m_isRoomAssetBundleDownloaded = true;

    private RoomPropCategory SelectedCategory
    {
        get
        {
            return m_selectedCategory.Value;
        }
    }

    private int SelectedListIndex
    {
        get
        {
            return m_selectedListProps[SelectedCategory];
        }

        set
        {
            m_selectedListProps[SelectedCategory] = value;
        }
    }

    /// <summary>
    /// True when the prop at the selected list position is the one the profile stores as applied
    /// for this category. It compares prop indexes, not list positions.
    /// </summary>
    private bool IsSelectedIndexApplied
    {
        get
        {
            int selectedPropIndex = m_categoryInfos[SelectedListIndex].Index;
            int appliedPropIndex = Profile.Instance.RoomSettings.SelectedRoomProps[SelectedCategory];
            return appliedPropIndex == selectedPropIndex;
        }
    }

    private void Awake()
    {
        // Subscribed in Awake so that SetUpView runs whenever the applyer reports the room bundle
        // loaded; SetUpView builds the pool and the selection table.
        m_applyer.EventRoomBundleLoaded += OnRoomBundleLoaded;
    }

    private void Start()
    {
        m_previewRoot.onValueChanged.AddListener(OnScrollPreviewValueChanged);
        m_backButton.onClick.AddListener(OnBackButtonClicked);

        m_wallButton.onClick.AddListener(OnWallButtonClicked);
        m_windowButton.onClick.AddListener(OnWindowButtonClicked);
        m_leftGroupButton.onClick.AddListener(OnLeftGroupButtonClicked);
        m_rightGroupButton.onClick.AddListener(OnRightGroupButtonClicked);

        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        m_applyButton.onClick.AddListener(OnApplyButtonClicked);
        m_previewScroll.onValueChanged.AddListener(OnPreviewPositionChanged);

        // The preview strip, the arrows and the action buttons stay hidden until a tab is chosen;
        // ActivateButtons and OnPropButtonClicked show them again.
        m_preview.gameObject.SetActive(false);
        m_leftScrollButton.gameObject.SetActive(false);
        m_rightScrollButton.gameObject.SetActive(false);
        m_buyButton.gameObject.SetActive(false);
        m_applyButton.gameObject.SetActive(false);

        MainManager.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;
        // The label is set once here and then kept current by OnTamabuksCountChanged.
        m_coinText.text = MainManager.Instance.AccountInfo.TamabuksCount.ToString();

        AndroidBackButtonListener.Instance.AddListener(OnEscapeButtonPressed);
        // Defers the first reveal check to the end of the second frame instead of running it
        // during Start.
        StartCoroutine(CheckRevealedItemsEnum());
    }

    private void OnEnable()
    {
        // Each time the view is enabled, the tab exclamation markers are set from scratch to match
        // which categories have a new item.
        OnViewItemsRevealed(true);
    }

    private void OnDestroy()
    {
        AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);
        m_applyer.EventRoomBundleLoaded -= OnRoomBundleLoaded;
        MainManager.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
        m_applyButton.onClick.RemoveListener(OnApplyButtonClicked);
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
        m_rightGroupButton.onClick.RemoveListener(OnRightGroupButtonClicked);
        m_leftGroupButton.onClick.RemoveListener(OnLeftGroupButtonClicked);
        m_windowButton.onClick.RemoveListener(OnWindowButtonClicked);
        m_wallButton.onClick.RemoveListener(OnWallButtonClicked);
        m_backButton.onClick.RemoveListener(OnBackButtonClicked);
        m_previewScroll.onValueChanged.RemoveListener(OnPreviewPositionChanged);
        m_previewRoot.onValueChanged.RemoveListener(OnScrollPreviewValueChanged);

        // This view cloned the tiles, so it destroys them; the room props loaded in SetUpView are
        // unloaded afterwards.
        for (int i = 0; i < m_propsPreviews.Count; i++)
        {
            var prop = m_propsPreviews[i];
            if (prop != null)
            {
                Destroy(prop.gameObject);
            }
        }
        m_propsPreviews.Clear();
        BalanceManager.Instance.ShopBalance.UnloadRoomProps();
    }

    /// <summary>
    /// Runs when the component is reset in the Unity editor and clears every serialized reference.
    /// </summary>
    private void Reset()
    {
        m_applyer = null;
        m_backButton = null;
        m_coinText = null;

        m_wallButton = null;
        m_windowButton = null;
        m_leftGroupButton = null;
        m_rightGroupButton = null;

        m_wallExclaim = null;
        m_windowExclaim = null;
        m_leftGroupExclaim = null;
        m_rightGroupExclaim = null;

        m_preview = null;
        m_previewScroll = null;
        m_previewBacklight = null;
        m_leftScrollButton = null;
        m_rightScrollButton = null;
        m_buyButton = null;
        m_applyButton = null;
        m_previewRoot = null;
        m_priceText = null;

        m_propPreviewPrototype = null;
        m_lockIcon = null;
    }

    private void SetUpView()
    {
        if (ResourceManager.IsNeedLoadAssetBundleRoom())
        {
            // The flag is recomputed, from whether the bundle file exists, only when the bundle
            // has to be loaded; otherwise it keeps its initial true.
            m_isRoomAssetBundleDownloaded = !AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.Room);
        }

        BalanceManager.Instance.ShopBalance.LoadRoomProps(m_isRoomAssetBundleDownloaded);

        var infos = BalanceManager.Instance.ShopBalance.DefaultRoomProps;
        // Pool size is the largest default category (counting every default entry) plus either the
        // most available bundle props in one category or one lock tile. Example: defaults of 2
        // walls and 3 windows give 3. With at most 4 available bundle props per category the pool
        // holds 7 tiles; without the bundle it holds 4. That is never fewer than one category's
        // list plus its lock tile.
        int maxPropsCount = infos.Max(t =>
            infos.Count(j => j.PropCategory == t.PropCategory));

        if (m_isRoomAssetBundleDownloaded)
        {
            infos = BalanceManager.Instance.ShopBalance.RoomProps;
            maxPropsCount += FindMaxCategoryCount(infos);
        }
        else
        {
            maxPropsCount++;
        }

        for (int i = 0; i < maxPropsCount; i++)
        {
            // Each tile is parented under the scroll content, starts hidden and reports its clicks
            // to OnPropButtonClicked.
            RoomPropPreview preview = Instantiate(m_propPreviewPrototype, m_previewRoot.transform);
            preview.EventButtonClicked += OnPropButtonClicked;
            preview.gameObject.SetActive(false);
            m_propsPreviews.Add(preview);
        }

        var li = new List<RoomPreviewInfo>();
        // Marks all four categories as not yet resolved, so each category's first tab visit
        // selects the profile's applied prop.
        SetSelectedListIndexes(RoomPropCategory.Wall, li);
        SetSelectedListIndexes(RoomPropCategory.Window, li);
        SetSelectedListIndexes(RoomPropCategory.GroupLeft, li);
        SetSelectedListIndexes(RoomPropCategory.GroupRight, li);
    }

    /// <summary>
    /// For each entry, counts the available entries of its category and returns the largest count,
    /// so a category is counted once per entry it holds. An empty array gives 0.
    /// </summary>
    private int FindMaxCategoryCount(RoomPreviewInfo[] infos)
    {
        var maxCount = 0;
        foreach (var info in infos)
        {
            int count = 0;
            foreach (var subInfo in infos)
            {
                if (subInfo.PropCategory != info.PropCategory)
                {
                    continue;
                }

                if (!IsRoomPreviewInfoAvailable(subInfo))
                {
                    continue;
                }
                
                count++;                
            }

            if (count > maxCount)
            {
                maxCount = count;
            }
        }

        return maxCount;
    }

    private void ActivateButtons()
    {
        m_preview.gameObject.SetActive(true);

        // The arrows depend on the pool size, not on how many tiles the current category shows.
        bool isActivateButtons = m_propsPreviews.Count > 3;
        m_leftScrollButton.gameObject.SetActive(isActivateButtons);
        m_rightScrollButton.gameObject.SetActive(isActivateButtons);

        // Sets the arrow animation from the current scroll position right away; the argument is
        // not read.
        OnPreviewPositionChanged(Vector2.zero);
    }

    private void SetUpPreviewsForGroup(RoomPropCategory category, RoomPreviewInfo[] infos)
    {
        // Each available share-dependent prop is inserted at the front and the rest are appended,
        // so share props come first in reverse order. Example: A, B (share), C (share), D give C,
        // B, A, D. On the second call, for bundle props, their share props also go ahead of the
        // default ones.
        var categoryInfos = infos.Where(t => t.PropCategory == category);

        var balance = BalanceManager.Instance.RoomPropBalance;
        var sharesBalance = BalanceManager.Instance.SharesBalance;

        foreach (var info in categoryInfos)
        {
            if (balance.IsSharesDependent(info.PropCategory, info.Index))
            {
                string sharesName = balance.GetSharesDependency(info.PropCategory, info.Index);
                bool isShareActived = sharesBalance.IsSharesActive(sharesName);
                bool isBought = Profile.Instance.RoomSettings.BoughtRoomProps[category].Contains(info.Index);

                // A share-dependent prop is kept while its share is active or once it has been
                // bought, the same rule as IsRoomPreviewInfoAvailable.
                if (!isShareActived && !isBought)
                {
                    continue;
                }

                m_categoryInfos.Insert(0, info);
            }
            else
            {
                m_categoryInfos.Add(info);
            }
        }
    }

    private void UpdatePropPreviews(bool isExtra)
    {
        for (int i = 0; i < m_categoryInfos.Count; i++)
        {
            var info = m_categoryInfos[i];
            var preview = m_propsPreviews[i];

            // Tile i is bound to list entry i, which lets OnPropButtonClicked use a list position
            // as a tile index.
            preview.ChangePreview(m_selectedCategory.Value, info.Index, info.Sprite);
            preview.gameObject.SetActive(true);
        }

        // With a lock tile, the first tile after the list is left active, because
        // OnCategoryChanged has already bound it as the lock.
        int offset = isExtra ? 1 : 0;
        for (int i = m_categoryInfos.Count + offset; i < m_propsPreviews.Count; i++)
        {
            m_propsPreviews[i].gameObject.SetActive(false);
        }
    }

    private void SetSelectedListIndexes(RoomPropCategory category, List<RoomPreviewInfo> previews)
    {
        FullFillCategoryInfos(category, previews);
        // -1 tells OnCategoryChanged to look up the profile's applied prop on the first visit.
        m_selectedListProps[category] = -1;
    }

    private void FullFillCategoryInfos(RoomPropCategory category, List<RoomPreviewInfo> previews)
    {        
        // Lists default props and then, with the bundle, bundle props, keeping only available ones
        // in source order.
        previews.Clear();

        var infos = BalanceManager.Instance.ShopBalance.DefaultRoomProps;
        var categoryInfos = infos.Where(t => t.PropCategory == category);
        categoryInfos = categoryInfos.Where(IsRoomPreviewInfoAvailable);
        previews.AddRange(categoryInfos);

        if (m_isRoomAssetBundleDownloaded)
        {
            infos = BalanceManager.Instance.ShopBalance.RoomProps;
            categoryInfos = infos.Where(t => t.PropCategory == category);
            categoryInfos = categoryInfos.Where(IsRoomPreviewInfoAvailable);
            previews.AddRange(categoryInfos);
        }
    }

    private bool IsPropBought(RoomPropCategory category, int index)
    {
        return Profile.Instance.RoomSettings.BoughtRoomProps[category].Contains(index);
    }

    /// <summary>
    /// With the bundle missing, list position 2 is taken as the lock tile.
    /// </summary>
    private bool IsLockedProp(int index)
    {
        return !m_isRoomAssetBundleDownloaded && index == 2;
    }

    /// <summary>
    /// A prop is available unless it depends on a share that is not active and it has not been
    /// bought.
    /// </summary>
    private bool IsRoomPreviewInfoAvailable(RoomPreviewInfo info)
    {
        var balance = BalanceManager.Instance.RoomPropBalance;
        var sharesBalance = BalanceManager.Instance.SharesBalance;

        if (!balance.IsSharesDependent(info.PropCategory, info.Index))
        {
            return true;
        }

        string sharesName = balance.GetSharesDependency(info.PropCategory, info.Index);
        bool isShareActived = sharesBalance.IsSharesActive(sharesName);
        if (isShareActived)
        {
            return true;
        }

        bool isBought = IsPropBought(info.PropCategory, info.Index);
        if (isBought)
        {
            return true;
        }

        return false;
    }

    private IEnumerator CheckRevealedItemsEnum()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        CheckRevealedItems();
    }

    private void CheckRevealedItems()
    {
        var rt = (RectTransform)m_previewRoot.transform;
        float rtPos = rt.position.x;

        float width = ((RectTransform)transform).rect.width;
        bool isItemsRevealed = false;

        // Only active tiles with a pending level lock are checked. The loop ends at the first
        // inactive tile, since active tiles form a front run.
        foreach (var preview in m_propsPreviews)
        {
            if (!preview.gameObject.activeSelf)
            {
                break;
            }

            if (!preview.IsNeedUnlock)
            {
                continue;
            }

            var previewRt = (RectTransform)preview.transform;
            // A tile counts as revealed when the content's x position plus the tile's anchored x
            // lies strictly between 0 and this view's width.
            float posX = rtPos + previewRt.anchoredPosition.x;

            if (posX > 0 && posX < width)
            {
                preview.OnItemRevealed();
                isItemsRevealed = true;
            }
        }

        // After a reveal, the tab markers are updated in their hide-only mode.
        if (isItemsRevealed)
        {
            OnViewItemsRevealed(false);
        }
    }

    private void UpdateAvailability(bool isStart, Animator anim, RoomPropCategory cat)
    {
        bool isAvailable = MainManager.Instance.AnimalInfo.IsNewRoomItemAvailable(cat);

        // At start the marker simply follows availability. Later it is only hidden, through its
        // Hide trigger, once the category has nothing new and the marker is still shown; it is not
        // shown again this way.
        if (isStart)
        {
            anim.gameObject.SetActive(isAvailable);
        }
        else if (!isAvailable && anim.gameObject.activeSelf)
        {
            anim.SetTrigger("Hide");
        }
    }

    private void OnBackButtonClicked()
    {
        EventClosed.SafeInvoke();
    }

    private void OnWallButtonClicked()
    {
        OnCategoryChanged(RoomPropCategory.Wall);        
    }

    private void OnWindowButtonClicked()
    {
        OnCategoryChanged(RoomPropCategory.Window);
    }

    private void OnLeftGroupButtonClicked()
    {
        OnCategoryChanged(RoomPropCategory.GroupLeft);        
    }

    private void OnRightGroupButtonClicked()
    {
        OnCategoryChanged(RoomPropCategory.GroupRight);
    }

    private void OnBuyButtonClicked()
    {
        // Records the purchase and spends the price under a name such as Wall_3 for category Wall
        // and index 3. It then swaps buy for apply and applies the prop at once. The profile is
        // saved last, so both the purchase and the new selection are written.
        var roomInfo = m_categoryInfos[SelectedListIndex];
        Profile.Instance.RoomSettings.BoughtRoomProps[roomInfo.PropCategory].Add(roomInfo.Index);

        string propName = string.Format("{0}_{1}", roomInfo.PropCategory, roomInfo.Index);
        MainManager.Instance.AccountInfo.SpendCoins(roomInfo.Price, CoinSpendType.BuyRoomProp, propName);

        m_buyButton.gameObject.SetActive(false);
        m_applyButton.gameObject.SetActive(true);

        OnApplyButtonClicked();
        Profile.Instance.Save();
    }

    private void OnApplyButtonClicked()
    {
        var roomInfo = m_categoryInfos[SelectedListIndex];
        Profile.Instance.RoomSettings.SelectedRoomProps[SelectedCategory] = roomInfo.Index;

        // This method does not save the profile. The button stays disabled until a prop that is
        // not applied is selected.
        m_applyButton.interactable = false;
    }

    private void OnPropButtonClicked(int propIndex)
    {
        // Only the lock tile passes an index that is not in the list. It stands right after the
        // listed props.
        int index = m_categoryInfos.FindIndex(t => t.Index == propIndex);
        if (index == -1)
        {
            index = m_categoryInfos.Count;
        }

        // With the bundle missing, clicking position 2 asks to download and moves the backlight
        // there, but leaves the selection unchanged and raises no event. Cancelling reselects the
        // previous prop.
        if (IsLockedProp(index))
        {
            MessageBoardManager.Instance.Show(
                MessageBoardType.AssetBundleConfirmRoom, OnConfirmAssetBundleDownload, OnCancelAseetBundleDownload);

            m_buyButton.gameObject.SetActive(false);
            m_applyButton.gameObject.SetActive(false);
            m_propsPreviews[index].SetBacklight(m_previewBacklight);
            return;
        }

        // Compared before the assignment so the event fires only when the selection moves. On a
        // tab's first display the position was just set from the profile, so the applied prop is
        // shown without raising the event.
        bool isNeedCallEvent = index != SelectedListIndex;
        SelectedListIndex = index;

        var preview = m_categoryInfos.First(t => t.Index == propIndex);
        bool isPropBought = IsPropBought(SelectedCategory, preview.Index);

        // Buy is shown for unbought props and enabled only when the balance covers the price; 80
        // coins against a price of 100 leaves it disabled. Apply is shown for bought props.
        m_buyButton.gameObject.SetActive(!isPropBought);
        m_buyButton.interactable = MainManager.Instance.AccountInfo.TamabuksCount >= preview.Price;
        m_applyButton.gameObject.SetActive(isPropBought);

        m_applyButton.interactable = !IsSelectedIndexApplied;
        m_priceText.text = preview.Price.ToString();

        if (isNeedCallEvent)
        {
            EventCategoryIndexChanged.SafeInvoke(SelectedCategory, preview.Index);
        }

        // The single shared backlight object is moved under the chosen tile.
        m_propsPreviews[index].SetBacklight(m_previewBacklight);
    }

    private void OnCategoryChanged(RoomPropCategory category)
    {
        // Clicking the open tab does nothing.
        if (m_selectedCategory != null && SelectedCategory == category)
        {
            return;
        }

        m_selectedCategory = category;
        m_categoryInfos.Clear();

        var infos = BalanceManager.Instance.ShopBalance.DefaultRoomProps;
        SetUpPreviewsForGroup(category, infos);

        bool isExtraPreview = false;
        if (m_isRoomAssetBundleDownloaded)
        {
            infos = BalanceManager.Instance.ShopBalance.RoomProps;
            SetUpPreviewsForGroup(category, infos);
        }
        else
        {            
            // Without the bundle, the tile right after the default props becomes the lock tile;
            // its position equals the list count.
            var preview = m_propsPreviews[m_categoryInfos.Count];
            preview.ChangePreviewToLock(m_lockIcon);
            preview.gameObject.SetActive(true);
            isExtraPreview = true;
        }       

        UpdatePropPreviews(isExtraPreview);

        // First visit to this category: select the applied prop's list position.
        if (m_selectedListProps[category] == -1)
        {
            int index = Profile.Instance.RoomSettings.SelectedRoomProps[category];
            m_selectedListProps[category] = m_categoryInfos.FindIndex(t => t.Index == index);
        }

        var info = SelectedListIndex;
        // Reselects through the tile click path so the buttons, price and backlight match the
        // remembered selection.
        OnPropButtonClicked(m_categoryInfos[info].Index);

        ActivateButtons();
        CheckRevealedItems();
    }

    private void OnConfirmAssetBundleDownload()
    {
        Profile.Instance.RoomSettings.IsNeedDownloadRoomProps = true;
        // The download request is stored in the profile before the first level is reloaded.
        LoadManager.LoadFirstLevel(15f);
    }

    private void OnCancelAseetBundleDownload()
    {
        // Clicks the still-selected prop again to restore its buttons and backlight. Its position
        // is unchanged, so no event is raised.
        var index = m_categoryInfos[SelectedListIndex].Index;
        OnPropButtonClicked(index);
    }

    private void OnPreviewPositionChanged(Vector2 newPos)
    {
        // An arrow animates while there is room to scroll its way: left at a normalized x of 0.03
        // or more, right at 0.97 or less. At x = 0 only the right one animates.
        bool isLeftAnimated = m_previewScroll.normalizedPosition.x >= 0.03f;
        bool isRightAnimated = m_previewScroll.normalizedPosition.x <= 0.97f;

        // ActivateButtons shows or hides both arrows together, so checking the left one covers
        // both.
        if (m_leftScrollButton.isActiveAndEnabled)
        {
            m_leftScrollButton.SetBool("IsAnimated", isLeftAnimated);
            m_rightScrollButton.SetBool("IsAnimated", isRightAnimated);
        }
    }

    private void OnTamabuksCountChanged(int newValue)
    {
        m_coinText.text = newValue.ToString();
    }

    private void OnRoomBundleLoaded()
    {
        SetUpView();
    }

    private void OnScrollPreviewValueChanged(Vector2 newValue)
    {
        // Scrolling the strip re-runs the reveal check.
        CheckRevealedItems();
    }

    private void OnViewItemsRevealed(bool isStart)
    {
        UpdateAvailability(isStart, m_wallExclaim, RoomPropCategory.Wall);
        UpdateAvailability(isStart, m_windowExclaim, RoomPropCategory.Window);
        UpdateAvailability(isStart, m_leftGroupExclaim, RoomPropCategory.GroupLeft);
        UpdateAvailability(isStart, m_rightGroupExclaim, RoomPropCategory.GroupRight);
    }

    private void OnEscapeButtonPressed()
    {
        OnBackButtonClicked();
    }    
}
