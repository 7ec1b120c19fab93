/*
 * Drives a single button that restores the pet's sleep happiness with a potion. On enable it picks
 * which potion to offer from the inventory and coin balance, and sets the icon, price and count
 * labels. On click it uses an owned potion, buys and immediately uses one, or opens the coin shop.
 * Initialize sets potionType and useWithBuy, Action reads them, and every use ends by calling
 * Initialize again. When sleep reaches full, the pet is woken and set to idle.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SleepAddController : MonoBehaviour
{
    [SerializeField]
    GameMenuUI Shop;

    [SerializeField]
    private AudioClip m_potionSound = null;
    [SerializeField]
    private AudioClip m_buySound = null;

    [SerializeField]
    private Sprite[] m_Icons = null;
    [SerializeField]
    private Image m_PotionIcon = null;
    [SerializeField]
    private GameObject m_PricePanel = null;
    [SerializeField]
    private Text m_Price = null;
    [SerializeField]
    private GameObject m_CountPanel = null;
    [SerializeField]
    private Text m_Count = null;
    [SerializeField]
    private Button m_Action = null;

    private PotionType potionType;
    private bool useWithBuy;

    int HappinessHalfPrice;
    int HappinessFullPrice;

    /// <summary>
    /// Both potion prices are cached here once and then used for the affordability checks and the
    /// price label.
    /// </summary>
    private void Awake()
    {
        HappinessHalfPrice = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadPotionShopInfo(PotionType.HappinessHalf).Price;
        HappinessFullPrice = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadPotionShopInfo(PotionType.HappinessFull).Price;
    }

    private void OnEnable()
    {
        // The listener is added on each enable and removed on disable, so re-enabling does not
        // attach Action twice.
        m_Action.onClick.AddListener(Action);
        Initialize();
    }

    private void OnDisable()
    {
        m_Action.onClick.RemoveListener(Action);
    }

    private void Initialize()
    {
        // At full sleep nothing is recalculated, so the button keeps whatever offer was last set.
        if (SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep) >= 1)
        {
            return;
        }

        var animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        useWithBuy = false;
        // Order of preference: an owned full potion, then an owned half potion, then buying a full
        // potion, then buying a half potion.
        if (animalInfo[PotionType.HappinessFull] <= 0)
        {
            int count = animalInfo[PotionType.HappinessHalf];
            if (count <= 0)
            {
                potionType = PotionType.None;
                m_PricePanel.SetActive(true);
                m_CountPanel.SetActive(false);
                // A potion is affordable when the balance minus its price is not below zero. For
                // example, with a full price of 50, a half price of 20 and 30 coins, the full
                // check fails and the half potion is offered for purchase.
                if ((SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount - HappinessFullPrice) >= 0)
                {
                    useWithBuy = true;
                    potionType = PotionType.HappinessFull;
                    m_Price.text = HappinessFullPrice.ToString();
                    // Icon index 1 is the full potion and index 0 the half potion throughout.
                    m_PotionIcon.sprite = m_Icons[1];
                }
                else if ((SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount - HappinessHalfPrice) >= 0)
                {
                    useWithBuy = true;
                    potionType = PotionType.HappinessHalf;
                    m_Price.text = HappinessHalfPrice.ToString();
                    m_PotionIcon.sprite = m_Icons[0];
                }
                else
                {
                    // Nothing is affordable, so the half price is shown but potionType stays None
                    // and a click opens the coin shop instead.
                    m_Price.text = HappinessHalfPrice.ToString();
                    m_PotionIcon.sprite = m_Icons[0];
                    useWithBuy = false;
                }
            }
            else
            {
                potionType = PotionType.HappinessHalf;
                m_PotionIcon.sprite = m_Icons[0];
                m_PricePanel.SetActive(false);
                // The count badge appears only for two or more potions. A single owned potion
                // shows neither a price nor a count.
                m_CountPanel.SetActive(count > 1);
                m_Count.text = count.ToString();
            }
        }
        else
        {
            int count = animalInfo[PotionType.HappinessFull];
            potionType = PotionType.HappinessFull;
            m_PotionIcon.sprite = m_Icons[1];
            m_PricePanel.SetActive(false);
            m_CountPanel.SetActive(count > 1);
            m_Count.text = count.ToString();
        }
    }

    private void Action()
    {
        if (potionType != PotionType.None)
        {
            if (useWithBuy)
            {
                OnBuyButtonClicked();
            }
            else
            {
                UseSelectedItem();
            }
        }
        else
        {
            if (WindowController.runtime.CurrentWindow != null)
            {
                WindowController.runtime.CloseCurrentWindow();
            }

            Shop.OnCoinButtonClicked();
        }
    }

    private void OnBuyButtonClicked()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);

        SingletonManual<MainManager>.Instance.AccountInfo.SpendCoins(potionType == PotionType.HappinessFull ? HappinessFullPrice : HappinessHalfPrice, CoinSpendType.BuyPotionInSleepPanel, potionType.ToString());

        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        // The bought potion is added to the inventory and then consumed through the normal use
        // path, which decrements the count again.
        animalInfo[potionType] = animalInfo[potionType] + 1;
        UseSelectedItem();
    }

    private void UseSelectedItem()
    {
        // With no potion left, only the offer is refreshed and nothing is applied.
        if (SingletonManual<MainManager>.Instance.AnimalInfo[potionType] <= 0)
        {
            Initialize();
            return;
        }

        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_potionSound);

        switch (potionType)
        {
            case PotionType.HappinessHalf:
                {
                    var lifeValue = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

                    // A half potion adds 0.5, capped at 1. For example, 0.7 becomes 1.0 and 0.3
                    // becomes 0.8.
                    lifeValue = Mathf.Clamp(lifeValue + 0.5f, 0, 1f);
                    SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(HappinessType.Sleep, lifeValue);
                }
                break;
            case PotionType.HappinessFull:
                {
                    SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(HappinessType.Sleep, 1);
                }
                break;
            default:
                break;
        }

        AnimalInfo animalInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        // The count is decremented after the effect is applied.
        animalInfo[potionType] = animalInfo[potionType] - 1;

        CheckSleepValue();

        // Initialize runs after the wake check. If sleep is now full it returns early and leaves
        // the button unchanged.
        Initialize();
    }

    private void CheckSleepValue()
    {
        // Returns early if the manager or its AnimalInfo no longer exists when this runs.
        if (SingletonManual<MainManager>.Instance == null || 
            SingletonManual<MainManager>.Instance.AnimalInfo == null) return;
        var currentHappyness = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        // Only a full sleep value ends sleep: the sleep flag is cleared and the pet is forced into
        // the Idle behaviour.
        if (currentHappyness >= 1.0f)
        {
            SingletonManual<MainManager>.Instance.AnimalInfo.SetSleep(false);
            SingletonManual<MainManager>.Instance.AnimalManager.ForceStartPlayerBehaviour(AnimalBehaviourType.Idle);
        }
    }
}
