/*
 * Shows a purchase panel whose buy button, close buttons and back-button listener are turned into
 * EventBought and EventClosed for the owning view. On Start it shows a loading indicator and
 * requests a JSON description of a dog. The reply is parsed into DogInfo and fills the name, sex,
 * age and location texts, then the avatar image is loaded through AvatarContainer. The parsed data
 * is kept in a static field, so later instances skip the request. The image and text groups stay
 * hidden until the avatar arrives.
 */
using System;
using System.Collections;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ShopElbi : MonoBehaviour
{
    public event Action EventBought;

    public event Action EventClosed;

    [SerializeField]
    private Button[] m_closeButtons = new Button[0];
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private GameObject m_clocks;
    [SerializeField]
    private GameObject m_imageGroup;
    [SerializeField]
    private RawImage m_image;
    [SerializeField]
    private GameObject m_textGroup;
    [SerializeField]
    private Text m_buyText;
    [SerializeField]
    private Text m_nameSexText;
    [SerializeField]
    private Text m_ageText;
    [SerializeField]
    private Text m_locationText;

    private readonly AvatarContainer m_avatarContainer = new AvatarContainer();

    /// <summary>
    /// Static, so shared by every instance. It stays null after a network error or a null parse
    /// result, so the next Start requests again.
    /// </summary>
    private static DogInfo s_dogInfo;

    private readonly JsonReader m_jsonReader = new JsonReader();

    /// <summary>
    /// Write-only; it only toggles the buy button's interactable flag.
    /// </summary>
    public bool IsBuyable
    {
        set { m_buyButton.interactable = value; }
    }

    public string Price
    {
        // Example: a value of "0.99" gives the translation of "Buy", a space, then "0.99".
        set { m_buyText.text = string.Format("{0} {1}", "Buy".Translate(), value); }
    }

    /// <summary>
    /// Lets other code raise the same EventBought as a click.
    /// </summary>
    public void Buy()
    {
        OnBuyButtonClicked();
    }

    private string DogInfoUrl
    {
        get { return string.Format("http://{0}/{1}", ServerAddress.Web("203.0.113.10"), "elbi/dog_info.php"); }
    }

    protected void Awake() { }

    /// <summary>
    /// Listeners are added here and removed in OnDestroy. The loading indicator is shown before
    /// loading starts, because cached data can fill the panel immediately.
    /// </summary>
    protected void Start()
    {
        foreach (var closeButton in m_closeButtons)
        {
            closeButton.onClick.AddListener(OnCloseButtonClicked);
        }

        m_buyButton.onClick.AddListener(OnBuyButtonClicked);

        m_clocks.SetActive(true);
        m_imageGroup.SetActive(false);
        m_textGroup.SetActive(false);

        LoadDogData();
    }

    protected void OnEnable()
    {
        // Registered only while the panel is enabled and removed in OnDisable.
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDisable()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
        foreach (var closeButton in m_closeButtons)
        {
            closeButton.onClick.RemoveListener(OnCloseButtonClicked);
        }
        m_avatarContainer.DeInit();
    }

    protected void Reset()
    {
        m_closeButtons = new Button[0];
        m_buyButton = null;
        m_clocks = null;
        m_imageGroup = null;
        m_image = null;
        m_textGroup = null;
        m_nameSexText = null;
        m_ageText = null;
        m_locationText = null;
    }

    private void LoadDogData()
    {
        if (s_dogInfo != null)
        {
            OnDogDataLoaded();
            return;
        }

        StartCoroutine(LoadDogDataIter());
    }

    /// <summary>
    /// If there is a network error or a null parse result, the coroutine stops and the loading
    /// indicator stays visible.
    /// </summary>
    private IEnumerator LoadDogDataIter()
    {
        var request = UnityWebRequest.Get(DogInfoUrl);
        var async = request.Send();
        yield return async;

        if (request.isNetworkError)
        {
            yield break;
        }

        var respond = request.downloadHandler.text;
        s_dogInfo = m_jsonReader.Read<DogInfo>(respond);
        if (s_dogInfo == null)
        {
            yield break;
        }

        OnDogDataLoaded();
    }

    private void OnCloseButtonClicked()
    {
        EventClosed.SafeInvoke();
    }

    private void OnBuyButtonClicked()
    {
        EventBought.SafeInvoke();
    }

    private void OnDogDataLoaded()
    {
        // The sex enum name is used as the translation key, for example "Female".
        var translate = s_dogInfo.sex.ToString().Translate();
        m_nameSexText.text = string.Format("{0}, {1}", s_dogInfo.name, translate);
        m_ageText.text = string.Format("{0} ({1}): {2}", "Age".Translate(), s_dogInfo.age.AgeText, s_dogInfo.age.Age);
        m_locationText.text = s_dogInfo.location;
        m_avatarContainer.LoadImageCache(s_dogInfo.image, OnDogAvatarLoaded);
    }

    /// <summary>
    /// Swaps the loading indicator for the filled image and text groups.
    /// </summary>
    private void OnDogAvatarLoaded(Texture2D texture)
    {
        m_image.texture = texture;
        m_clocks.SetActive(false);
        m_imageGroup.SetActive(true);
        m_textGroup.SetActive(true);
    }

    private void OnEscapeButtonPressed()
    {
        OnCloseButtonClicked();
    }

#pragma warning disable 0649

    [Serializable]
    private class DogInfo
    {
        public string image;
        public string name;
        public DogSex sex;
        public DogAge age;
        public string location;

#pragma warning restore 0649
        public enum DogSex
        {
            Male = 0,

            Female = 1
        }
    }

    [Serializable]
    private class DogAge
    {
        public int year;
        public int month;

        /// <summary>
        /// Reports months when year is 0, otherwise whole years with months dropped. Year 0, month
        /// 7 gives 7 with the "Months" label; year 2, month 5 gives 2 with "Years".
        /// </summary>
        public string AgeText
        {
            get { return year == 0 ? "Months".Translate() : "Years".Translate(); }
        }

        public int Age
        {
            get { return year == 0 ? month : year; }
        }
    }
}
