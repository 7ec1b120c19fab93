using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using TorroRo;

/// <summary>
/// Сделан для того, чтобы представить разные типы настроек под одной крышей, а также сделать метод для их
/// сохранения и загрузки.
/// </summary>
public class Profile : WelmeTix.SingletonManual<Profile>
{
    /// <summary>
    /// Обходит все settings классы и для каждого у них вызывает Save(). После всего строки сохраняются.
    /// </summary>
    public void Save()
    {
        // Every stored key is wiped first because several lists write only entries 0..Count-1, and
        // dress flags are written only when true. Without this, entries removed since the last
        // save (higher indices, cleared flags) would survive and come back on the next load.
        m_prefsImpl.DeleteAll();
        SaveTo(m_prefsImpl);
    }

    /// <summary>
    /// Обходит все settings классы и для каждого у них вызывается Save().
    /// </summary>
    public void SaveTo(PlayerPrefsImpl prefsImpl)
    {
        AccountSettings.Save(prefsImpl);
        RoomSettings.Save(prefsImpl);
        AnimalInfoSettings.Save(prefsImpl);
        TutorialSettings.Save(prefsImpl);
        ApplicationSettings.Save(prefsImpl);
        MiniGamesSettings.Save(prefsImpl);
        AnalyticsSettings.Save(prefsImpl);
        DailyRewardSettings.Save(prefsImpl);
        // The backing store is flushed once, after every settings object has written its keys.
        prefsImpl.Save();
    }

    /// <summary>
    /// Загружает settings классы.
    /// </summary>
    public void LoadFrom(PlayerPrefsImpl prefsImpl)
    {
        TutorialSettings.Load(prefsImpl);
        AccountSettings.Load(prefsImpl);
        RoomSettings.Load(prefsImpl);
        AnimalInfoSettings.Load(prefsImpl);
        ApplicationSettings.Load(prefsImpl);
        MiniGamesSettings.Load(prefsImpl);
        AnalyticsSettings.Load(prefsImpl);
        DailyRewardSettings.Load(prefsImpl);
    }

    /// <summary>
    /// Пересоздает все settings классы со значениями по умолчанию.
    /// </summary>
    public void Reset()
    {
        TutorialSettings = new TutorialSettings();
        AccountSettings = new AccountSettings();
        RoomSettings = new RoomSettings();
        AnimalInfoSettings = new AnimalInfoSettings();
        ApplicationSettings = new ApplicationSettings();
        MiniGamesSettings = new MiniGamesSettings();
        AnalyticsSettings = new AnalyticsSettings();
        DailyRewardSettings = new DailyRewardSettings();
    }

    /// <summary>
    /// Больше ленивых инициализаций. Теперь все инциализируется в Awake с помощью Init.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        m_prefsImpl = new PlayerPrefsUnityObfImpl();
        // Fresh settings objects must exist before loading, since LoadFrom calls Load on each
        // property and a null property would throw.
        Reset();
        // Keys absent from storage fall back to each setting's default, so a first launch loads
        // the defaults.
        LoadFrom(m_prefsImpl);
    }

    protected override void DeInit()
    {
        base.DeInit();
        // After DeInit every settings property is null, so Save, SaveTo or LoadFrom on this
        // instance would throw until Init runs again.
        TutorialSettings = null;
        AccountSettings = null;
        RoomSettings = null;
        AnimalInfoSettings = null;
        ApplicationSettings = null;
        MiniGamesSettings = null;
        AnalyticsSettings = null;
        DailyRewardSettings = null;
    }

    /// <summary>
    /// Set in Init. Save both clears and writes through it, so Save must not run before Init.
    /// </summary>
    private PlayerPrefsImpl m_prefsImpl;

    #region Properties

    public ApplicationSettings ApplicationSettings { get; set; }

    public AccountSettings AccountSettings { get; set; }

    public RoomSettings RoomSettings { get; set; }

    public AnimalInfoSettings AnimalInfoSettings { get; set; }

    public TutorialSettings TutorialSettings { get; set; }

    public MiniGamesSettings MiniGamesSettings { get; set; }

    public AnalyticsSettings AnalyticsSettings { get; set; }

    public DailyRewardSettings DailyRewardSettings { get; set; }

    #endregion
}
