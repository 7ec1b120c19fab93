using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A potion shop screen with three scrolling lists: potions to buy, special potions, and potions
/// already owned. Selecting an item fills the preview and description panel and shows either a buy
/// button or a select button. Buying adds or reuses an owned entry. Using an owned potion can first
/// ask for confirmation, plays an effect, and removes entries that are used up. The lists are
/// filled by Init and torn down by DeInit, which must pair up because DeInit also unloads the
/// potion balance data that Init loads.
/// </summary>
public class ShopPotionView : MonoBehaviour
{
    [SerializeField]
    private ScrollRect m_buyRoot;

    [SerializeField]
    private ScrollRect m_specialRoot;

    [SerializeField]
    private ScrollRect m_ownRoot;

    [SerializeField]
    private Image m_previewImage;

    [SerializeField]
    private PotionEffectListener m_potionEffect;

    [SerializeField]
    private Text m_descriptionCaption;

    [SerializeField]
    private Text m_descriptionText;

    [SerializeField]
    private Button m_buyButton;

    [SerializeField]
    private AudioClip m_buySound;

    [SerializeField]
    private Text m_buyText;

    [SerializeField]
    private Button m_selectButton;

    [SerializeField]
    private AudioClip m_potionSound;

    /// <summary>
    /// Hidden template that every list entry is cloned from; CreateShopItem activates each clone,
    /// and Init hides the template once cloning is done.
    /// </summary>
    [SerializeField]
    private PotionShopItem m_shopItemPrototype;

    /// <summary>
    /// Owned entries; this list and the two below decide whether a selection shows the buy or the
    /// select button, and DeInit uses them to find every clone to destroy.
    /// </summary>
    private readonly List<PotionShopItem> m_ownItems = new List<PotionShopItem>();

    private readonly List<PotionShopItem> m_sellableItems = new List<PotionShopItem>();

    private readonly List<PotionShopItem> m_specialItems = new List<PotionShopItem>();

    /// <summary>
    /// Current selection, which may come from any of the three lists; it is null while the view is
    /// disabled or after a used-up potion has been destroyed.
    /// </summary>
    private PotionShopItem m_selectedShopItem;

    #region Initialization
    public void Init()
    {
        // Potions must be loaded before the loop below reads ShopBalance.Potions; DeInit unloads
        // them again.
        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadPotions();

        var animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        foreach (var potion in SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Potions)
        {
            // Indexing AnimalInfo by potion type gives the number of that potion the player owns.
            var count = animalInfo[potion.PotionType];
            var isSpecial = potion.IsSpecial;
            var parent = !isSpecial ? m_buyRoot.transform : m_specialRoot.transform;
            var item = CreateShopItem(parent);
            // The shop copy is initialised with true and a count of 0, while the owned copy below
            // gets false and the real count.
            item.Init(potion.Icon, true, 0, potion.Price, potion.Caption, potion.Description, potion.PotionType);
            if (isSpecial)
            {
                m_specialItems.Add(item);
            }
            else
            {
                m_sellableItems.Add(item);
            }

            // An owned copy is skipped only when the player holds none and the item reports itself
            // available for the animal; otherwise it gets an owned entry, even at count 0.
            if (count == 0 && item.IsAvailableForAnimal())
            {
                continue;
            }

            var ownItem = CreateShopItem(m_ownRoot.transform);
            ownItem.Init(potion.Icon, false, count, potion.Price, potion.Caption, potion.Description, potion.PotionType);
            ownItem.UpdateAvailability();
            m_ownItems.Add(ownItem);
        }

        // Reorders owned entries by their saved potion order. For each index i whose entry has a
        // nonzero count, the nonzero-count entry with order i is moved to the end. For example,
        // with orders 1 and 0, pass 0 moves the order-0 entry last and pass 1 then moves the
        // order-1 entry after it, giving 0 then 1.
        for (var i = 0; i < m_ownItems.Count; i++)
        {
            if (m_ownItems[i].Count == 0)
            {
                continue;
            }

            foreach (var item in m_ownItems)
            {
                if (item.Count == 0)
                {
                    continue;
                }
                
                var order = animalInfo.GetPotionOrder(item.PotionType);
                if (order != i)
                {
                    continue;
                }

                item.transform.SetAsLastSibling();
                break;
            }
        }

        m_shopItemPrototype.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes, destroys and forgets every listed item.
    /// </summary>
    public void DeInit()
    {
        foreach (var item in m_specialItems)
        {
            item.EventItemSelected -= OnItemSelected;
            Destroy(item.gameObject);
        }
        m_specialItems.Clear();

        foreach (var item in m_sellableItems)
        {
            item.EventItemSelected -= OnItemSelected;
            Destroy(item.gameObject);
        }
        m_sellableItems.Clear();

        foreach (var item in m_ownItems)
        {
            item.EventItemSelected -= OnItemSelected;
            Destroy(item.gameObject);
        }
        m_ownItems.Clear();

        SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.UnloadPotions();
    }
    #endregion

    #region MonoBehaviour methods.
    /// <summary>
    /// Button and animation listeners are attached once per component lifetime, unlike the currency
    /// listener, which OnEnable and OnDisable toggle.
    /// </summary>
    protected void Awake()
    {
        m_potionEffect.EventPotionAnimationFinished += OnPotionAnimationFinished;

        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        m_selectButton.onClick.AddListener(OnSelectButtonClicked);

        m_buyRoot.onValueChanged.AddListener(OnBuyRootScrollValueChanged);
        m_specialRoot.onValueChanged.AddListener(OnSpecRootScrollValueChanged);
        m_ownRoot.onValueChanged.AddListener(OnOwnRootScrollValueChanged);
    }

    protected void Start()
    {
        TrySelectActualPotion();
    }

    protected void OnDestroy()
    {
        m_selectButton.onClick.RemoveListener(OnSelectButtonClicked);
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);

        m_potionEffect.EventPotionAnimationFinished -= OnPotionAnimationFinished;
    }

