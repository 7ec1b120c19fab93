/*
 * Runs the main game HUD: it wires the menu buttons to scene loads, the shop window and the speech
 * recognizer. It keeps the bones and tamabuks labels in step with the game data. Each time the HUD
 * is enabled, it runs a chain of onboarding, tutorial, daily reward and disease prompts. Awake
 * registers everything and then deactivates the object; OnAnimalSet turns it back on, and that
 * activation runs OnEnable → CheckCurrentState → RunUpShowStates → CheckTutorial. Spoken words
 * flow from OnPartRecognized to OnWordRecognized, which validates them, then to the
 * OnWordRecognizedEnum coroutine, which starts the behaviour and charges bones and sleep. Shared
 * state is the static Instance and isFirstOpen, plus the m_isWaitingDisease flag that several
 * handlers set and clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.Advertisements;


using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The one live HUD is reachable through Instance, which is set in Awake while the object is still
/// inactive and cleared in OnDestroy.
/// </summary>
public class GameMenuUI : MonoBehaviour
{
    #region Serialize fields

    /// <summary>
    /// UIExclaimButton supplies both the clickable Button and the exclamation mark that
    /// UpdateShopButton toggles.
    /// </summary>
    [SerializeField]
    private UIExclaimButton         m_shopButton            = null;
    [SerializeField]
    private Button                  m_experienceButton      = null;
    [SerializeField]
    private UIExclaimButton         m_designerButton        = null;
    [SerializeField]
    private Button                  m_bonesButton           = null;
    [SerializeField]
    private Button                  m_coinsButton           = null;
    [SerializeField]
    private FacebookNotification    m_facebook              = null;
    [SerializeField]
    private Button                  m_switchARButton        = null; 
    [SerializeField]
    private Button                  m_leftBottomGroupButton = null;
    [SerializeField]
    private Button                  m_bathroomButton        = null; 
    [SerializeField]
    private Button                  m_openMapButton         = null; 
    [SerializeField]
    private Button                  m_educationButton       = null; 
    [SerializeField]
    private Button                  m_miniGamesButton       = null;

    /// <summary>
    /// The recognizer's own button is the only registered button that does not stop recognition
    /// when pressed. Its AdditionalValidator is set to SpeechRecognitionWarning.
    /// </summary>
    [SerializeField]
    private AnimalSpeechRecognizer m_recognizer             = null;

    [SerializeField]
    private Button                  m_centerBottomGroupButton   = null;
    [SerializeField]
    private Button                  m_eatButton                 = null;
    [SerializeField]
    private Button                  m_wcButton                  = null;
    [SerializeField]
    private Button                  m_sleepButton               = null;
    [SerializeField]
    private Button                  m_playButton                = null;

    [SerializeField]
    private Button                  m_rightBottomGroupButton    = null;
    [SerializeField]
    private Button                  m_screenshotButton          = null;
    [SerializeField]
    private Button                  m_openSelfieButton          = null; 
    [SerializeField]
    private Button                  m_dailyQuestButton          = null;


    /// <summary>
    /// m_Bones and m_BonesMenu always show the same bones count and are written together.
    /// </summary>
    [Header("Value viewers")]
    [SerializeField]
    private Text                    m_Tamabuks              = null;
    [SerializeField]
    private Text                    m_Bones                 = null;
    [SerializeField]
    private Text                    m_BonesMenu             = null;

    /// <summary>
    /// Alarm is triggered when a recognized word is refused because the bones count is below
    /// WordRecognizingPrice.
    /// </summary>
    [SerializeField]
    private PositionAnimation       m_bonesIndicator        = null;

    [SerializeField]
    private ARTrackSearchingView    m_trackSearchView       = null;

    [SerializeField]
    private SharesBoardLoader       m_sharesLoader          = null;

    /// <summary>
    /// Shown when recognition starts and hidden 0.4 s after a failed recognition, through
    /// StopBonesPanel.
    /// </summary>
    [SerializeField]
    private PanelAnimationUI        m_bonesInfo             = null;

    #endregion

    #region Fields

    /// <summary>
    /// Filled in Awake. Every entry except the recognizer's button gets OnNonRecButtonPressed, so
    /// tapping any other HUD button stops listening. OnDestroy removes that listener from each
    /// entry.
    /// </summary>
    private readonly List<Button>   m_buttons               = new List<Button>();
    /// <summary>
    /// Makes the shares board's OnMainHUDShowed run at most once per HUD instance, and only after
    /// T_23 is complete.
    /// </summary>
    private bool                    m_isSharesShown         = false;
    /// <summary>
    /// When true, the next player animation end may pop the disease message. OnEnable and
    /// OnHealDiseaseClicked set it; showing the message, overeating and buying a potion clear it.
    /// </summary>
    private bool                    m_isWaitingDisease      = false;

    /// <summary>
    /// Static, so it outlives this component. After the LevelUp behaviour has been forced once,
    /// later enables go straight to CheckTutorial.
    /// </summary>
    private static bool             isFirstOpen             = false;

    /// <summary>
    /// Initialised in Start and released in OnDestroy.
    /// </summary>
    private StoreRateController     m_storeRate             = new StoreRateController();
    /// <summary>
    /// Set in OnWordRecognized and read again by the coroutine after its one-second wait. While it
    /// is true, the sleep check and both charges are skipped.
    /// </summary>
    private bool                    IsSpeechComandTutorialActive= false;

    #endregion


    #region Events

    /// <summary>
    /// Raised only for words that pass the sleep, age and price checks, and before the behaviour
    /// starts or mini games load.
    /// </summary>
    public event Action<KeyWordType> EventWordRecognized;

    #endregion

    #region Properties


    public FacebookNotification Facebook
    {
        get
        {
            return m_facebook;
        }
    }

    public static GameMenuUI Instance { get; private set; }

    #endregion

    #region Methods

    #region Unity Methods

    protected void Awake()
    {
        // The list order has no effect; the list only drives the shared stop-recognition listener
        // and its removal.
        m_buttons.Add(m_bonesButton);
        m_buttons.Add(m_shopButton.Button);
        m_buttons.Add(m_experienceButton);
        m_buttons.Add(m_designerButton.Button);
        m_buttons.Add(m_coinsButton);


        m_buttons.Add(m_leftBottomGroupButton);
        m_buttons.Add(m_bathroomButton);
        m_buttons.Add(m_openMapButton);
        m_buttons.Add(m_educationButton);
        m_buttons.Add(m_miniGamesButton);
        m_buttons.Add(m_recognizer.Button);

        m_buttons.Add(m_centerBottomGroupButton);
        m_buttons.Add(m_eatButton);
        m_buttons.Add(m_wcButton);
        m_buttons.Add(m_sleepButton);
        m_buttons.Add(m_playButton);

        m_buttons.Add(m_rightBottomGroupButton);
        m_buttons.Add(m_screenshotButton);
        m_buttons.Add(m_openSelfieButton);


        
        m_buttons.Add(m_switchARButton);
        m_buttons.Add(m_dailyQuestButton);

        foreach (Button button in m_buttons)
        {
            // Skips the recognizer's own button so that pressing it does not call StopRecognizing.
            if (button == m_recognizer.Button)
            {
                continue;
            }
            button.onClick.AddListener(OnNonRecButtonPressed);
        }

        // While the education warning is pending, the check returns false and shows a message
        // instead.
        m_recognizer.AdditionalValidator = SpeechRecognitionWarning;
        m_recognizer.EventPartRecognized += OnPartRecognized;
        m_bonesButton.onClick.AddListener(OnThrowBones);
        m_coinsButton.onClick.AddListener(OnCoinButtonClicked);
        m_educationButton.onClick.AddListener(OnEducationButtonClicked);
        m_miniGamesButton.onClick.AddListener(OnMiniGamesButtonClicked);
        m_shopButton.onClick.AddListener(OnShopButtonClicked);
        m_bathroomButton.onClick.AddListener(OnBathroomButton);
        m_switchARButton.onClick.AddListener(OnSwitchARClicked);
        m_openSelfieButton.onClick.AddListener(OpenSelfieSceneClicked);
        m_openMapButton.onClick.AddListener(OpenMapSceneClicked);
        m_experienceButton.onClick.AddListener(OnExperienceMapClicked);
        m_designerButton.onClick.AddListener(OnDesignerButtonClicked);
        m_dailyQuestButton.onClick.AddListener(OnDailyQuestButtonClicked);

        // Lets the HUD show a pending disease message once an animation finishes (see
        // OnAnimationEnded).
        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerAnimationEnded += OnAnimationEnded;

        AnimalInfo petInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        // Labels are filled before subscribing. These Awake subscriptions last until OnDestroy, so
        // the labels keep updating even while the HUD is inactive.
        m_Bones.text        = petInfo.BonesCount.ToString();
        m_BonesMenu.text    = petInfo.BonesCount.ToString();
        petInfo.EventBonesCountChanged += OnBonesCountChanged;

        m_Tamabuks.text = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount.ToString();
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnTamabucksCountChanged;

        // The designer entry exists only in the AR room scene.
        if (LoadManager.CurrentScene != SceneNames.ARRoom)
        {
            m_designerButton.gameObject.SetActive(false);
        }



        // Assigned before the object is deactivated, so other code can reach the HUD while it is
        // hidden.
        Instance = this;

        // OnAnimalSet removes itself and reactivates the object, which runs OnEnable.
        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerAnimalSet += OnAnimalSet;
        

        // Deactivating here defers OnEnable, and so the whole tutorial chain, until the player
        // animal is set.
        gameObject.SetActive(false);
    }

    protected void Start()
    {

        // Without a gyroscope the AR switch is only dimmed to half alpha. It stays clickable, and
        // OnSwitchARClicked then shows the GyroNotPresent message in the AR room.
        if (!SystemInfo.supportsGyroscope)
        {
            Color c = m_switchARButton.image.color;
            c.a = 0.5f;
            m_switchARButton.image.color = c;
        }
        m_storeRate.Init();

        // The `as` cast yields null for any other controller type, in which case the track search
        // view is left uninitialised.
        var kitControl = SingletonManual<MainManager>.Instance.ARController as ARKitController;
        if (kitControl!=null)
        {
            m_trackSearchView.Init(kitControl);
        }

        // Paired with PopListener in OnDestroy.
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
        
    }

    protected void OnEnable()
    {
        // Runs first so the onboarding and tutorial flow starts on every enable, including the one
        // after the shop closes.
        CheckCurrentState();
        UpdateShopButton();
        UpdateDesignerButton();
        AnimalInfo petInfo = SingletonManual<MainManager>.Instance.AnimalInfo;

        // The labels are rewritten from the current values on every enable.
        m_Bones.text     = SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount.ToString();
        m_BonesMenu.text = SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount.ToString();
        m_Tamabuks.text  = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount.ToString();

        // These subscriptions are paired with the removals in OnDisable, so they only fire while
        // the HUD is visible.
        m_recognizer.EventRecognitionStarted += ShowBonesInfo;
        m_recognizer.EventWordRecognizeFailed += HideBonesInfo;

        Singleton<ExperienceManager>.Instance.EventLevelChanged += OnAnimalLevelChanged;

        petInfo.EventDiseaseValueChanged += OnDiseaseValueChanged;

        // Arms the disease prompt. Healed and Overeating are handled at once; any other state
        // waits for the next animation end. For example, Healed calls OnDiseaseValueChanged, which
        // resets DiseaseValue to Normal.
        m_isWaitingDisease = true;
        switch (petInfo.DiseaseValue)
        {
            case DiseaseState.Healed:
            case DiseaseState.Overeating:
                OnDiseaseValueChanged(petInfo.DiseaseValue);
                break;
        }

        // Level 0 hides the AR switch; level 1 and above show it.
        m_switchARButton.gameObject.SetActive(Singleton<ExperienceManager>.Instance.AnimalLevel >= 1);

        // This handler is added on each enable and removed in OnDisable, alongside the
        // Awake-lifetime OnTamabucksCountChanged.
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += TamabuksCountChanged;

        Singleton<DailyQuestManager>.Instance.OnDailyQuestStatus += OnQuestStatusChanged;
    }

    /// <summary>
    /// Ignores its argument and reads the current count from AccountInfo instead.
    /// </summary>
    private void TamabuksCountChanged(int obj)
    {
        m_Tamabuks.text = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount.ToString();
    }

    /// <summary>
    /// Undoes the OnEnable subscriptions, and also removes OnBehaviourEnded, which
    /// OnEducationButtonClicked may have added. That removal is skipped when no player animal
    /// exists.
    /// </summary>
    protected void OnDisable()
    {
        Singleton<DailyQuestManager>.Instance.OnDailyQuestStatus -= OnQuestStatusChanged;
        Singleton<ExperienceManager>.Instance.EventLevelChanged -= OnAnimalLevelChanged;
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= TamabuksCountChanged;

        if (SingletonManual<MainManager>.Instance.PlayerAnimal!=null)
        {
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= OnBehaviourEnded;
        }
        SingletonManual<MainManager>.Instance.AnimalInfo.EventDiseaseValueChanged   -= OnDiseaseValueChanged;

        m_recognizer.EventRecognitionStarted    -= ShowBonesInfo;
        m_recognizer.EventWordRecognizeFailed   -= HideBonesInfo;
    }

    /// <summary>
    /// Undoes the Awake and Start registrations.
    /// </summary>
    protected void OnDestroy()
    {

        Instance = null;
        // TryInstance is checked before Instance, so PopListener only runs when the listener
        // object still exists.
        if (SingletonGameObject<AndroidBackButtonListener>.TryInstance!=null)
        {
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        }
        m_storeRate.DeInit();
        if (SingletonManual<MainManager>.Instance!=null)
        {
            SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerAnimalSet -= OnAnimalSet;
        }

        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerAnimationEnded -= OnAnimationEnded;

        // The recognizer's button is included here, although Awake never gave it this listener.
        foreach (Button button in m_buttons)
        {
            button.onClick.RemoveListener(OnNonRecButtonPressed);
        }

        m_coinsButton.onClick.RemoveListener(OnCoinButtonClicked);

        m_bonesButton               .onClick.RemoveListener(OnThrowBones);
        m_openMapButton             .onClick.RemoveListener(OpenMapSceneClicked);
        m_openSelfieButton          .onClick.RemoveListener(OpenSelfieSceneClicked);
        m_shopButton                .onClick.RemoveListener(OnShopButtonClicked);
        m_miniGamesButton           .onClick.RemoveListener(OnMiniGamesButtonClicked);
        m_switchARButton            .onClick.RemoveListener(OnSwitchARClicked);

        m_educationButton           .onClick.RemoveListener(OnEducationButtonClicked);
        m_bathroomButton            .onClick.RemoveListener(OnBathroomButton);
        m_designerButton            .onClick.RemoveListener(OnDesignerButtonClicked);
        m_experienceButton          .onClick.RemoveListener(OnExperienceMapClicked);
        m_dailyQuestButton.onClick.RemoveListener(OnDailyQuestButtonClicked);

        m_recognizer.EventPartRecognized                    -= OnPartRecognized;
        m_recognizer.AdditionalValidator = null;


        SingletonManual<MainManager>.Instance.AnimalInfo.EventBonesCountChanged -= OnBonesCountChanged;
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnTamabucksCountChanged;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is reset, clearing the serialized
    /// references.
    /// </summary>
    protected void Reset()
    {
        m_shopButton                    = null;
        m_experienceButton              = null;
        m_designerButton                = null;
        m_coinsButton                   = null;
        m_facebook                      = null;
        m_switchARButton                = null;
        m_leftBottomGroupButton         = null;
        m_bathroomButton                = null;
        m_openMapButton                 = null;
        m_educationButton               = null;
        m_miniGamesButton               = null;
        m_bonesButton                   = null;
        m_recognizer                    = null;
        m_centerBottomGroupButton       = null;
        m_eatButton                     = null;
        m_wcButton                      = null;
        m_sleepButton                   = null;
        m_playButton                    = null;
        m_rightBottomGroupButton        = null;
        m_screenshotButton              = null;
        m_openSelfieButton              = null;
        m_dailyQuestButton              = null;


        // Values in UI
        m_Tamabuks                      = null;
        m_Bones                         = null;
        m_Bones                         = null;

        m_trackSearchView               = null;

        m_sharesLoader                  = null;
    }

    #endregion

    #region Other tutorial
    /// <summary>
    /// One-shot handler for the forced LevelUp behaviour. It removes itself and runs the tutorial
    /// check whichever behaviour type ended.
    /// </summary>
    private void CheckTutorial(AnimalBehaviourType obj)
    {
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= CheckTutorial;
        CheckTutorial();
    }

    /// <summary>
    /// Decides whether a level-up animation plays before the tutorials. At level 0, or once
    /// isFirstOpen is set, it goes straight to CheckTutorial. Otherwise, if an AR controller
    /// exists, ForcePlaceDog returns true and the animal is not in HappinesSleep, it forces LevelUp
    /// once and resumes through CheckTutorial(AnimalBehaviourType) when the behaviour ends.
    /// </summary>
    private void RunUpShowStates()
    {
        if (isFirstOpen || Singleton<ExperienceManager>.Instance.AnimalLevel == 0)
        {
            CheckTutorial();
            return;
        }
        // Because of short-circuit evaluation, ForcePlaceDog is only called when ARController is
        // non-null. It is called as part of this test, so any effect it has happens even when the
        // sleep check then fails.
        if (SingletonManual<MainManager>.Instance.ARController != null && 
            SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog() &&
            SingletonManual<MainManager>.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType != AnimalBehaviourType.HappinesSleep)
        {
            isFirstOpen = true;
            SingletonManual<MainManager>.Instance.PlayerAnimal.ForceStartNewBehaviour(AnimalBehaviourType.LevelUp);
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += CheckTutorial;
            
        }
        else
        {
            CheckTutorial();
        }
    }

    /// <summary>
    /// A returning player who has not seen the dog nanny message gets it once; the flag is saved
    /// before showing it. Both close callbacks continue with RunUpShowStates. New players and
    /// players already flagged go straight on.
    /// </summary>
    private void CheckCurrentState()
    {
        if (!SingletonManual<Profile>.Instance.AnimalInfoSettings.IsThisNewPlayer() &&
            !SingletonManual<Profile>.Instance.AnimalInfoSettings.IsDogNannyActive)
        {
            SingletonManual<Profile>.Instance.AnimalInfoSettings.IsDogNannyActive = true;
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.Elby, OnCloseElbyMessage, OnCloseElbyMessage);
            return;
        }
        RunUpShowStates();
    }

    private void OnCloseElbyMessage()
    {
        RunUpShowStates();
    }

    /// <summary>
    /// Runs one step of a priority chain; each step usually ends the call. The order is: daily
    /// reward panel, the one-time shares board, blockers, education in progress, then the UseDogAR,
    /// MainButtons, T_21, T_22 and T_23 tutorials, then the level-gated T_17 and T_15. Several
    /// branches pass CheckTutorial as the completion callback, so the chain advances one tutorial
    /// at a time.
    /// </summary>
    private void CheckTutorial()
    {
        // Without a Profile or window controller nothing can be shown, so the call exits quietly.
        if (SingletonManual<Profile>.Instance == null || WindowController.runtime == null)
        {
            return;
        }
        // Once T_23 is done, an unfinished daily reward takes priority. It is queued behind an
        // open window or shown directly, and the rest of the chain waits for a later call.
        if (SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_23] &&
            SingletonManual<Profile>.Instance.DailyRewardSettings.CheckDailyReward() != DailyRewardStatus.Complete)
        {
            if (WindowController.runtime.CurrentWindow != null)
            {
                WindowController.runtime.ShowNextWindow(WindowName.DailyRewardPanel);
            }
            else
            {
                WindowController.runtime.ShowWindow(WindowName.DailyRewardPanel);    
            }
            
            return;
        }

        if (SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_23] && !m_isSharesShown)
        {
            m_sharesLoader.OnMainHUDShowed();
            m_isSharesShown = true;
        }

        // Any open window, message board or pending level-up reward blocks the tutorials; they are
        // retried by a later call, or when the pending reward's popup closes.
        if (WindowController.runtime.CurrentWindow!=null || Singleton<ExperienceManager>.Instance.LevelChangedFlag || SingletonManual<MessageBoardManager>.Instance.IsShowing)
        {
            if (Singleton<ExperienceManager>.Instance.LevelChangedFlag)
            {
                WindowController.runtime.SubscrideOnWindowClose(WindowName.LeveRewardPopup, OnLevelRewardPopupClosed);
            }
            return;
        }

        // A learnt education word with the nursery education not skipped means the speech tutorial
        // is under way, so no other tutorial starts.
        if (!SingletonManual<MainManager>.Instance.TutorialStateInfo.LearntEducationWordType.IsNone()
            && !SingletonManual<MainManager>.Instance.TutorialStateInfo.IsNurseryEducationSkipped)
        {
            return;
        }


        if (WindowController.runtime != null && Singleton<ExperienceManager>.Instance.LevelChangedFlag)
        {
            WindowController.runtime.SubscrideOnWindowClose(WindowName.LeveRewardPopup, new Action(CheckTutorial));
            return;
        }

        // The UseDogAR group runs only in the MainGame scene, and CheckTutorial is passed back so
        // the chain continues when it finishes.
        if (TutorialManager.GetFirstStateNotComplete(TutorialGroupType.UseDogAR) != TutorialStateType.None && LoadManager.CurrentScene == SceneNames.MainGame)
        {
            TutorialManager.LoadTutorialState(TutorialGroupType.UseDogAR, CheckTutorial);
        }
        else if (TutorialManager.GetFirstStateNotComplete(TutorialGroupType.MainButtons) != TutorialStateType.None)
        {
            // T_3 is marked incomplete before loading, so the MainButtons tutorial replays from
            // that state.
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_3] = false;
            TutorialManager.LoadTutorialState(TutorialStateType.T_3);
        }
        else if (Singleton<ExperienceManager>.Instance.AnimalLevel >= 1 &&
                 !SingletonManual<Profile>.Instance.AnimalInfoSettings.IsPlayerChooseDog)
        {
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_21] = false;
            TutorialManager.LoadTutorialState(TutorialStateType.T_21);
        }
        else if (Singleton<ExperienceManager>.Instance.AnimalLevel >= 1 &&
                 !SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_22])
        {
            TutorialManager.LoadTutorialState(TutorialStateType.T_22, CheckTutorial);
        }
        else if (Singleton<ExperienceManager>.Instance.AnimalLevel >= 1 &&
                 !SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_23])
        {
            TutorialManager.LoadTutorialState(TutorialStateType.T_23);
        }
        else if (!SingletonManual<MainManager>.Instance.AnimalInfo.DiseaseValue.IsDisease())
        {
            if (TutorialManager.CheckStateComplete(TutorialStateType.T_17) == false &&
                     TutorialManager.GetFirstStateNotComplete(TutorialGroupType.Selfie) !=
                     TutorialStateType.None && Singleton<ExperienceManager>.Instance.AnimalLevel >= 5
                     && !SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowFoodView)
            {
                // A pending level-up reward delays the activation until the LeveRewardPopup window
                // closes.
                if (Singleton<ExperienceManager>.Instance.LevelChangedFlag == false)
                {
                    ActivateTutorial17();
                }
                else
                {
                    if (WindowController.runtime != null)
                    {
                        WindowController.runtime.SubscrideOnWindowClose(WindowName.LeveRewardPopup,
                            ActivateTutorial17);
                    }
                }
            }
            else if (TutorialManager.CheckStateComplete(TutorialStateType.T_15) == false &&
                     !SingletonManual<Profile>.Instance.TutorialSettings.IsNurseryEducationCompleted &&
                     Singleton<ExperienceManager>.Instance.AnimalLevel >= 3 &&
                     SingletonManual<MainManager>.Instance.TutorialStateInfo.LearntEducationWordType.IsNone())
            {
                if (Singleton<ExperienceManager>.Instance.LevelChangedFlag == false)
                {
                    ActivateTutorial15(false);
                }
                else
                {
                    if (WindowController.runtime != null)
                    {
                        WindowController.runtime.SubscrideOnWindowClose(WindowName.LeveRewardPopup,
                            ActivateTutorial15);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The close event comes while the popup is still the current window, so the check waits until
    /// the close has finished.
    /// </summary>
    void OnLevelRewardPopupClosed()
    {
        Invoke("ResumeTutorial", 0f);
    }

    /// <summary>
    /// Invoke finds methods by their name string, so renaming this or any other Invoke target
    /// breaks the call without a compile error.
    /// </summary>
    void ResumeTutorial()
    {
        CheckTutorial();
    }

    void ActivateTutorial23()
    {
        TutorialManager.LoadTutorialState(TutorialStateType.T_23);
    }

    /// <summary>
    /// Parameterless overload so it can be passed as the close callback for LeveRewardPopup.
    /// </summary>
    void ActivateTutorial15()
    {
        ActivateTutorial15(false);
    }

    /// <summary>
    /// Pins the entertainment panel open, then opens T_15 after 1.5 s, either forced or through the
    /// normal load. GameObject.Find needs an active object at exactly this path; a null result
    /// makes GetComponent throw.
    /// </summary>
    void ActivateTutorial15(bool isForce)
    {
        GameObject.Find("/MainGameUI/LeftPanel/EntertainmentPanel").GetComponent<PanelAnimationUI>().ShowAndFixed();
        if (isForce)
        {
            Invoke("ForceOpenTutorial15", 1.5f);
        }
        else
        {
            Invoke("OpenTutorial15", 1.5f);
        }
    }

    void ActivateTutorial16()
    {
        GameObject.Find("/MainGameUI/LeftPanel/EntertainmentPanel").GetComponent<PanelAnimationUI>().ShowAndFixed();
        Invoke("OpenTutorial16", 2f);
    }

    /// <summary>
    /// Same pattern as T_15, but for the photo panel and T_17.
    /// </summary>
    void ActivateTutorial17()
    {
        GameObject.Find("/MainGameUI/RightPanel/PhotoPanel").GetComponent<PanelAnimationUI>().ShowAndFixed();
        Invoke("OpenTutorial17", 1.5f);
    }


    void OpenTutorial16()
    {
        TutorialManager.LoadTutorialState(TutorialStateType.T_16);
    }

    void ForceOpenTutorial15()
    {
        TutorialManager.ForceLoadTutorialState(TutorialStateType.T_15, null);
    }

    void OpenTutorial15()
    {
        TutorialManager.LoadTutorialState(TutorialStateType.T_15);
    }

    void OpenTutorial17()
    {
        TutorialManager.LoadTutorialState(TutorialStateType.T_17);
    }
    #endregion Tutorial
    #region Recognize

    /// <summary>
    /// The 0.4 s delay leaves the bones panel visible briefly after a failed recognition.
    /// </summary>
    private void HideBonesInfo()
    {
        Invoke("StopBonesPanel", 0.4f);
    }

    void StopBonesPanel()
    {
        m_bonesInfo.Hide();
    }

    private void ShowBonesInfo()
    {
        m_bonesInfo.Show();
    }

    /// <summary>
    /// Returns false while the education warning flag is set. Confirming the message then
    /// force-opens the T_15 tutorial through OnEducationNeedLearnConfirmed. Otherwise it returns
    /// true.
    /// </summary>
    private bool SpeechRecognitionWarning()
    {

        if (SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowEducationWarning)
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.EducationNeedLearnSomething, OnEducationNeedLearnConfirmed, null);
            return false;
        }
        return true;
    }
    #endregion
    #endregion
    /// <summary>
    /// One-shot handler. Reactivating runs OnEnable, and on the first activation also Start.
    /// </summary>
    private void OnAnimalSet()
    {
        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerAnimalSet -= OnAnimalSet;
        gameObject.SetActive(true);
    }

    private void OnDailyQuestButtonClicked()
    {
        // The daily quest panel opens only when no other window is showing.
        if (WindowController.runtime.CurrentWindow == null)
        {
            WindowController.runtime.ShowWindow(WindowName.DailyQuestPanel);
        }
    }

    /// <summary>
    /// Ignored while the current quest, taken as an int, is 10 or less; for example 10 is ignored
    /// and 11 proceeds. A NeedRewarded status queues the quest panel behind an open window, or
    /// shows it directly.
    /// </summary>
    private void OnQuestStatusChanged(DailyQuestStatus status)
    {
        if ((int)SingletonManual<Profile>.Instance.DailyRewardSettings.CurrentQuest <= 10)
        {
            return;
        }
        if (status == DailyQuestStatus.NeedRewarded && WindowController.runtime != null)
        {
            if (WindowController.runtime.CurrentWindow != null)
            {
                WindowController.runtime.ShowNextWindow(WindowName.DailyQuestPanel);
            }
            else
            {
                WindowController.runtime.ShowWindow(WindowName.DailyQuestPanel);    
            }
        }
    }

    private void OnSwitchARClicked()
    {
        // T_22 is marked done on every click, even when the switch is then refused.
        SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_22] = true;
        if (LoadManager.CurrentScene == SceneNames.ARRoom && !SystemInfo.supportsGyroscope)
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.GyroNotPresent, () => {});
            return;
        }
        // Flips the saved AR room flag, then reloads the main scene.
        SingletonManual<Profile>.Instance.AccountSettings.IsARRoom = !SingletonManual<Profile>.Instance.AccountSettings.IsARRoom;
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 15f);
    }

    private void OnEducationNeedLearnConfirmed()
    {
        ActivateTutorial15(true);
    }

    void OnBathroomButton()
    {
        // The animal is woken before the scene change; the education button does the same.
        SingletonManual<MainManager>.Instance.AnimalInfo.SetSleep(false);
        LoadManager.LoadLevelFromLoader(SceneNames.HealingShower, 15f);
    }

    void OnThrowBones()
    {
        // Needs at least one bone; a count of 0 or below does nothing.
        if (SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount <= 0)
        {
            return;
        }
        SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.Stimulation);
    }

    /// <summary>
    /// After OnShopButtonClicked, the code expects the shop to be the current window and casts it
    /// to ShopPanel to pick the coin tab. OpenFoodShop, OpenToyShop and OnBuyDiseasePotionClicked
    /// follow the same pattern.
    /// </summary>
    public void OnCoinButtonClicked()
    {
        OnShopButtonClicked();
        ((ShopPanel)WindowController.runtime.CurrentWindow).OpenCoinShopOnStart();
    }



    /// <summary>
    /// Opens the shop with AR disabled and the HUD hidden; OnShopClosed reverses both. Hiding runs
    /// OnDisable, and the later re-enable runs OnEnable, which restarts the tutorial chain.
    /// </summary>
    void OnShopButtonClicked()
    {

        if (WindowController.runtime.CurrentWindow!=null)
        {
            // Over a sleep-restore ad or the daily reward panel, the shop is queued as the next
            // window and the current window is closed so the shop replaces it.
            if (WindowController.runtime.CurrentWindow.WindowName == WindowName.SleepRestoreAds ||
                WindowController.runtime.CurrentWindow.WindowName == WindowName.DailyRewardPanel)
            {

                WindowController.runtime.ShowNextWindow(WindowName.ShopPanel);
                WindowController.runtime.SubscrideOnWindowClose(WindowName.ShopPanel, OnShopClosed);
                WindowController.runtime.CloseCurrentWindow();

                SingletonManual<MainManager>.Instance.ARController.IsAREnabled = false;
                gameObject.SetActive(false);
                return;
            }
        }
        SingletonManual<MainManager>.Instance.ARController.IsAREnabled = false;
        gameObject.SetActive(false);
        WindowController.runtime.ShowWindow(WindowName.ShopPanel);   

        WindowController.runtime.SubscrideOnWindowClose(WindowName.ShopPanel, OnShopClosed);
    }

    /// <summary>
    /// Reactivating the HUD comes first. Pending food or toy views are then opened by invoking the
    /// eat or play buttons' onClick, which also fires their shared listener that stops recognition.
    /// Each flag is cleared before use, so each view opens once.
    /// </summary>
    private void OnShopClosed()
    {
        gameObject.SetActive(true);
        SingletonManual<MainManager>.Instance.ARController.IsAREnabled = true;
        // One-shot; OnPlayerAnimalEnabled removes itself.
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventAnimalEnabled += OnPlayerAnimalEnabled;
        if (SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowFoodView)
        {
            SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowFoodView = false;
            m_eatButton.onClick.Invoke();
        }
        if (SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowToyView)
        {
            SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowToyView = false;
            m_playButton.onClick.Invoke();
        }
    }

    void OnExperienceMapClicked()
    {
        // The level map is not reachable at level 0.
        if (Singleton<ExperienceManager>.Instance.AnimalLevel <= 0)
        {
            return;
        }

        // A sleep-restore ad is replaced by the level map; any other open window gets the map
        // shown on top through ShowWindow.
        if (WindowController.runtime.CurrentWindow!=null && WindowController.runtime.CurrentWindow.WindowName==WindowName.SleepRestoreAds)
        {
            WindowController.runtime.ShowNextWindow(WindowName.LevelMapPanel);
            WindowController.runtime.CloseCurrentWindow();
        }
        else
        {
            WindowController.runtime.ShowWindow(WindowName.LevelMapPanel);    
        }
        
    }

    void OnDesignerButtonClicked()
    {
        LoadManager.Load(SceneNames.ARRoomDesigner);
    }

    public void OpenSelfieSceneClicked()
    {
        // Leaving for the selfie scene is blocked while a recording is in progress.
        if (VideoMaker.IsRecording)
        {
            return;
        }
        LoadManager.Load(SceneNames.Selfie);
    }

    public void OpenFoodShop()
    {
        OnShopButtonClicked();
        ((ShopPanel)WindowController.runtime.CurrentWindow).OpenFoodShopOnStart();
    }

    public void OpenToyShop()
    {
        OnShopButtonClicked();
        ((ShopPanel)WindowController.runtime.CurrentWindow).OpenToyShopOnStart();
    }

    public void OpenMapSceneClicked()
    {

    }

    /// <summary>
    /// The exclamation mark shows when any new food, toy or cloth item is available. The checks
    /// stop at the first true result.
    /// </summary>
    private void UpdateShopButton()
    {
        bool newItemsFlag = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewFoodItemAvailable();
        if (!newItemsFlag)
        {
            newItemsFlag = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewToyItemAvailable();
        }

        if (!newItemsFlag)
        {
            newItemsFlag = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewClothItemAvailable();
        }

        m_shopButton.EnableExclaimMark(newItemsFlag);
    }

    private void UpdateDesignerButton()
    {
        bool newItemsFlag = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewRoomItemAvailable();
        m_designerButton.EnableExclaimMark(newItemsFlag);
    }

    void OnEducationButtonClicked()
    {
        // Below 0.25 happiness the animal refuses; for example 0.2 is refused and 0.25 proceeds.
        // When the Denied behaviour actually starts, OnBehaviourEnded is hooked to show the denial
        // message afterwards.
        if (SingletonManual<MainManager>.Instance.PlayerAnimal.GetHappinesLevel() < 0.25f)
        {
            bool isBehaviourStarted = SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.Denied);
            if (isBehaviourStarted)
            {
                SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += OnBehaviourEnded;
            }
            return;
        }
        SingletonManual<MainManager>.Instance.AnimalInfo.SetSleep(false);
        LoadManager.LoadLevelFromLoader(SceneNames.Education, 15f);
    }

    void OnMiniGamesButtonClicked()
    {
        LoadManager.LoadLevelFromLoader(SceneNames.MiniGames, 30f);
    }

    /// <summary>
    /// Acts only while the disease prompt is armed. Unknown means there is nothing to show. If a
    /// message board is already open, the flag stays set and the next animation end tries again.
    /// </summary>
    private void OnAnimationEnded(int nameHash)
    {
        if (m_isWaitingDisease == false)
        {
            return;
        }

        MessageBoardType messageType = SingletonManual<MainManager>.Instance.AnimalInfo.DiseaseValue.ToMessageBoardType();
        if (messageType != MessageBoardType.Unknown && !SingletonManual<MessageBoardManager>.Instance.IsShowing)
        {
            SingletonManual<MessageBoardManager>.Instance.Show(messageType, OnHealDiseaseClicked, OnBuyDiseasePotionClicked);
            m_isWaitingDisease = false;
        }
    }

    private void    OnTamabucksCountChanged( int newValue )
    {
        m_Tamabuks.text = newValue.ToString();
    }

    private void OnBonesCountChanged(int newValue)
    {
        m_Bones.text     = newValue.ToString();
        m_BonesMenu.text = newValue.ToString();
    }


    /// <summary>
    /// Ignored while a tutorial is showing. Healed is turned back into Normal. Overeating disarms
    /// the pending prompt, closes any open message and shows the overeating message at once.
    /// </summary>
    private void OnDiseaseValueChanged(DiseaseState state)
    {
        if (TutorialManager.IsTutorialShowNow)
        {
            return;
        }
        switch (state)
        {
            case DiseaseState.Normal:
                break;
            case DiseaseState.Healed:
                SingletonManual<MainManager>.Instance.AnimalInfo.DiseaseValue = DiseaseState.Normal;
                break;
            case DiseaseState.Overeating:
                m_isWaitingDisease = false;
                SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
                MessageBoardType messageType = SingletonManual<MainManager>.Instance.AnimalInfo.DiseaseValue.ToMessageBoardType();
                SingletonManual<MessageBoardManager>.Instance.Show(messageType, OnHealDiseaseClicked, OnBuyDiseasePotionClicked);
                break;
        }
    }

    /// <summary>
    /// Scans the learnt keywords in list order, and the first whose UserWord occurs as a substring
    /// of the partial text wins. string.Contains is ordinal and case-sensitive, so "sit down"
    /// matches a learnt "sit" but not "Sit". Recognition then stops.
    /// </summary>
    void OnPartRecognized(string parts)
    {
        IList<KeyWordInfo> keyWords = SingletonManual<MainManager>.Instance.AnimalInfo.KeyWords;
        for(int i = 0; i < keyWords.Count; ++i)
        {
            if(!keyWords[i].IsLeart)
            {
                continue;
            }
            if(parts.Contains(keyWords[i].UserWord))
            {
                OnWordRecognized(keyWords[i].UserWord);
                m_recognizer.StopRecognizing();
                break;
            }
        }
    }

    void OnWordRecognized(string word)
    {
        // Words not found in the animal's keyword list are dropped.
        KeyWordInfo keyInfo = SingletonManual<MainManager>.Instance.AnimalInfo.TryGetKeyWord( word );
        if(keyInfo == null)
        {
            return;
        }


        // During the speech tutorial, the sleep check here and both charges in the coroutine are
        // skipped.
        if (!SingletonManual<MainManager>.Instance.TutorialStateInfo.LearntEducationWordType.IsNone() &&
            !SingletonManual<MainManager>.Instance.TutorialStateInfo.IsNurseryEducationSkipped)
        {
            IsSpeechComandTutorialActive = true;
        }
        else
        {
            IsSpeechComandTutorialActive = false;
        }

        float currentDreamValue = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        if(!IsSpeechComandTutorialActive)
        {
            // The command is refused if it would drain sleep to zero or below. For example, a
            // sleep value of 5 with ActionSleepConsume 5 gives 0 and is denied.
            if (currentDreamValue == 0 || 
                currentDreamValue - SingletonGameObjectManual<BalanceManager>.Instance.ActionSleepConsume <= 0)
            {
                SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.Denied);
                return;
            }
        }
        // Logged before the age and price checks, so dances refused for adults and commands
        // refused for lack of bones are still counted.
        Singleton<AnalyticsManager>.Instance.CustomEvent( "speech_command", "keyword", keyInfo.WordType, AnalyticsType.Localytics );

        if ( ( keyInfo.WordType.IsDancePart() || keyInfo.WordType == KeyWordType.DanceFull ) && SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge == AnimalAge.Adult ) {
            SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.Denied);
            return;
        }
        // Bones are only checked here; they are deducted in the coroutine, and only when the
        // behaviour starts.
        if ( SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount < SingletonGameObjectManual<BalanceManager>.Instance.WordRecognizingPrice ) {
            SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.Denied);
            m_bonesIndicator.Alarm();
            return;
        }

        if ( EventWordRecognized != null ) {
            EventWordRecognized( keyInfo.WordType );
        }
        // The Games word opens mini games instead of starting a behaviour, and no bones or sleep
        // are charged.
        if (keyInfo.WordType == KeyWordType.Games)
        {
            OnMiniGamesButtonClicked();
        }
        else
        {
            StartCoroutine(OnWordRecognizedEnum(keyInfo.WordType.ToAnimalBehaviourType()));
        }

    }

    /// <summary>
    /// Waits one second, then starts the behaviour. Sleep is re-read after the wait, and both sleep
    /// and bones are charged only when the behaviour actually started.
    /// </summary>
    IEnumerator OnWordRecognizedEnum(AnimalBehaviourType behType)
    {
        yield return new WaitForSeconds(1f);
        bool isStarted = SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour( behType );
        if ( isStarted ) {
            float currentDreamValue = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
            if (!IsSpeechComandTutorialActive)
            {
                SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(
                    HappinessType.Sleep, currentDreamValue - SingletonGameObjectManual<BalanceManager>.Instance.ActionSleepConsume);
                SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount -= SingletonGameObjectManual<BalanceManager>.Instance.WordRecognizingPrice;
            }
        
        }
    }

    /// <summary>
    /// Shared by every registered button except the recognizer's own.
    /// </summary>
    void OnNonRecButtonPressed()
    {
        m_recognizer.StopRecognizing();
    }

    /// <summary>
    /// Re-arms the disease prompt. Only the Overeating type loads the healing pills scene; for
    /// other types only the flag changes.
    /// </summary>
    void OnHealDiseaseClicked()
    {
        m_isWaitingDisease = true;
        DiseaseType type = SingletonManual<MainManager>.Instance.AnimalInfo.DiseaseValue.ToDiseaseType();
        switch (type)
        {
            case DiseaseType.Overeating:
                LoadManager.LoadLevelFromLoader(SceneNames.HealingPills, 15f);
                break;
        }
    }

    /// <summary>
    /// Disarms the prompt and opens the shop on its potion tab.
    /// </summary>
    void OnBuyDiseasePotionClicked()
    {
        m_isWaitingDisease = false;
        OnShopButtonClicked();
        ((ShopPanel)WindowController.runtime.CurrentWindow).OpenPotionShopOnStart();
    }

    /// <summary>
    /// Ignores every behaviour except Denied and removes itself after that one ends. The denial
    /// message is shown only while the profile still asks for it.
    /// </summary>
    void OnBehaviourEnded(AnimalBehaviourType behType)
    {
        if (behType != AnimalBehaviourType.Denied)
            return;
        
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= OnBehaviourEnded;
        
        if (SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowEducationDenial)
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.EducationDenial,OnEducationDenialAccepted);
    }
    
    void OnEducationDenialAccepted(bool isChecked)
    {
        // Ticking the box turns the denial message off for good.
        if (isChecked)
            SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowEducationDenial = false;
    }

    /// <summary>
    /// One-shot handler after the shop closes. If the current outfit is on the new-clothes list, it
    /// is removed and the posing behaviour is forced, so each new outfit poses once.
    /// </summary>
    void OnPlayerAnimalEnabled()
    {
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventAnimalEnabled -= OnPlayerAnimalEnabled;

        AnimalDressType currentCloth = SingletonManual<MainManager>.Instance.AnimalInfo.AnimalDressType;
        if (SingletonManual<MainManager>.Instance.TutorialStateInfo.NewClothes.Contains(currentCloth))
        {
            SingletonManual<MainManager>.Instance.TutorialStateInfo.NewClothes.Remove(currentCloth);
            SingletonManual<MainManager>.Instance.PlayerAnimal.ForceStartNewBehaviour(AnimalBehaviourType.ClothPosing);
        }
    }

    /// <summary>
    /// Re-evaluates the shop's new-item mark whenever the animal's level changes.
    /// </summary>
    void OnAnimalLevelChanged()
    {
        UpdateShopButton();
    }

    void OnEscapeButtonPressed()
    {
        // The back button is ignored while a tutorial is showing; otherwise it asks for
        // confirmation before exiting.
        if (!TutorialManager.IsTutorialShowNow)
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.ExitGame,OnExitGame);
        }
    }

    void OnExitGame()
    {
        // The profile is saved before quitting.
        SingletonManual<Profile>.Instance.Save();
        Application.Quit();
    }
}
