/*
 * Shows one offer board. Init stores the offer info and starts an asynchronous Resources load of
 * its art asset, and FillData then fills the background, headline and price. First-purchase offers
 * get no timer; every other offer gets a live countdown. The buy button starts a PurchaseManager
 * purchase and listens for a matching purchased product, which records the acceptance, plays a
 * sound and closes the board. Closing raises EventBoardClosed with a notification flag and then
 * destroys the board. Init must run before IsNotification or FillSharesNotification, because both
 * read the stored offer info.
 */
using System.Collections;
using System.IO;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class SharesBoard : MonoBehaviour
{
    #region events
    /// <summary>
    /// The argument is true when the board is closed by the close or back button. It is false after
    /// a purchase or when the countdown expires.
    /// </summary>
    public event System.Action<bool> EventBoardClosed;
    /// <summary>
    /// Raised after the item is filled in and the root is shown.
    /// </summary>
    public event System.Action EventSharesItemLoaded;
    #endregion

    #region editor
    [SerializeField]
    private GameObject m_root = null;
    [SerializeField]
    private Image m_background = null;
    [SerializeField]
    private Text m_headline = null;
    [SerializeField]
    private Text m_originPrice = null;
    [SerializeField]
    private Text m_newPrice = null;
    [SerializeField]
    private Text m_ordinalPrice = null;
    [SerializeField]
    private Text m_timer = null;
    [SerializeField]
    private WaitView m_waitView = null;
    [SerializeField]
    private Button m_closeButton = null;
    [SerializeField]
    private Button m_buyButton = null;
    [SerializeField]
    private AudioClip m_buySound = null;
    #endregion

    #region constant
    /// <summary>
    /// The offer's Name is appended to this folder to form the Resources path of its item asset.
    /// </summary>
    private const string SharesItemPath = "Scripts/Shares/Items/";
    #endregion

    #region variables
    /// <summary>
    /// Stays null until Init runs.
    /// </summary>
    private SharesTypeInfo m_typeInfo = null;
    /// <summary>
    /// Kept so OnDestroy can unload the asset that LoadSharesItem loaded.
    /// </summary>
    private SharesTypeItem m_sharesItem = null;

    /// <summary>
    /// These waits are cached and reused by the timer and availability coroutines.
    /// </summary>
    private readonly WaitForSeconds m_waitForSecond = new WaitForSeconds(1);
    private readonly WaitForSeconds m_waitForMinute = new WaitForSeconds(60);

    /// <summary>
    /// Localized unit suffixes, filled once in Awake.
    /// </summary>
    private string m_daysText = string.Empty;
    private string m_hoursText = string.Empty;
    private string m_minutesText = string.Empty;
    private string m_secondsText = string.Empty;
    #endregion

    /// <summary>
    /// True only for Holiday offers. The loader uses it to decide whether closing the board leaves
    /// a notification badge.
    /// </summary>
    public bool IsNotification
    {
        get
        {
            return m_typeInfo.SharesType == SharesType.Holiday;
        }
    }

    public void Init(SharesTypeInfo typeInfo)
    {
        m_typeInfo = typeInfo;
        StartCoroutine(LoadSharesItem());
    }

    /// <summary>
    /// The badge counts down to the same end time as this board's timer (StartDate + Duration) and
    /// gets no sprite.
    /// </summary>
    public void FillSharesNotification(SharesNotification notif)
    {
        notif.gameObject.SetActive(true);
        notif.Init(null, m_typeInfo.StartDate + m_typeInfo.Duration, m_typeInfo.Name);
    }

    #region unity
    protected void Awake()
    {
        m_waitView.gameObject.SetActive(false);

        m_daysText = "DaysShort".Translate();
        m_hoursText = "HoursShort".Translate();
        m_minutesText = "MinutesShort".Translate();
        m_secondsText = "SecondsShort".Translate();

        // The root stays hidden until the item asset is loaded and filled, so an empty board is
        // never shown.
        m_root.SetActive(false);
    }

    protected void Start()
    {
        m_waitView.EventTimeout += OnWaitViewTimeout;
        m_closeButton.onClick.AddListener(OnCloseButtonClicked);
        m_buyButton.onClick.AddListener(OnBuyButtonClicked);
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnEnable()
    {
        // Progress changes are followed only while the board is enabled, which keeps the
        // subscriptions paired with OnDisable.
        MainManager.Instance.PurchaseProcessor.EventPurchaseInProgressChanged += OnPurchaseInProgressChanged;
    }

    protected void OnDisable()
    {
        MainManager.Instance.PurchaseProcessor.EventPurchaseInProgressChanged -= OnPurchaseInProgressChanged;
    }

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        m_waitView.EventTimeout -= OnWaitViewTimeout;
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
        m_closeButton.onClick.RemoveListener(OnCloseButtonClicked);
        // The purchased listener is removed only when a matching product arrives, so it is also
        // dropped here in case the board dies with a purchase pending.
        MainManager.Instance.PurchaseProcessor.EventProductPurchased -= OnInappPurchased;

        if (m_sharesItem != null)
        {
            Resources.UnloadAsset(m_sharesItem);
        }
    }

    protected void Reset()
    {
        m_root = null;
        m_background = null;
        m_headline = null;
        m_originPrice = null;
        m_newPrice = null;
        m_ordinalPrice = null;
        m_timer = null;
        m_waitView = null;
        m_closeButton = null;
        m_buyButton = null;
        m_buySound = null;
    }
    #endregion

    private IEnumerator LoadSharesItem()
    {
        var name = m_typeInfo.Name;
        var itemPath = Path.Combine(SharesItemPath, name + "");
        var request = Resources.LoadAsync<SharesTypeItem>(itemPath);
        yield return request;

        // The loaded asset is taken as a SharesTypeItem and handed to FillData before the board is
        // revealed.
        var sharesItem = (SharesTypeItem)request.asset;
        FillData(sharesItem);
        m_root.SetActive(true);
        EventSharesItemLoaded.SafeInvoke();
    }

    private void FillData(SharesTypeItem sharesItem)
    {
        m_sharesItem = sharesItem;
        m_background.sprite = sharesItem.Background;
        // Resizes the image to the sprite's own pixel size.
        m_background.SetNativeSize();
        m_headline.text = m_sharesItem.Headline.Translate();
        var type = GetPurchaseType();
        // Both branches show only the ordinal price. They differ in the timer: it stays hidden for
        // first-purchase offers, and for other offers it counts down to the offer's end.
        if (m_typeInfo.SharesType == SharesType.FirstPurchase)
        {
            var totalPrice = SingletonGameObjectManual<PurchaseManager>.Instance.GetProductPrice(type);
            m_ordinalPrice.text = totalPrice;
            m_ordinalPrice.gameObject.SetActive(true);
            m_originPrice.gameObject.SetActive(false);
            m_newPrice.gameObject.SetActive(false);
            m_timer.gameObject.SetActive(false);
        }
        else
        {
            //OnlyOrdinal
            var totalPrice = SingletonGameObjectManual<PurchaseManager>.Instance.GetProductPrice(type);
            m_ordinalPrice.text = totalPrice;
            m_ordinalPrice.gameObject.SetActive(true);
            m_originPrice.gameObject.SetActive(false);
            m_newPrice.gameObject.SetActive(false);

            m_timer.gameObject.SetActive(true);
            StartCoroutine(UpdateTimer());
        }


        // When the product can't be bought yet, the buy button is disabled and CheckAvailability
        // re-enables it later.
        if (!SingletonGameObjectManual<PurchaseManager>.Instance.IsCanBuyProduct(type))
        {
            m_buyButton.interactable = false;
            StartCoroutine(CheckAvailability());
        }
    }

    /// <summary>
    /// First-purchase offers sell the NewPrice product and all others sell the OriginalPrice
    /// product. FillData, CheckAvailability, the buy click and the purchase callback all use this
    /// method, so they always agree.
    /// </summary>
    private PurchaseProductType GetPurchaseType()
    {
        if (m_typeInfo.SharesType == SharesType.FirstPurchase)
        {
            return m_typeInfo.NewPrice;
        }
        else
        {
            return m_typeInfo.OriginalPrice;
        }
    }

    #region buttons
    /// <summary>
    /// The end time is computed once. With more than a day left, the text shows days, hours and
    /// minutes and refreshes every minute; otherwise it shows hours, minutes and seconds every
    /// second. For example, 1 day 3 h 5 min left shows 01, 03 and 05, each followed by its
    /// localized suffix.
    /// </summary>
    private IEnumerator UpdateTimer()
    {
        var endTime = m_typeInfo.StartDate + m_typeInfo.Duration;
        while (true)
        {
            var timeLeft = endTime - System.DateTime.Now;
            // When the time has run out, the board closes without a notification.
            if (timeLeft.TotalSeconds < 0)
            {
                OnClose(false);
                Destroy(gameObject);
                yield break;
            }

            if (timeLeft.Days > 0)
            {
                m_timer.text = string.Format("{0:00}{3}:{1:00}{4}:{2:00}{5}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, m_daysText, m_hoursText, m_minutesText);
                yield return m_waitForMinute;
            }
            else
            {
                m_timer.text = string.Format("{0:00}{3}:{1:00}{4}:{2:00}{5}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds, m_hoursText, m_minutesText, m_secondsText);
                yield return m_waitForSecond;
            }
        }
    }

    /// <summary>
    /// The first check comes after one second, and the loop ends as soon as the product becomes
    /// buyable.
    /// </summary>
    private IEnumerator CheckAvailability()
    {
        while (true)
        {
            yield return m_waitForSecond;

            var purchType = GetPurchaseType();
            if (SingletonGameObjectManual<PurchaseManager>.Instance.IsCanBuyProduct(purchType))
            {
                m_buyButton.interactable = true;
                break;
            }
        }
    }

    /// <summary>
    /// The event fires before Destroy so listeners can still read the board, as the loader does
    /// with IsNotification.
    /// </summary>
    private void OnClose(bool withNotification)
    {
        EventBoardClosed.SafeInvoke(withNotification);
        Destroy(gameObject);
    }

    private void OnCloseButtonClicked()
    {
        OnClose(true);
    }

    private void OnBuyButtonClicked()
    {
        // A second purchase can't start while one is running.
        if (SingletonGameObjectManual<PurchaseManager>.Instance.IsPurchaseInProgress)
        {
            return;
        }
        // The listener is subscribed before BuyProduct, so a purchase reported during that call is
        // still caught.
        MainManager.Instance.PurchaseProcessor.EventProductPurchased += OnInappPurchased;
        SingletonGameObjectManual<PurchaseManager>.Instance.BuyProduct(GetPurchaseType());
    }

    private void OnInappPurchased(PurchaseProductType purchType)
    {
        // Purchases of other products are ignored, and the listener stays subscribed for them.
        if (purchType != GetPurchaseType())
        {
            return;
        }

        MainManager.Instance.PurchaseProcessor.EventProductPurchased -= OnInappPurchased;
        // The acceptance time is stored under the offer name. The loader skips holiday offers
        // accepted in the same calendar year.
        Profile.Instance.TutorialSettings.SharesAcceptTime[m_typeInfo.Name] = System.DateTime.Now;
        Profile.Instance.Save();
        SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
        OnClose(false);
    }

    private void OnPurchaseInProgressChanged(bool newValue)
    {
        // The wait overlay mirrors the purchase in-progress flag.
        m_waitView.gameObject.SetActive(newValue);
    }

    private void OnWaitViewTimeout()
    {
        m_waitView.gameObject.SetActive(false);
    }

    private void OnEscapeButtonPressed()
    {
        // The back button acts like the close button, so the close flag is true.
        OnCloseButtonClicked();
    }
    #endregion
}
