using System;
using UnityEngine;

#if UNITY_ANDROID
using Stores;
#endif

using Facebook.Unity;
using WelmeTix;
using TorroRo;

public class MainManager : SingletonManual<MainManager>
{
    #region Managers
    public FacebookController FacebookController { get; private set; }

    public MultiplayerManager MultiplayerManager { get; private set;}
    
    public AccountInfo AccountInfo { get; private set; }

    public AnimalInfo AnimalInfo { get; private set; }

    public TutorialStateInfo TutorialStateInfo { get; private set; }
    
    public AnimalManager AnimalManager { get; private set; }

    public BaseAnimalController PlayerAnimal { get { return AnimalManager.Player; } }

    public IARController ARController { get; set; }

    public PurchaseProcessor PurchaseProcessor { get; set; }

    #endregion

    public event Action<bool> EventApplicationPaused;

    public event Action EventApplicationQuit;

    public MainManager()
    {
        SingletonGameObjectManualLoader<BalanceManager>.InitInstance();

        SingletonManual<Profile>.Instance = new Profile();
        SingletonManual<ResourceManager>.Instance = new ResourceManager();

        FacebookController = new FacebookController();
        FacebookController.DisableLogging();
        FacebookController.Init();


        CommandsCacher.Init();

        MultiplayerManager = new MultiplayerManager();
        MultiplayerManager.Start();

        AccountInfo = new AccountInfo(Profile.Instance);
        AnimalInfo = new AnimalInfo(Profile.Instance);
        TutorialStateInfo = new TutorialStateInfo();
        AnimalManager = new AnimalManager();

        Launcher.EventApplicationPaused += OnApplicationPause;
        Launcher.EventApplicationQuit += OnApplicationQuit;

        SingletonGameObjectManual<GameInput>.InitInstance();
        SingletonGameObjectManualLoader<SoundController>.InitInstance();
        SingletonGameObjectManual<DebugMenu>.InitInstance();
        AnalyticsManager.InitInstance();
        MessageBoardManager.Instance = new MessageBoardManager();
        VideoMaker.Initialize();

        //Интерфейс для покупок напрямую из игры
        PurchaseManager.TryInitInstance();

        PurchaseProcessor = new PurchaseProcessor(SingletonGameObjectManual<PurchaseManager>.Instance);

        SingletonGameObject<AndroidBackButtonListener>.InitInstance();

        CheckFirstLaunch();

    }

    public void InitNotificationManager()
    {
        m_notificationManager = new NotificationManager();
    }

    private void CheckFirstLaunch()
    {
        if (Profile.Instance.ApplicationSettings.IsShouldUseKudan == null)
        {
            if (Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.Experience == 0)
            {
                Profile.Instance.ApplicationSettings.IsShouldUseKudan = false;
            }
            else
            {
                Profile.Instance.ApplicationSettings.IsShouldUseKudan = true;
            }
        }

        if (Profile.Instance.AnalyticsSettings.FirstLaunch)
        {
            AnalyticsManager.Instance.FirstLaunch();
        }
    }

    private NotificationManager m_notificationManager;

    #region Commands
    private void OnApplicationPause(bool isPause)
    {
        EventApplicationPaused.SafeInvoke(isPause);
        if (isPause == true)
        {
            Profile.Instance.Save();

            if (m_notificationManager != null)
            {
                m_notificationManager.InitializeNotificationSteps();
            }
        }
        if (!isPause && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    private void OnApplicationQuit()
    {
        AnalyticsManager.Instance.EndSession();
        EventApplicationQuit.SafeInvoke();
    }

    #endregion
}
