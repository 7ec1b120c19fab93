/*
 * Drives a settings overlay whose sub-panels, addressed by indices 0 to 4, are shown one at a time
 * over a dimmed map canvas. Start copies the current language, sound, music and login state into
 * the toggles before it subscribes to them, and OnDestroy unsubscribes and writes an edited animal
 * name back into the animal's keywords. Language toggles write a language name into the
 * localization singleton, sound toggles flip the sound controller, and the login toggle drives the
 * social login through a callback that re-syncs the toggle. Cloud sync is a chain of callbacks:
 * authenticate, check the status, confirm through the message board, sync, and for downloads
 * compare the device before applying.
 */
using System;
using System.Globalization;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Панель настроек профиля игрока и логики игрового процесса.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    #region Inspector members

    /// <summary>
    /// Группа канваса карты.
    /// </summary>
    [SerializeField]
    private CanvasGroup MapCanvas;

    /// <summary>
    /// Компонент индикатора ожидания.
    /// </summary>
    [SerializeField]
    private WaitView m_waitView;

    /// <summary>
    /// Language toggles. CheckLocalization switches on the one matching the current language, and
    /// switching one on by hand writes its language name into the localization service.
    /// </summary>
    [SerializeField]
    [Header("Localization")]
    private Toggle RussianToggle;

    [SerializeField]
    private Toggle EnglishToggle;

    [SerializeField]
    private Toggle ChineseToggle;

    [SerializeField]
    private Toggle FrenchToggle;

    [SerializeField]
    private Toggle GermanToggle;

    [SerializeField]
    private Toggle ItalianToggle;

    [SerializeField]
    private Toggle JapaneseToggle;

    [SerializeField]
    private Toggle KoreanToggle;

    [SerializeField]
    private Toggle PortugueseToggle;

    [SerializeField]
    private Toggle SpanishToggle;

    /// <summary>
    /// Sub-panels shown one at a time by SetActivePanel. The public openers use index 0 for
    /// profile, 1 for language, 2 for game settings, 3 for options and 4 for cloud sync, so the
    /// array needs at least five entries in that order.
    /// </summary>
    [SerializeField]
    [Header("Panels")]
    private GameObject[] m_panels;

    /// <summary>
    /// Show plays the state named Show and Hide plays the state named Hide, so those names must
    /// match states in this animator's controller.
    /// </summary>
    [SerializeField]
    private Animator panelAnimator;

    /// <summary>
    /// Sound and music toggles are set from the stored volumes. Their handlers ignore the new value
    /// and only flip the sound controller.
    /// </summary>
    [SerializeField]
    [Header("Settings")]
    private Toggle SoundToggle;

    [SerializeField]
    private Toggle MusicToggle;

    [SerializeField]
    private Toggle FacebookToggle;

    [SerializeField]
    [Header("Profile")]
    private InputField AnimalName;

    [SerializeField]
    private Text Age;

    [SerializeField]
    private Text Sex;

    [SerializeField]
    private Text Coins;

    [SerializeField]
    private Text Bones;

    /// <summary>
    /// Cloud sync buttons. Their handlers use m_cloudSync, which SetSyncPanel creates, so they work
    /// only after SetSyncPanel has run at least once.
    /// </summary>
    [SerializeField]
    [Header("Cloud sync")]
    private Button m_syncToCloud;

    [SerializeField]
    private Button m_syncFromCloud;

    #endregion Inspector members

    /// <summary>
    /// Клиент облачной синхронизации.
    /// </summary>
    private CloudSync m_cloudSync;

    /// <summary>
    /// Уведомления соц сети.
    /// </summary>
    private FacebookNotification m_facebook;

    /// <summary>
    /// Пропустить изменения компонента тоглера Фейсбука.
    /// </summary>
    private bool m_skipFacebook;

    /// <summary>
    /// Name typed into the input field. It stays empty until the user edits the field, and
    /// OnDestroy writes it back only when it is non-empty, so clearing the field leaves the stored
    /// name unchanged.
    /// </summary>
    private string m_animalName = string.Empty;

    /// <summary>
    /// Открыта ли панель.
    /// </summary>
    private bool isShow;

    /// <summary>
    /// Ссылка для открытия страницы сайта фейсбук.
    /// </summary>
    private const string FacebookUrl = "https://facebook.com/{0}";

    /// <summary>
    /// Имя сообщества на сайте фейсбук.
    /// </summary>
    private const string ComunityName = "DalrerioGame";

    #region Unity events

    /// <summary>
    /// Вызывается при инициализации экземпляра объекта.
    /// </summary>
    protected void Awake()
    {
    }

    /// <summary>
    /// Вызывается перед отрисовкой первого кадра сцены.
    /// </summary>
    protected void Start()
    {
        // Runs before any language listener is attached, so switching the matching toggle on here
        // does not call back into the localization setter.
        this.CheckLocalization();

        // These toggles are also set before their listeners are added, so nothing fires on load.
        // Only an exact volume of 1.0 counts as on, so a stored 0.5 shows the toggle off.
        this.SoundToggle.isOn = Profile.Instance.ApplicationSettings.SoundVolume == 1.0f;
        this.MusicToggle.isOn = Profile.Instance.ApplicationSettings.MusicVolume == 1.0f;
        this.FacebookToggle.isOn = MainManager.Instance.FacebookController.IsLoggedIn;

        this.SoundToggle.onValueChanged.AddListener(this.SoundToggleChanged);
        this.MusicToggle.onValueChanged.AddListener(this.MusicToggleChanged);
        this.FacebookToggle.onValueChanged.AddListener(this.FacebookToggleChanged);

        this.EnglishToggle.onValueChanged.AddListener(this.SetEnglishLanguage);
        this.RussianToggle.onValueChanged.AddListener(this.SetRussianLanguage);
        this.ChineseToggle.onValueChanged.AddListener(this.SetChineseLanguage);
        this.FrenchToggle.onValueChanged.AddListener(this.SetFrenchLanguage);
        this.GermanToggle.onValueChanged.AddListener(this.SetGermanLanguage);
        this.ItalianToggle.onValueChanged.AddListener(this.SetItalianLanguage);
        this.JapaneseToggle.onValueChanged.AddListener(this.SetJapaneseLanguage);
        this.KoreanToggle.onValueChanged.AddListener(this.SetKoreanLanguage);
        this.PortugueseToggle.onValueChanged.AddListener(this.SetPortugueseLanguage);
        this.SpanishToggle.onValueChanged.AddListener(this.SetSpanishLanguage);

        this.m_syncToCloud.onClick.AddListener(this.OnSyncToCloudButtonClicked);
        this.m_syncFromCloud.onClick.AddListener(this.OnSyncFromCloudButtonClicked);

        // The toggle is hidden entirely when the notification object reports it is not enabled,
        // but its listener stays attached either way.
        m_facebook = GameMenuUI.Instance.Facebook;
        this.FacebookToggle.gameObject.SetActive(m_facebook.IsEnable);

        // The animal's keywords must contain one of type Name, since First throws when nothing
        // matches. The field is filled before its listener is added, so m_animalName stays empty
        // here.
        AnimalName.text = MainManager.Instance.AnimalInfo.KeyWords.First(t => t.WordType == KeyWordType.Name).UserWord;
        AnimalName.onValueChanged.AddListener(this.OnNameInputValueChanged);
    }

    private void OnNameInputValueChanged(string newValue)
    {
        m_animalName = newValue;
    }

    /// <summary>
    /// Switches on the toggle whose language matches the service's current name. With no service it
    /// returns and leaves the toggles as set in the scene, and a name outside these ten matches no
    /// case, so no toggle is switched on.
    /// </summary>
    private void CheckLocalization()
    {
        if (Singleton<LocalizationService>.Instance == null)
        {
            return;
        }

        string currentLocalization = Singleton<LocalizationService>.Instance.Localization;

        switch (currentLocalization) {
            case "Russian":
                RussianToggle.isOn = true;
                break;

            case "English":
                EnglishToggle.isOn = true;
                break;

            case "Chinese":
                ChineseToggle.isOn = true;
                break;

            case "French":
                FrenchToggle.isOn = true;
                break;

            case "German":
                GermanToggle.isOn = true;
                break;

            case "Italian":
                ItalianToggle.isOn = true;
                break;

            case "Japanese":
                JapaneseToggle.isOn = true;
                break;

            case "Korean":
                KoreanToggle.isOn = true;
                break;

            case "Portuguese":
                PortugueseToggle.isOn = true;
                break;

            case "Spanish":
                SpanishToggle.isOn = true;
                break;
        }
    }

    /// <summary>
    /// Вызывается при активации компонента.
    /// </summary>
    protected void OnEnable()
    {
        // Refreshes the profile texts every time the panel object is enabled, not only on first
        // show.
        this.SetProfileInfo();
    }

    /// <summary>
    /// Вызывается при удалении компонента.
    /// </summary>
    protected void OnDestroy()
    {
        // Removes every listener added in Start, so the destroyed panel receives no further button
        // or toggle callbacks.
        this.m_syncFromCloud.onClick.RemoveListener(this.OnSyncFromCloudButtonClicked);
        this.m_syncToCloud.onClick.RemoveListener(this.OnSyncToCloudButtonClicked);

        this.SoundToggle.onValueChanged.RemoveListener(this.SoundToggleChanged);
        this.MusicToggle.onValueChanged.RemoveListener(this.MusicToggleChanged);
        this.FacebookToggle.onValueChanged.RemoveListener(this.FacebookToggleChanged);

        this.RussianToggle.onValueChanged.RemoveListener(this.SetRussianLanguage);
        this.EnglishToggle.onValueChanged.RemoveListener(this.SetEnglishLanguage);
        this.ChineseToggle.onValueChanged.RemoveListener(this.SetChineseLanguage);
        this.FrenchToggle.onValueChanged.RemoveListener(this.SetFrenchLanguage);
        this.GermanToggle.onValueChanged.RemoveListener(this.SetGermanLanguage);
        this.ItalianToggle.onValueChanged.RemoveListener(this.SetItalianLanguage);
        this.JapaneseToggle.onValueChanged.RemoveListener(this.SetJapaneseLanguage);
        this.KoreanToggle.onValueChanged.RemoveListener(this.SetKoreanLanguage);
        this.PortugueseToggle.onValueChanged.RemoveListener(this.SetPortugueseLanguage);
        this.SpanishToggle.onValueChanged.RemoveListener(this.SetSpanishLanguage);

        AnimalName.onValueChanged.RemoveListener(this.OnNameInputValueChanged);

        // An empty value means the field was never edited or was cleared, and in both cases the
        // stored name is kept. Otherwise the typed name replaces the Name keyword's user word,
        // which again requires such a keyword to exist.
        if (!string.IsNullOrEmpty(m_animalName))
        {
            MainManager.Instance.AnimalInfo.KeyWords.First(t => t.WordType == KeyWordType.Name).UserWord = m_animalName;
        }
    }

    /// <summary>
    /// Сбросить компоненты.
    /// </summary>
    protected void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so only these
        // three references are cleared and the other inspector fields keep their values.
        this.m_waitView = null;
        this.m_syncToCloud = null;
        this.m_syncFromCloud = null;
    }

    #endregion Unity events

    /// <summary>
    /// Заполняет поля ввода и информации в меню.
    /// </summary>
    private void SetProfileInfo()
    {
        // Устанавливает возраст животного.
        this.Age.text = Singleton<LocalizationService>.Instance.GetTextByKey(MainManager.Instance.AnimalInfo.AnimalAge.ToString());

        // Устанавливает пол животых.
        this.Sex.text = Singleton<LocalizationService>.Instance.GetTextByKey(MainManager.Instance.AnimalInfo.AnimalSex.ToString());

        // Устанавливает информацио о количестве валюты 'Тамабуки'..
        this.Coins.text = MainManager.Instance.AccountInfo.TamabuksCount.ToString();

        // Устанавливает информацио о количестве валюты 'Кости'.
        this.Bones.text = MainManager.Instance.AnimalInfo.BonesCount.ToString();
    }

    /// <summary>
    /// Включает/выключает звуки.
    /// </summary>
    /// <param name="arg0">Показатель звука.</param>
    private void SoundToggleChanged(bool arg0)
    {
        // The bool argument is ignored and each change flips the sound state, so the toggle and
        // the sound stay in step only if they started in step in Start.
        SingletonGameObjectManual<SoundController>.Instance.ToggleSoundObjects();
    }

    /// <summary>
    /// Включает/выключает фоновую музыку.
    /// </summary>
    /// <param name="arg0">Показатель музыки.</param>
    private void MusicToggleChanged(bool arg0)
    {
        // Same flip behavior as the sound toggle, applied to background music.
        SingletonGameObjectManual<SoundController>.Instance.ToggleMusic();
    }

    /// <summary>
    /// Изменяет значение входа в соц. сеть Facebook.
    /// </summary>
    /// <param name="arg0">Значение входа в соц. сеть.</param>
    private void FacebookToggleChanged(bool arg0)
    {
        // Set only while OnFacebookLoginChanged assigns isOn, so that programmatic update does not
        // start another login or logout.
        if (this.m_skipFacebook)
        {
            return;
        }

        // The branch follows the current login state, not the new toggle value arg0.
        if (this.m_facebook.IsLogined)
        {
            this.m_facebook.Logout();
        }
        else
        {
            // The handler is subscribed before Login, so a change raised during the call is still
            // caught. The toggle stays non-interactive until OnFacebookLoginChanged re-enables it,
            // which blocks a second login while one is pending.
            this.m_facebook.EventLoginChanged += this.OnFacebookLoginChanged;
            this.m_facebook.Login();
            this.FacebookToggle.interactable = false;
        }
    }

    /// <summary>
    /// Показывает панель с указанным индексом и скрывает остальные.
    /// </summary>
    /// <param name="index">Индекс панели.</param>
    private void SetActivePanel(int index)
    {
        // Deactivates every panel first, so with a valid index exactly one is active afterwards.
        // The index must be within m_panels or the array access throws.
        for (int i = 0; i < this.m_panels.Length; i++)
        {
            this.m_panels[i].SetActive(false);
        }

        this.m_panels[index].SetActive(true);
        // Show does nothing when the overlay is already up, so switching between panels does not
        // replay the animation.
        this.Show();
    }

    /// <summary>
    /// Получает индекс активной панели.
    /// </summary>
    /// <returns>Индекс активной панели.</returns>
    private int GetActivePanel()
    {
        // Returns the index of the first active panel, or -1 when none is active, as after Hide.
        for (int i = 0; i < this.m_panels.Length; i++)
        {
            if (this.m_panels[i].activeSelf)
            {
                return i;
            }
        }

        return -1;
    }

    #region Unity UI events

    /// <summary>
    /// Открывает окно профиля.
    /// </summary>
    public void SetProfilePanel()
    {
        // Pressing the profile button while the profile panel is showing closes the overlay, so
        // the button acts as a toggle. Otherwise the texts are refreshed before the panel appears.
        if (this.isShow && this.GetActivePanel() == 0)
        {
            this.Hide();
            return;
        }
        
        this.SetProfileInfo();
        this.SetActivePanel(0);
    }

    /// <summary>
    /// Открывает окно с языковыми настройками.
    /// </summary>
    public void SetLanquagePanel()
    {
        // Has no close-on-repeat check, unlike the profile, settings and sync openers, so a
        // repeated press just shows panel 1 again.
        this.SetActivePanel(1);
    }

    /// <summary>
    /// Открывает окно с игровыми настройками.
    /// </summary>
    public void SetSettingPanel()
    {
        if (this.isShow && this.GetActivePanel() == 2)
        {
            this.Hide();
            return;
        }

        this.SetActivePanel(2);
    }

    /// <summary>
    /// Открывает окно с облачной синхронизацией.
    /// </summary>
    public void SetSyncPanel()
    {
        // Same toggle behavior as the profile opener, applied to panel 4.
        if (this.isShow && this.GetActivePanel() == 4)
        {
            this.Hide();
            return;
        }

        // CloudSync is created on the first opening and reused afterwards. The sync button
        // handlers depend on it existing.
        if (this.m_cloudSync == null)
        {
            this.m_cloudSync = new CloudSync();
        }

        this.SetActivePanel(4);
    }

    /// <summary>
    /// Открывает окно с паролем и подключением к соц. сетям.
    /// </summary>
    public void SetOptions()
    {
        // Shows panel 3 with no close-on-repeat check.
        this.SetActivePanel(3);
    }

    /// <summary>
    /// Показывает контроллер.
    /// </summary>
    public void Show()
    {
        // Guarded so repeated calls do not replay the Show animation or reset the dimming.
        if (this.isShow)
        {
            return;
        }

        this.isShow = true;
        this.panelAnimator.Play("Show");
        // Dims the map to half opacity while the overlay is up. Hide restores full opacity.
        this.MapCanvas.alpha = 0.5f;
    }

    /// <summary>
    /// Скрывает контроллер.
    /// </summary>
    public void Hide()
    {
        if (this.isShow == false)
        {
            return;
        }

        this.isShow = false;
        // Deactivates all panels, so GetActivePanel returns -1 until a panel is opened again.
        for (int i = 0; i < this.m_panels.Length; i++)
        {
            this.m_panels[i].SetActive(false);
        }

        this.panelAnimator.Play("Hide");
        this.MapCanvas.alpha = 1.0f;
    }

    /// <summary>
    /// Устанавливает язык игры - Английский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetEnglishLanguage(bool arg0)
    {
        // Only a true value sets the language. The false event from a toggle turning off is
        // ignored and changes nothing, and the same pattern holds for every language setter below.
        if (arg0 == false)
        {
            return;
        }

        // The name written here is one CheckLocalization recognizes, so a later CheckLocalization
        // can select this toggle again.
        Singleton<LocalizationService>.Instance.Localization = "English";
    }

    /// <summary>
    /// Устанавливает язык игры - Русский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetRussianLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Russian";
    }

    /// <summary>
    /// Устанавливает язык игры - Китайский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetChineseLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Chinese";
    }

    /// <summary>
    /// Устанавливает язык игры - Французский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetFrenchLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "French";
    }

    /// <summary>
    /// Устанавливает язык игры - Немецкий.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetGermanLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "German";
    }

    /// <summary>
    /// Устанавливает язык игры - Итальянский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetItalianLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Italian";
    }

    /// <summary>
    /// Устанавливает язык игры - Японский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetJapaneseLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Japanese";
    }

    /// <summary>
    /// Устанавливает язык игры - Корейский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetKoreanLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Korean";
    }

    /// <summary>
    /// Устанавливает язык игры - Португальский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetPortugueseLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Portuguese";
    }

    /// <summary>
    /// Устанавливает язык игры - Испанский.
    /// </summary>
    /// <param name="arg0">Значение утановки языка.</param>
    public void SetSpanishLanguage(bool arg0)
    {
        if (arg0 == false)
        {
            return;
        }

        Singleton<LocalizationService>.Instance.Localization = "Spanish";
    }

    /// <summary>
    /// Открывает страницу сайта фейсбук.
    /// </summary>
    public void OpenSitePage()
    {
        // Inserts the community name into the {0} slot of the page template and opens the result
        // with the platform's URL handler.
        string openUrl = string.Format(FacebookUrl, ComunityName);
        Application.OpenURL(openUrl);
    }

    /// <summary>
    /// Отправляет сообшение на техподдержку.
    /// </summary>
    public void SendSupportMail()
    {
        this.SendSupportEmail("support@game-support.example");
    }

    /// <summary>
    /// Отправляет сообщение на указанную почту.
    /// </summary>
    /// <param name="emailAddress">Email адрeс получателя.</param>
    private void SendSupportEmail(string emailAddress)
    {
        string subject = "Question to Dalrerio Team";
        string body = "*Write you question this*";

        // Subject and body are escaped separately, so characters such as & or = inside them cannot
        // break the query string of the mailto link.
        subject = this.MyEscapeURL(subject);
        // The body adds the device model and operating system from SystemInfo after the
        // placeholder text, separated by blank lines, before it is escaped.
        string bodyText = this.MyEscapeURL(body + "\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");
        Application.OpenURL("mailto:" + emailAddress + "?subject=" + subject + "&body=" + bodyText);
    }

    /// <summary>
    /// Экранирует текст для URL, кодируя пробелы как %20.
    /// </summary>
    /// <param name="url">Текст для экранирования.</param>
    /// <returns>Экранированный текст.</returns>
    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    #region Cloud synchronization

    /// <summary>
    /// Shows the wait indicator and authenticates first, and the upload continues in
    /// OnSyncToCloudAuthed.
    /// </summary>
    private void OnSyncToCloudButtonClicked()
    {
        this.m_waitView.gameObject.SetActive(true);
        this.m_cloudSync.Auth(this.OnSyncToCloudAuthed);
    }

    /// <summary>
    /// Download counterpart of the upload button, continuing in OnSyncFromCloudAuthed.
    /// </summary>
    private void OnSyncFromCloudButtonClicked()
    {
        this.m_waitView.gameObject.SetActive(true);
        this.m_cloudSync.Auth(this.OnSyncFromCloudAuthed);
    }

    /// <summary>
    /// Decides by CloudStatus rather than by the isAuthed argument. Unauthed offers a way to open
    /// the cloud settings, no internet shows a notice, and any other status asks to confirm the
    /// upload.
    /// </summary>
    private void OnSyncToCloudAuthed(bool isAuthed)
    {
        this.m_waitView.gameObject.SetActive(false);

        if (this.m_cloudSync.CloudStatus == CloudStatus.Unauthed)
        {
            // OnOpenCloudSettingsClicked is passed as the second callback, so this message can
            // open the cloud settings.
            MessageBoardManager.Instance.Show(MessageBoardType.CloudNotAuthed, (System.Action)null, this.OnOpenCloudSettingsClicked);
            return;
        }

        if (this.m_cloudSync.CloudStatus == CloudStatus.NoInternet)
        {
            MessageBoardManager.Instance.Show(MessageBoardType.CloudNoInternet);
            return;
        }

        MessageBoardManager.Instance.Show(MessageBoardType.CloudConfirmSyncTo, this.OnCloudConfirmSyncTo);
    }

    private void OnSyncFromCloudAuthed(bool isAuthed)
    {
        this.m_waitView.gameObject.SetActive(false);

        // The status is checked only when the cloud reports no content. If content is already
        // known, the confirmation is shown whatever the status is.
        if (!this.m_cloudSync.IsHasContent)
        {
            if (this.m_cloudSync.CloudStatus == CloudStatus.Unauthed)
            {
                MessageBoardManager.Instance.Show(MessageBoardType.CloudNotAuthed, (System.Action)null, this.OnOpenCloudSettingsClicked);
                return;
            }

            if (this.m_cloudSync.CloudStatus == CloudStatus.NoInternet)
            {
                MessageBoardManager.Instance.Show(MessageBoardType.CloudNoInternet);
                return;
            }
        }

        MessageBoardManager.Instance.Show(MessageBoardType.CloudConfirmSyncFrom, this.OnCloudConfirmSyncFrom);
    }

    private void OnCloudConfirmSyncTo()
    {
        this.m_waitView.gameObject.SetActive(true);
        // The upload result is not inspected, and completion only hides the wait indicator.
        this.m_cloudSync.SyncToCloud(this.OnCloudSyncToCompleted);
    }

    private void OnCloudSyncToCompleted(bool result)
    {
        this.m_waitView.gameObject.SetActive(false);
    }

    private void OnCloudConfirmSyncFrom()
    {
        this.m_waitView.gameObject.SetActive(true);
        // Checks the cloud snapshot first, which reports its sync time. Nothing is applied until
        // the user confirms after OnCloudSyncFromCompleted.
        this.m_cloudSync.CheckSyncFromCloud(this.OnCloudSyncFromCompleted);
    }

    private void OnCloudSyncFromCompleted(DateTime syncTime)
    {
        this.m_waitView.gameObject.SetActive(false);

        // Checks run in order: no content, then a snapshot from this same device. Only a snapshot
        // from another device reaches the apply confirmation.
        if (!this.m_cloudSync.IsHasContent)
        {
            MessageBoardManager.Instance.Show(MessageBoardType.CloudNoContent);
            return;
        }

        if (!this.m_cloudSync.IsOtherDevice)
        {
            MessageBoardManager.Instance.Show(MessageBoardType.CloudSameDevice);
            return;
        }

        // The sync time is formatted in the current culture and passed as text to the confirmation
        // message.
        string syncDateString = syncTime.ToString(CultureInfo.CurrentCulture);
        MessageBoardManager.Instance.Show(MessageBoardType.CloudConfirmApply, this.OnCloudConfirmApply, null, syncDateString);
    }

    private void OnCloudConfirmApply()
    {
        // This is where the download is actually applied, and the wait indicator is not shown for
        // this step.
        this.m_cloudSync.SyncFromCloud(this.OnSyncedFromCloud);
    }

    private void OnSyncedFromCloud(bool result)
    {
        // On success the first level is loaded again through LoadManager, and on failure nothing
        // happens.
        if (result)
        {
            LoadManager.LoadFirstLevel(15);
        }
    }

    private void OnOpenCloudSettingsClicked()
    {
        this.m_cloudSync.OpenSettings();
    }

#endregion Cloud synchronization

#region Facebook login/logout callback

    private void OnFacebookLoginChanged()
    {
        // Unsubscribes first, so the handler runs once per login attempt. m_skipFacebook is raised
        // around the isOn assignment so FacebookToggleChanged ignores it, and then the toggle
        // becomes interactive again.
        this.m_facebook.EventLoginChanged -= this.OnFacebookLoginChanged;
        this.m_skipFacebook = true;
        FacebookToggle.isOn = this.m_facebook.IsLogined;
        this.FacebookToggle.interactable = true;
        this.m_skipFacebook = false;
    }

#endregion Facebook login/logout callback

    #endregion Unity UI events
}