    /// <summary>
    /// The currency listener is only active while the shop is visible, so the buy button can track
    /// the balance in OnTamabuksCountChanged.
    /// </summary>
    protected void OnEnable()
    {
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabuksCountChanged;

        m_potionEffect.gameObject.SetActive(false);

        // With nothing selected, the panel falls back to a disabled select button and hides the
        // preview and description.
        if (m_selectedShopItem == null)
        {
            m_buyButton.gameObject.SetActive(false);
            m_selectButton.gameObject.SetActive(true);
            m_selectButton.interactable = false;

            m_previewImage.gameObject.SetActive(false);

            m_descriptionCaption.gameObject.SetActive(false);
            m_descriptionText.gameObject.SetActive(false);
        }


        OnOwnListCountUpdated();
        OnSellableListCountUpdated();
        OnSpecialListCountUpdated();
    }

    /// <summary>
    /// Clearing the selection here means each reopening of the shop starts from OnEnable's
    /// empty-panel state, unless Start's disease check selects something first.
    /// </summary>
    protected void OnDisable()
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
            m_selectedShopItem = null;
        }

        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabuksCountChanged;
        m_selectedShopItem = null;
    }

    protected void Reset()
    {
        m_buyRoot = null;
        m_specialRoot = null;
        m_ownRoot = null;

        m_previewImage = null;
        m_potionEffect = null;

        m_descriptionCaption = null;
        m_descriptionText = null;

        m_buyButton = null;
        m_buySound = null;
        m_buyText = null;

        m_selectButton = null;
        m_potionSound = null;

        m_shopItemPrototype = null;
    }
    #endregion

    private PotionShopItem CreateShopItem(Transform parent)
    {
        PotionShopItem item = Instantiate(m_shopItemPrototype, parent);
        item.gameObject.SetActive(true);
        item.EventItemSelected += OnItemSelected;

        return item;
    }

    /// <summary>
    /// When the animal is diseased, the heal potion is auto-selected, preferring an owned entry,
    /// then a normal shop one, then a special one. First throws if no list holds a HealDisease
    /// item.
    /// </summary>
    private void TrySelectActualPotion()
    {
        var animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        if (animalInfo.DiseaseValue.IsDisease())
        {
            var ownPotion = m_ownItems.FirstOrDefault(t => t.PotionType == PotionType.HealDisease);
            if (ownPotion == null)
            {
                ownPotion = m_sellableItems.FirstOrDefault(t => t.PotionType == PotionType.HealDisease);
            }

            if (ownPotion == null)
            {
                ownPotion = m_specialItems.First(t => t.PotionType == PotionType.HealDisease);
            }

            OnItemSelected(ownPotion);
        }
    }

    /// <summary>
    /// Plays the use sound and applies the selected owned potion. If that leaves it at zero and the
    /// item is available for the animal, the entry is destroyed and the selection cleared.
    /// Otherwise the select button stays enabled only if the item is both available and selectable.
    /// </summary>
    private void UseSelectedItem()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_potionSound);

        m_selectedShopItem.Select();
        if (m_selectedShopItem.Count == 0 && m_selectedShopItem.IsAvailableForAnimal())
        {
            DestroyItem(m_selectedShopItem);

            m_selectedShopItem = null;
            m_selectButton.interactable = false;
        }
        else
        {
            m_selectButton.interactable = m_selectedShopItem.IsItemAvailable;
            m_selectButton.interactable &= m_selectedShopItem.CanSelect();
        }

        // The preview is swapped for the effect animation; OnPotionAnimationFinished restores the
        // panel afterwards.
        m_previewImage.gameObject.SetActive(false);
        m_potionEffect.gameObject.SetActive(true);

        UpdateAvailability();
    }

    /// <summary>
    /// Turns a normalised scroll position into pixels and shows an arrow only when content extends
    /// past ArrowOffset on that side. For example, x = 0.5 and width = -400 give width 400 and
    /// position 200, so the left arrow shows if 200 &gt;= ArrowOffset.
    /// </summary>
    private void UpdateArrowsAnimations(Animator left, Animator right, float x, float width)
    {
        width = Mathf.Abs(width);

        float position = x * width;
        left.SetBool(ShopPanel.ArrowAnimTriggerName, position >= ShopPanel.ArrowOffset);
        right.SetBool(ShopPanel.ArrowAnimTriggerName, position <= width - ShopPanel.ArrowOffset);
    }

    private void UpdateAvailability()
    {
        // Removes owned entries that are available but at zero. The index is stepped back after a
        // removal because List.Remove shifts later entries down one slot.
        for (int i = 0; i < m_ownItems.Count; i++)
        {
            PotionShopItem item = m_ownItems[i];
            item.UpdateAvailability();

            if (item.IsItemAvailable && item.Count == 0)
            {
                DestroyItem(item);
                --i;
            }
        }
    }

    private void DestroyItem(PotionShopItem item)
    {
        Destroy(item.gameObject);

        m_ownItems.Remove(item);

        OnOwnListCountUpdated();
    }

    private void OnTamabuksCountChanged(int newValue)
    {
        // Only shop entries react to balance changes; the buy button becomes usable once the
        // balance reaches the price.
        if (m_selectedShopItem != null && m_selectedShopItem.IsSellable)
        {
            m_buyButton.interactable = newValue >= m_selectedShopItem.Price;
        }
    }

    private void OnItemSelected(ShopItem item)
    {
        OnItemSelected(item, false);
    }

    /// <summary>
    /// skipClickSelect true means the owned item is selected without calling ClickSelect. Buying uses this
    /// so the purchase does not also trigger the item's click action.
    /// </summary>
    private void OnItemSelected(ShopItem item, bool skipClickSelect)
    {
        if (m_selectedShopItem != null)
        {
            m_selectedShopItem.UnmarkSelected();
        }

        var casted = (PotionShopItem)item;
        m_selectedShopItem = casted;
        m_selectedShopItem.MarkSelected();

        m_previewImage.gameObject.SetActive(true);
        m_previewImage.overrideSprite = casted.Sprite;
        // Sizing the preview to the sprite's rect shows it at its native pixel size.
        m_previewImage.rectTransform.sizeDelta = casted.Sprite.rect.size;

        m_descriptionCaption.gameObject.SetActive(true);
        m_descriptionCaption.text = casted.DescriptionCaption;

        m_descriptionText.gameObject.SetActive(true);
        m_descriptionText.text = casted.Description;

        // Buy versus select is decided by list membership, so any entry in the buy or special
        // lists is treated as purchasable.
        var isSellable = m_sellableItems.Contains(casted) || m_specialItems.Contains(casted);
        if (isSellable)
        {
            m_buyButton.gameObject.SetActive(true);
            m_selectButton.gameObject.SetActive(false);

            m_buyText.text = casted.Price.ToString();
            m_buyButton.interactable = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount >= casted.Price;
        }
        else
        {
            m_buyButton.gameObject.SetActive(false);
            m_selectButton.gameObject.SetActive(true);

            // The select button's state uses CanSelect on the item as passed in, which is the same
            // object as the new selection.
            m_selectButton.interactable = item.CanSelect();
            if (!skipClickSelect)
            {
                m_selectedShopItem.ClickSelect();
            }
        }
    }

    private void OnOwnListCountUpdated()
    {

    }

    private void OnSellableListCountUpdated()
    {


    }

    private void OnSpecialListCountUpdated()
    {


    }

    private void OnBuyRootScrollValueChanged(Vector2 newPos)
    {

    }

    private void OnSpecRootScrollValueChanged(Vector2 newPos)
    {


    }

    private void OnOwnRootScrollValueChanged(Vector2 newPos)
    {

    }

    private void OnPotionAnimationFinished()
    {
        m_potionEffect.gameObject.SetActive(false);

        // A null selection here means UseSelectedItem destroyed the used-up entry, so the
        // description is hidden too; otherwise the preview returns.
        if (m_selectedShopItem == null)
        {
            m_descriptionCaption.gameObject.SetActive(false);
            m_descriptionText.gameObject.SetActive(false);
        }
        else
        {
            m_previewImage.gameObject.SetActive(true);
        }
    }

    private void OnBuyButtonClicked()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);

        // The owned entry is looked up before Buy so the code knows whether one already exists for
        // this potion type.
        var ownItem = m_ownItems.Find(item => item.PotionType == m_selectedShopItem.PotionType);

        m_selectedShopItem.Buy();

        if (ownItem == null)
        {
            // First purchase of a type creates an owned entry with count 1 at the front of the
            // owned list, and scrolls that list to its start so the entry is visible.
            ownItem = CreateShopItem(m_ownRoot.transform);
            ownItem.transform.SetAsFirstSibling();
            ownItem.Init(m_selectedShopItem.Sprite, false, 1, m_selectedShopItem.Price, m_selectedShopItem.DescriptionCaption,
                m_selectedShopItem.Description, m_selectedShopItem.PotionType);
            ownItem.UpdateAvailability();

            m_ownRoot.horizontalNormalizedPosition = 0f;

            m_ownItems.Add(ownItem);
            OnOwnListCountUpdated();
        }

        // An owned entry for this type now surely exists, so First cannot throw. Selecting it with
        // skipClickSelect set moves focus to the owned copy without running its click action.
        var newSelectedItem = m_ownItems.First(item => item.PotionType == m_selectedShopItem.PotionType);
        OnItemSelected(newSelectedItem, true);

        SingletonManual<Profile>.Instance.Save();
    }

    private void OnSelectButtonClicked()
    {
        // Age-transform potions need confirmation through a message board, and UseSelectedItem
        // runs only from the confirm callback. When the new age needs an asset bundle whose file
        // is missing, the AssetBundleConfirmAge board is shown instead of ConfirmAge.
        if (m_selectedShopItem.PotionType.IsAgeTransform())
        {
            var newAge = m_selectedShopItem.GetTransformAge();
            if (ResourceManager.IsNeedLoadAssetBundleForAge(newAge))
            {
                var assetBundleType = newAge.ToBundleType();
                if (AssetBundleDownloader.IsAssetBundleFileNotExist(assetBundleType))
                {
                    SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.AssetBundleConfirmAge, OnPotionConfirmed);
                }
                else
                {
                    SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.ConfirmAge, OnPotionConfirmed);
                }
            }
            else
            {
                SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.ConfirmAge, OnPotionConfirmed);
            }


        }
        else
        {
            UseSelectedItem();
        }
    }

    private void OnPotionConfirmed()
    {
        UseSelectedItem();
    }
}
