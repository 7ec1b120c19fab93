/*
 * Runs a clothing shop screen for the player's animal. Init asks the shop balance to load clothes
 * for the animal's age and sex, then builds one item widget per matching, available cloth and
 * splits them between two scroll lists. Selecting a widget previews the cloth on the animal and
 * sets which of the buy, dress and undress buttons can be pressed. Swipes rotate the animal or
 * step the selection, and scrolling marks locked items as revealed once they are inside the view.
 * Subscriptions made in Awake and OnEnable are removed in OnDestroy and OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class ShopClothView : MonoBehaviour {

    public event Action OnShopViewInited;
    public event Action EventItemsRevealed;

    [SerializeField]
    private ScrollRect m_buyRoot;

    [SerializeField]
    private ScrollRect m_specialRoot;

    [SerializeField]
    private GameObject m_floor;

    [SerializeField]
    private GUISwipeArea m_swipeArea;

    [SerializeField]
    private Button m_buyButton;

    [SerializeField]
    private AudioClip m_buySound;

    [SerializeField]
    private Button m_dressButton;

    [SerializeField]
    private Button m_undressButton;    
    public Button UndressButton
    {
        get { return m_undressButton; }
    }

    [SerializeField]
    private ClothShopItem m_shopItemPrototype;
    private ClothShopItem m_selectedItem;

    private readonly List<ClothShopItem> m_buyItems = new List<ClothShopItem>();
    private readonly List<ClothShopItem> m_specialItems = new List<ClothShopItem>();

    /// <summary>
    /// Items the animal already owns, from both lists; Union also drops any item present in both.
    /// </summary>
    public IEnumerable<ClothShopItem> OwnItems
    {
        get
        {
            return m_buyItems.Where(t => !t.IsSellable)
                .Union(m_specialItems.Where(t => !t.IsSellable));
        }
    }

    /// <summary>
    /// Hides the floor until OnEnable shows it, then loads the clothes data and builds the widgets.
    /// </summary>
    public void Init()
    {
        m_floor.SetActive(false);
        ReloadAnimalClothes();
    }

    public void DeInit()
    {
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadCloth();
    }

    /// <summary>
    /// Reapplies the current dress through DressingController.DressUpCurrent, after any preview
    /// made by ChangeDress in OnItemSelected; skipped when no player animal exists.
    /// </summary>
    public void Close()
    {
        if (SingletonManual<MainManager>.Instance.AnimalManager.IsPlayerExist)
        {
            DressingController.DressUpCurrent();
        }
    }
    /// <summary>
    /// An item is sellable exactly when AnimalInfo reports that its dress type is not owned.
    /// </summary>
    public void UpdateAvailability()
    {
        foreach(var item in m_buyItems)
        {
            item.IsSellable = !SingletonManual<MainManager>.Instance.AnimalInfo[item.ItemType];
        }
        foreach (var item in m_specialItems)
        {
            item.IsSellable = !SingletonManual<MainManager>.Instance.AnimalInfo[item.ItemType];
        }
    }
    protected void Awake()
    {
        // The prototype is only a template for Instantiate; each clone is activated when it is
        // created.
        m_shopItemPrototype.gameObject.SetActive(false);

        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        m_dressButton.onClick.AddListener(OnDressButtonClicked);
        m_undressButton.onClick.AddListener(OnUndressButtonClicked);

        m_swipeArea.EventDragged += OnSwiped;
        m_swipeArea.EventBigDraggedX += OnBigSwipe;

        m_buyRoot.onValueChanged.AddListener(OnBuyRootScrollValueChanged);
        m_specialRoot.onValueChanged.AddListener(OnSpecRootScrollValueChanged);
    }

    protected void Start()
    {
        StartCoroutine(CheckRevealedItems());

        OnShopViewInited.SafeInvoke();
    }

    protected void OnEnable()
    {
        // Buy and dress stay disabled until an item is selected; undress is enabled only when the
        // animal wears something other than the base dress.
        m_floor.SetActive(true);

        m_buyButton.interactable = false;
        m_dressButton.interactable = false;
        m_undressButton.interactable = SingletonManual< MainManager>.Instance.AnimalInfo.AnimalDressType != AnimalDressType.Base;
       
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;

        OnBuyListCountUpdated();
        OnSpecialListCountUpdated();

        // Posing waits for the player animal, so it runs as a coroutine instead of inline.
        StartCoroutine(SetAnimalPose());
    }

    protected void OnDisable()
    {
        // Drops the selection so that the next showing starts with nothing selected.
        if (m_selectedItem != null)
        {
            m_selectedItem.UnmarkSelected();
            m_selectedItem = null;
        }
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
        // The player is deactivated here and activated again by SetAnimalPose on the next enable.
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerActive(false);
        m_floor.SetActive(false);
    }

    protected void OnDestroy()
    {
        m_specialRoot.onValueChanged.RemoveListener(OnSpecRootScrollValueChanged);
        m_buyRoot.onValueChanged.RemoveListener(OnBuyRootScrollValueChanged);

        m_swipeArea.EventBigDraggedX -= OnBigSwipe;
        m_swipeArea.EventDragged -= OnSwiped;

        m_undressButton.onClick.RemoveListener(OnUndressButtonClicked);
        m_dressButton.onClick.RemoveListener(OnDressButtonClicked);
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);

        ClearOldClothes();
    }

    /// <summary>
    /// Unity calls Reset in the editor; this clears every serialized reference.
    /// </summary>
    protected void Reset()
    {
        m_buyRoot = null;
        m_specialRoot = null;
        m_floor = null;
        m_swipeArea = null;
        m_buyButton = null;
        m_buySound = null;
        m_dressButton = null;
        m_undressButton = null;
        m_shopItemPrototype = null;
    }

    private void ReloadAnimalClothes()
    {
         AnimalAge age = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
         AnimalSex sex = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex;

         SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadClothes(age, sex);

        LoadAnimalClothes();
    }

    private IEnumerator SetAnimalPose()
    {
        // Polls once per frame, at end of frame, until the player animal exists.
        while (!SingletonManual<MainManager>.Instance.AnimalManager.IsPlayerExist)
        {
            yield return new WaitForEndOfFrame();
        }
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerActive(true);
        SingletonManual<MainManager>.Instance.AnimalManager.ForceStartPlayerBehaviour(AnimalBehaviourType.MarketPose);
        SingletonManual<MainManager>.Instance.AnimalManager.ResetPlayerRotation();

        DressingController.DressUpCurrent();
    } 

    /// <summary>
    /// Owned clothes are always available; an unowned cloth tied to a shares item is available only
    /// while that shares item is active, and any other cloth is available.
    /// </summary>
    private bool IsClothAvailable(AnimalDressType clothType)
    {
        bool isOwned = SingletonManual<MainManager>.Instance.AnimalInfo[clothType];
        if (isOwned)
        {
            return true;
        }
        if (SingletonGameObjectManual<BalanceManager>.Instance.ClothBalance.IsSharesDependent(clothType))
        {
            string clothSku = SingletonGameObjectManual<BalanceManager>.Instance.ClothBalance.GetSharesDependency(clothType);
            if (!SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.IsSharesActive(clothSku))
            {
                return false;
            }
        }
        return true;
    }

    private void LoadAnimalClothes()
    {
        // Destroys earlier widgets so that reloading never duplicates items.
        ClearOldClothes();

        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        var clothes = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Clothes;
        // clothesCount counts available clothes across the whole Clothes array, before the sex and
        // age filters below.
        int clothesCount = 0;
        foreach (var cloth in clothes)
        {
            if (IsClothAvailable(cloth.DressType))
            {
                clothesCount++; 
            }
        }

        // i walks the whole array; k counts only the widgets actually created and decides which
        // list gets the next one.
        for (int i = 0, k = 0; i < clothes.Length; i++)
        {
            ClothShopItemInfo clothInfo = clothes[i];
            if (!clothInfo.DressType.GetAnimalSex().IsCompatible(animalInfo.AnimalSex))
            {
                continue;
            }
            if (clothInfo.DressType.GetAnimalAge() != animalInfo.AnimalAge)
            {
                continue;
            }
            bool isOwned = animalInfo[clothInfo.DressType];
            // The first (clothesCount + 1) / 2 created widgets go to the buy list and the rest to
            // the special list; with clothesCount 5 the threshold is 3, so k = 0..2 go to buy and
            // k = 3 onward to special.
            bool isSpecial = k >= (clothesCount + 1) / 2;

            Transform itemRoot = isSpecial ? m_specialRoot.transform : m_buyRoot.transform;

            // This check comes after isSpecial is computed, but a skipped cloth does not advance
            // k.
            if (!IsClothAvailable(clothInfo.DressType))
            {
                continue;
            }

            ClothShopItem newItem = Instantiate(m_shopItemPrototype, itemRoot);
            newItem.gameObject.SetActive(true);
            int unlockLevel = SingletonGameObjectManual<BalanceManager>.Instance.ClothBalance.GetUnlockLevel(clothInfo.DressType);

            // Owned clothes get a widget without a price; the others show their price from the
            // shop data.
            if (isOwned)
            {
                newItem.InitOwn(clothInfo.Icon, clothInfo.DressType, unlockLevel);
            }
            else
            {
                newItem.InitSellable(clothInfo.Icon, clothInfo.Price, clothInfo.DressType, unlockLevel);
            }

            // Unsubscribed in ClearOldClothes just before each widget is destroyed.
            newItem.EventItemSelected += OnItemSelected;

            if (isSpecial)
            {
                m_specialItems.Add(newItem);
            }
            else
            {
                m_buyItems.Add(newItem);
            }
            k++;
        }

        OnBuyListCountUpdated();
        OnSpecialListCountUpdated();
    }

    private void ClearOldClothes()
    {
        m_selectedItem = null;

        foreach (var item in m_specialItems)
        {
            item.EventItemSelected -= OnItemSelected;
            Destroy(item.gameObject);
        }
        m_specialItems.Clear();

        foreach (var item in m_buyItems)
        {
            item.EventItemSelected -= OnItemSelected;
            Destroy(item.gameObject);
        }
        m_buyItems.Clear();
    }

    /// <summary>
    /// A big swipe with isPositive false moves forward and true moves backward, both wrapping; with
    /// 4 items, forward from index 3 gives 0 and backward from 0 gives 3.
    /// </summary>
    private void SelectNextItemFromList(List<ClothShopItem> list, int curIndex, bool isPositive)
    {
        if (!isPositive)
        {
            curIndex++;
            if (curIndex == list.Count)
            {
                curIndex = 0;
            }
        }
        else
        {
            curIndex--;
            if (curIndex == -1)
            {
                curIndex = list.Count - 1;
            }
        }

        OnItemSelected(list[curIndex]);
    }

    private void UpdateArrowsAnimations(Animator left, Animator right, float x, float width)
    {
        left.SetBool(ShopPanel.ArrowAnimTriggerName, true);
        right.SetBool(ShopPanel.ArrowAnimTriggerName, true);
    }

    /// <summary>
    /// The first check waits two end-of-frame points, so positions are read on a later frame than
    /// Start; afterwards the checks run from the scroll callbacks.
    /// </summary>
    private IEnumerator CheckRevealedItems()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        CheckRevealedItems(m_buyRoot, m_buyItems);
        CheckRevealedItems(m_specialRoot, m_specialItems);
    }

    private void CheckRevealedItems(ScrollRect scrollRect, List<ClothShopItem> items)
    {
        // widgetXPos is the list's anchored X plus the item's anchored X; with list X -200 and
        // item X 350 it is 150, which lies inside a view 800 wide.
        RectTransform rectTransform = scrollRect.transform as RectTransform;
        float anchoredPosX = rectTransform.anchoredPosition.x;
        float viewWidth = (transform as RectTransform).rect.width;

        bool isSomethingRevealed = false;
        foreach (var item in items)
        {
            // Only items that still need unlocking are checked, so OnItemRevealed is called only
            // for those.
            if (!item.IsNeedUnlock)
            {
                continue;
            }

            RectTransform itemTransform = item.transform as RectTransform;
            float widgetXPos = anchoredPosX + itemTransform.anchoredPosition.x;
            // Both bounds are exclusive; an item at exactly 0 or at the view width does not count.
            if (widgetXPos > 0 && widgetXPos < viewWidth)
            {
                item.OnItemRevealed();
                isSomethingRevealed = true;
            }
        }
        // One event per check call, however many items were revealed in it.
        if (isSomethingRevealed)
        {
            EventItemsRevealed.SafeInvoke();
        }
    }

    private void OnItemSelected(ShopItem item)
    {
        if (m_selectedItem != null)
        {
            m_selectedItem.UnmarkSelected();
        }
        // The previous selection is unmarked first, so at most one widget is marked at a time.
        m_selectedItem = item as ClothShopItem;
        m_selectedItem.MarkSelected();

        ClothShopItem selCloth = item as ClothShopItem;
        var itemType = selCloth.ItemType;

        if (m_selectedItem.IsSellable)
        {
            m_buyButton.gameObject.SetActive(true);
            // Needs enough tamabuks for the price; OnTamabuksCountChanged keeps this current while
            // the item stays selected.
            m_buyButton.interactable = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount >= m_selectedItem.Price;
            m_dressButton.interactable = false;
            m_undressButton.interactable = false;
        }
        else
        {
            m_buyButton.interactable = false;
            // For an owned item, dress is offered only when it differs from what the animal wears
            // now.
            m_dressButton.interactable = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType != itemType;
            m_undressButton.interactable = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType != AnimalDressType.Base;
        }

        SingletonManual<MainManager>.Instance.AnimalManager.ResetPlayerRotation();

        var sex = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex;
        var id = SingletonManual<MainManager>.Instance.AnimalManager.PlayerIdentifier;
        var animalAge = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;

        // Previews the selected cloth on the player; owned state is changed only by the buy, dress
        // and undress handlers.
        DressingController.ChangeDress(animalAge, sex, itemType, id);
    }

    /// <summary>
    /// Reached only after a selection, because the dress button is enabled only in OnItemSelected
    /// and OnUndressButtonClicked, both with a selected item.
    /// </summary>
    private void OnDressButtonClicked()
    {
        m_selectedItem.Select();
        DressingController.DressUpCurrent();
        m_dressButton.interactable = false;
        m_undressButton.interactable = true;

        Singleton<DailyQuestManager>.Instance.ApplyQuestAction(QuestType.ChangeCloth, null);
    }

    private void OnUndressButtonClicked()
    {
        // Sets the base dress and reapplies it; dress is offered again when the selected item is
        // owned.
        SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType = AnimalDressType.Base;
        DressingController.DressUpCurrent();

        m_undressButton.interactable = false;
        if (m_selectedItem != null)
        {
            m_dressButton.interactable = !m_selectedItem.IsSellable;
        }
    }

    private void OnBuyListCountUpdated()
    {
    }

    private void OnSpecialListCountUpdated()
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

    /// <summary>
    /// Buying also puts the new cloth on the animal, records it in the tutorial's NewClothes and
    /// saves the profile.
    /// </summary>
    private void OnBuyButtonClicked()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
        m_selectedItem.Buy();
        SingletonManual<MainManager>.Instance.TutorialStateInfo.NewClothes.Add(m_selectedItem.ItemType);
        // After the purchase the buy button is disabled and undress is enabled.
        m_buyButton.interactable = false;
        m_undressButton.interactable = true;

        SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType = m_selectedItem.ItemType;
        SingletonManual<Profile>.Instance.Save();
    }

    private void OnSwiped(Vector2 delta)
    {
        // The horizontal drag delta is negated before it is passed to RotatePlayer.
        SingletonManual<MainManager>.Instance.AnimalManager.RotatePlayer(-delta.x);
    }

    /// <summary>
    /// Without a selection a big swipe does nothing; otherwise it steps within whichever list holds
    /// the selected item, the buy list being searched first.
    /// </summary>
    private void OnBigSwipe(bool isPositive)
    {
        if (m_selectedItem == null)
        {
            return;
        }

        int index = m_buyItems.IndexOf(m_selectedItem);
        if (index != -1)
        {
            SelectNextItemFromList(m_buyItems, index, isPositive);
            return;
        }

        index = m_specialItems.IndexOf(m_selectedItem);
        if (index != -1)
        {
            SelectNextItemFromList(m_specialItems, index, isPositive);
            return;
        }
    }

    /// <summary>
    /// Only a selected, still sellable item depends on the balance; owned items leave the buy
    /// button as it is.
    /// </summary>
    private void OnTamabuksCountChanged(int newValue)
    {
        if (m_selectedItem != null && m_selectedItem.IsSellable)
        {
            m_buyButton.interactable = newValue >= m_selectedItem.Price;
        }
    }
}
