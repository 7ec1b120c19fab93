/*
 * Runs the shop window. Five tab buttons each show or hide one of five item views, the header
 * shows the player's currency count, and exclamation icons mark new food, cloth and toy items.
 * Awake wires view, tab and account events and initialises the views, and OnDestroy removes those
 * handlers. OnEnable plays music and waits for the player's animal, then moves it under a local
 * root scaled by age; OnDisable puts it back. Every close path records which tab was open and
 * hides the window, and CheckTutorial aims the tutorial at the object each incomplete state
 * concerns.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using WelmeTix;

using Object = UnityEngine.Object;

public class ShopPanel : WindowBehavior
{
    #region Inspector Variables

    [SerializeField]
    private Camera m_camera;

    [SerializeField]
    private Button m_backButton;

    [SerializeField]
    private Text m_tamabucksCount;

    [SerializeField]
    private TabButton m_foodButton;
    [SerializeField]
    private TabButton m_clothesButton;
    [SerializeField]
    private TabButton m_potionsButton;
    [SerializeField]
    private TabButton m_toysButton;
    [SerializeField]
    private TabButton m_coinsButton;

    [SerializeField]
    private Animator m_foodExclaim;
    [SerializeField]
    private Animator m_clothExclaim;
    [SerializeField]
    private Animator m_toyExclaim;

    [SerializeField]
    private ShopFoodView m_foodView;
    [SerializeField]
    private ShopClothView m_clothView;
    [SerializeField]
    private ShopPotionView m_potionView;
    [SerializeField]
    private ShopToyView m_toyView;
    [SerializeField]
    private ShopCoinView m_coinView;

    [SerializeField]
    private Transform m_animalRoot;

    [SerializeField]
    private AudioClip m_backMusic;

    [SerializeField]
    private float m_scalePuppy = 1f;
    [SerializeField]
    private float m_scaleTeenager = 0.8f;
    [SerializeField]
    private float m_scaleAdult = 0.6f;

    #endregion


    #region Global Variables

    /// <summary>
    /// Parent the animal had before the shop took it. SetAnimalRoot fills it, and OnDisable writes
    /// it back and then sets it to null.
    /// </summary>
    private Transform m_oldAnimalRoot;

    public const float ArrowOffset = 20;

    /// <summary>
    /// Captured together with m_oldAnimalRoot in SetAnimalRoot and written back to the animal in
    /// OnDisable.
    /// </summary>
    private Vector3 m_oldAnimalPosition = Vector3.zero;
    private Vector3 m_oldAnimalScale = Vector3.one;

    public const string ArrowAnimTriggerName = "IsAnimated";
    /// <summary>
    /// Fired on an exclamation Animator when its category no longer has new items, so each of the
    /// three animators must define it.
    /// </summary>
    public const string ExclaimTriggerName = "Hide";

    /// <summary>
    /// Tab that Start switches on. Awake sets it to the food tab, so an OpenXShopOnStart call made
    /// after Awake but before Start decides which tab opens.
    /// </summary>
    private TabButton m_startButton;

    #endregion

    #region Shop start windows

    /// <summary>
    /// Reports to WindowBehavior that this window does not use the shared canvas.
    /// </summary>
    public override bool IsSharedCanvas
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Each OpenXShopOnStart method stores its tab for Start and also switches that tab on
    /// immediately.
    /// </summary>
    public void OpenClothShopOnStart()
    {
        m_startButton = m_clothesButton;
        m_clothesButton.IsOn = true;
    }

    public void OpenFoodShopOnStart()
    {
        m_startButton = m_foodButton;
        m_foodButton.IsOn = true;
    }

    public void OpenPotionShopOnStart()
    {
        m_startButton = m_potionsButton;
        m_potionsButton.IsOn = true;
    }

    public void OpenToyShopOnStart()
    {
        m_startButton = m_toysButton;
        m_toysButton.IsOn = true;
    }

    public void OpenCoinShopOnStart()
    {
        m_startButton = m_coinsButton;
        m_coinsButton.IsOn = true;
    }

    /// <summary>
    /// Opens the coin tab and deactivates the other four tab buttons, so the player cannot switch
    /// to them. Nothing in this class reactivates them.
    /// </summary>
    public void OpenCoinShopAndLock()
    {
        OpenCoinShopOnStart();
        m_foodButton.gameObject.SetActive(false);
        m_clothesButton.gameObject.SetActive(false);
        m_potionsButton.gameObject.SetActive(false);
        m_toysButton.gameObject.SetActive(false);
    }

    #endregion


    #region MonoBehaviour

    protected void Awake()
    {
        // The back button, the food and toy views' close events and, from Start on, the Android
        // back key all lead to OnEscapeButtonPressed.
        m_backButton.onClick.AddListener(OnEscapeButtonPressed);

        m_foodView.EventFoodViewClosed      += OnEscapeButtonPressed;
        m_foodView.EventItemsRevealed       += OnViewItemsRevealed;
        m_clothView.EventItemsRevealed      += OnViewItemsRevealed;
        m_coinView.EventFoodUpdated         += OnFoodUpdated;
        m_coinView.EventClothUpdated        += OnClothUpdated;
        m_toyView.EventToyViewClosed        += OnEscapeButtonPressed;
        m_toyView.OnItemsRevealed           += OnViewItemsRevealed;

        // Each tab controls only its own view's active state, so turning a tab on or off shows or
        // hides exactly one view.
        m_foodButton.EventStateChanged      += OnFoodToggableStateChanged;
        m_clothesButton.EventStateChanged   += OnClothesToggableStateChanged;
        m_potionsButton.EventStateChanged   += OnPotionsToggableStateChanged;
        m_toysButton.EventStateChanged      += OnToysToggableStateChanged;
        m_coinsButton.EventStateChanged     += OnCoinsToggableStateChanged;

        // Syncs the view of a tab already on in the scene, because no toggle event fired for it.
        // Only the first tab found on is handled, checked in the order food, clothes, potions,
        // toys, coins.
        if (m_foodButton.IsOn == true)
        {
            OnFoodToggableStateChanged(m_foodButton, true);
        }
        else if (m_clothesButton.IsOn == true)
        {
            OnClothesToggableStateChanged(m_clothesButton, true);
        }
        else if (m_potionsButton.IsOn == true)
        {
            OnPotionsToggableStateChanged(m_potionsButton, true);
        }
        else if (m_toysButton.IsOn == true)
        {
            OnToysToggableStateChanged(m_toysButton, true);
        }
        else if (m_coinsButton.IsOn == true)
        {
            OnCoinsToggableStateChanged(m_coinsButton, true);
        }

        // Keeps the header count current. The handler is removed in OnDestroy.
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged += OnPlayerTamabuksCountChanged;

        // Only the food and toy views receive the camera. Every view initialised here is
        // de-initialised in OnDestroy.
        m_foodView.Init(m_camera);
        m_clothView.Init();
        m_potionView.Init();
        m_toyView.Init(m_camera);
        m_coinView.Init();

        // Default tab for Start. An OpenXShopOnStart call after this line replaces it.
        m_startButton = m_foodButton;
    }

    protected void Start()
    {
        // Fills the count once from the account. Later changes arrive through
        // OnPlayerTamabuksCountChanged.
        m_tamabucksCount.text = SingletonManual<MainManager>.Instance.AccountInfo.TamabuksCount.ToString();
        m_startButton.IsOn = true;
        Singleton<AnalyticsManager>.Instance.LogScreen(SceneNames.ShopPanel);
        // Added here and popped in OnDestroy, so the Android back key closes the shop for as long
        // as the panel exists.
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    /// <summary>
    /// Runs on every enable. It plays the shop music, sets the exclamation icons outright instead
    /// of animating them, and starts capturing the animal. OnDisable stops the music and returns
    /// the animal.
    /// </summary>
    protected override void OnEnable()
    {
        SingletonGameObjectManual<SoundController>.Instance.PlayMusic(m_backMusic);
        OnViewItemsRevealed(true);
        StartCoroutine(SetAnimalRoot());
    }

    protected void OnDisable()
    {
        SingletonGameObjectManual<SoundController>.Instance.StopMusic();
        // The animal is returned only if it exists, using the parent, position and scale that
        // SetAnimalRoot saved.
        if (SingletonManual<MainManager>.Instance.AnimalManager.IsPlayerExist)
        {
            SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent = m_oldAnimalRoot;
            SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerTransform(m_oldAnimalPosition);
            SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerScale(m_oldAnimalScale);
        }

        // Cleared after restoring, so the next enable captures a fresh parent.
        m_oldAnimalRoot = null;
    }

    protected void OnDestroy()
    {
        // Logs the scene being returned to, paired with the ShopPanel screen logged in Start.
        Singleton<AnalyticsManager>.Instance.LogScreen(LoadManager.CurrentScene);
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        m_foodView.DeInit();
        m_coinView.DeInit();
        m_clothView.DeInit();
        m_toyView.DeInit();
        m_potionView.DeInit();

        // Removes the account, tab, view and button handlers that Awake added, so a destroyed
        // panel receives no more callbacks.
        SingletonManual<MainManager>.Instance.AccountInfo.EventTamabuksCountChanged -= OnPlayerTamabuksCountChanged;

        m_coinsButton.EventStateChanged     -= OnCoinsToggableStateChanged;
        m_toysButton.EventStateChanged      -= OnToysToggableStateChanged;
        m_potionsButton.EventStateChanged   -= OnPotionsToggableStateChanged;
        m_clothesButton.EventStateChanged   -= OnClothesToggableStateChanged;
        m_foodButton.EventStateChanged      -= OnFoodToggableStateChanged;

        m_coinView.EventClothUpdated        -= OnClothUpdated;
        m_coinView.EventFoodUpdated         -= OnFoodUpdated;

        m_toyView.OnItemsRevealed           -= OnViewItemsRevealed;
        m_toyView.EventToyViewClosed        -= OnEscapeButtonPressed;

        m_clothView.EventItemsRevealed      -= OnViewItemsRevealed;

        m_foodView.EventItemsRevealed       -= OnViewItemsRevealed;
        m_foodView.EventFoodViewClosed      -= OnEscapeButtonPressed;

        m_backButton.onClick.RemoveListener(OnEscapeButtonPressed);
    }

    /// <summary>
    /// Editor Reset clears every reference and restores the default scale for each age stage.
    /// </summary>
    protected void Reset()
    {
        m_camera = null;

        m_backButton = null;

        m_tamabucksCount = null;

        m_foodButton = null;
        m_clothesButton = null;
        m_potionsButton = null;
        m_toysButton = null;
        m_coinsButton = null;

        m_foodExclaim = null;
        m_clothExclaim = null;
        m_toyExclaim = null;

        m_foodView = null;
        m_clothView = null;
        m_potionView = null;
        m_toyView = null;
        m_coinView = null;

        m_animalRoot = null;

        m_backMusic = null;

        m_scalePuppy = 1;
        m_scaleTeenager = 0.8f;
        m_scaleAdult = 0.6f;
    }

    #endregion


    #region Methods

    /// <summary>
    /// Coroutine that checks once per end of frame until the player's animal exists. It then saves
    /// the animal's parent, local position and scale, reparents it under m_animalRoot, resets its
    /// transform, calls SetPlayerActive(false) and scales the root by age.
    /// </summary>
    private IEnumerator SetAnimalRoot()
    {
        while (SingletonManual<MainManager>.Instance.AnimalManager.IsPlayerExist == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Must be read before the reparenting below, because these are the values OnDisable writes
        // back.
        m_oldAnimalRoot = SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent;
        m_oldAnimalPosition = SingletonManual<MainManager>.Instance.AnimalManager.LocalPlayerPosition;
        m_oldAnimalScale = SingletonManual<MainManager>.Instance.AnimalManager.LocalPlayerScale;

        SingletonManual<MainManager>.Instance.AnimalManager.PlayerParent = m_animalRoot;
        // The age scale is applied to m_animalRoot, not to the animal, after the animal's own
        // transform is reset.
        SingletonManual<MainManager>.Instance.AnimalManager.ResetPlayerTransform();
        SingletonManual<MainManager>.Instance.AnimalManager.SetPlayerActive(false);
        SetAnimalRootScale();
    }

    /// <summary>
    /// Scales the root uniformly by age. With the inspector defaults, Puppy gives 1, Teenager 0.8,
    /// and both Adult and Old 0.6. Any other age leaves localScale as it was.
    /// </summary>
    private void SetAnimalRootScale()
    {
        switch (SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge)
        {
            case AnimalAge.Puppy:
                m_animalRoot.localScale = new Vector3(m_scalePuppy, m_scalePuppy, m_scalePuppy);
                break;
            case AnimalAge.Teenager:
                m_animalRoot.localScale = new Vector3(m_scaleTeenager, m_scaleTeenager, m_scaleTeenager);
                break;
            case AnimalAge.Adult:
                m_animalRoot.localScale = new Vector3(m_scaleAdult, m_scaleAdult, m_scaleAdult);
                break;
            case AnimalAge.Old:
                m_animalRoot.localScale = new Vector3(m_scaleAdult, m_scaleAdult, m_scaleAdult);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs the group reset, then the state check, after one end of frame. The reset must come
    /// first because it can clear states that CheckTutorial then finds incomplete.
    /// </summary>
    private IEnumerator CheckTutorialProgress()
    {
        yield return new WaitForEndOfFrame();

        CheckTutorialGroup();
        CheckTutorial();
    }

    /// <summary>
    /// Treats T_9 to T_11 as one group and T_12_1 to T_12_2 as another. If any state in a group is
    /// incomplete, every entry of that group in TutorialSettings is set false. For example, with
    /// T_9 complete and T_10 not, T_9, T_10 and T_11 all become false.
    /// </summary>
    private void CheckTutorialGroup()
    {
        if (TutorialManager.CheckStateComplete(TutorialStateType.T_9) == false ||
            TutorialManager.CheckStateComplete(TutorialStateType.T_10) == false ||
            TutorialManager.CheckStateComplete(TutorialStateType.T_11) == false)
        {
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_9] = false;
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_10] = false;
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_11] = false;
        }

        if (TutorialManager.CheckStateComplete(TutorialStateType.T_12_1) == false ||
            TutorialManager.CheckStateComplete(TutorialStateType.T_12_2) == false)
        {
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_12_1] = false;
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_12_2] = false;
            // An incomplete food group also clears the animal's selected food.
            SingletonManual<MainManager>.Instance.AnimalInfo.ClearSelectedFood();
        }
        else
        {
            // Reached only when T_12_1 and T_12_2 both report complete.
            SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_12_4] = true;
        }
    }

    /// <summary>
    /// Проверка сотояний туториала для ShopPanel
    /// </summary>
    private void CheckTutorial()
    {
        // Takes the first incomplete ShopPanel state and sets TutorialManager.TutorialTarget to
        // the button, view or item that state concerns. It then loads the state and passes itself
        // as the callback, so the check can repeat for the next state.
        TutorialStateType state = TutorialManager.GetFirstStateNotComplete(TutorialGroupType.ShopPanel);

        // None means no ShopPanel state is left, so nothing is loaded.
        if (state == TutorialStateType.None)
        {
            return;
        }

        switch (state)
        {
            case TutorialStateType.T_9:
                if (m_clothesButton.IsOn == true)
                {
                    // Targets the first item the cloth view owns. First throws if that collection
                    // is empty.
                    TutorialManager.TutorialTarget = m_clothView.OwnItems.First().transform;
                }
                else
                {
                    // When the clothes tab is closed, it is opened and loading waits for the cloth
                    // view's init event. The return skips the load at the bottom, which would
                    // otherwise run with no item target.
                    OpenClothShopOnStart();
                    m_clothView.OnShopViewInited += () =>
                    {
                        TutorialManager.TutorialTarget = m_clothView.OwnItems.First().transform;
                        TutorialManager.LoadTutorialState(TutorialGroupType.ShopPanel, CheckTutorial);
                    };
                    return;
                }
                break;

            case TutorialStateType.T_10:
                TutorialManager.TutorialTarget = m_clothView.transform;
                break;

            case TutorialStateType.T_11:
                TutorialManager.TutorialTarget = m_clothView.transform;
                break;

            case TutorialStateType.T_12_0:
                TutorialManager.TutorialTarget = m_potionsButton.transform;
                break;

            case TutorialStateType.T_12_1:
                TutorialManager.TutorialTarget = m_foodButton.transform;
                break;

            case TutorialStateType.T_12_2:
                // T_12_2 always waits for the food view's init event and then loads by state
                // instead of by group.
                m_foodView.EventShopViewInited += () =>
                {
                    TutorialManager.TutorialTarget = m_foodView.OwnItems.First().transform;
                    TutorialManager.LoadTutorialState(TutorialStateType.T_12_2, CheckTutorial);
                };
                return;

            case TutorialStateType.T_12_4:
                TutorialManager.TutorialTarget = m_backButton.transform;
                break;
        }

        // Any state without a case above loads with whatever target is already set.
        TutorialManager.LoadTutorialState(TutorialGroupType.ShopPanel, CheckTutorial);
    }

    /// <summary>
    /// Sets the TutorialStateInfo flag for the food or toy tab if that tab is the open one. With
    /// any other tab neither flag is touched. The cloth view is closed before the window hides.
    /// </summary>
    private void OnEscapeButtonPressed()
    {
        if (m_foodButton.IsOn == true)
        {
            SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowFoodView = true;
        }
        else if (m_toysButton.IsOn == true)
        {
            SingletonManual<MainManager>.Instance.TutorialStateInfo.NeedShowToyView = true;
        }

        m_clothView.Close();

        HideWindow();
    }

    /// <summary>
    /// Called when the coin view reports that food data changed; the cloth handler below does the
    /// same for availability.
    /// </summary>
    private void OnFoodUpdated()
    {
        m_foodView.UpdateCount();
    }

    private void OnClothUpdated()
    {
        m_clothView.UpdateAvailability();
    }

    private void OnToysUpdated()
    {
        m_toyView.UpdateCount();
    }

    /// <summary>
    /// Tab handlers ignore the sender and copy the new state onto their view's active state.
    /// </summary>
    private void OnFoodToggableStateChanged(IToggable toggable, bool newState)
    {
        m_foodView.gameObject.SetActive(newState);
    }

    private void OnClothesToggableStateChanged(IToggable toggable, bool newState)
    {
        m_clothView.gameObject.SetActive(newState);
    }

    private void OnPotionsToggableStateChanged(IToggable toggable, bool newState)
    {
        m_potionView.gameObject.SetActive(newState);
    }

    private void OnToysToggableStateChanged(IToggable toggable, bool newState)
    {
        m_toyView.gameObject.SetActive(newState);
    }

    private void OnCoinsToggableStateChanged(IToggable toggable, bool newState)
    {
        m_coinView.gameObject.SetActive(newState);
    }

    /// <summary>
    /// Keeps the header in step after the first fill in Start.
    /// </summary>
    private void OnPlayerTamabuksCountChanged(int newValue)
    {
        m_tamabucksCount.text = newValue.ToString();
    }

    /// <summary>
    /// Вызывается при сигнале на показ "новых" предметов в магазине.
    /// Определяет наличие новых предметов и принимает решение - скрывать / показывать иконку восклицания
    /// </summary>
    private void OnViewItemsRevealed()
    {
        OnViewItemsRevealed(false);
    }

    /// <summary>
    /// Handles food, cloth and toys in turn. When isStart is true, each icon is simply shown or
    /// hidden to match its new-item check. Otherwise only an icon that is still active with no new
    /// items gets the Hide trigger, and an inactive icon is not shown again. For example, with
    /// isStart false, no new toys and the toy icon active, Hide fires.
    /// </summary>
    private void OnViewItemsRevealed(bool isStart)
    {
        bool isNewItemAvailable = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewFoodItemAvailable();

        if (isStart == true)
        {
            m_foodExclaim.gameObject.SetActive(isNewItemAvailable);
        }
        else
        {
            if (isNewItemAvailable == false &&
                m_foodExclaim.gameObject.activeSelf == true)
            {
                m_foodExclaim.SetTrigger(ExclaimTriggerName);
            }
        }

        isNewItemAvailable = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewClothItemAvailable();

        if (isStart == true)
        {
            m_clothExclaim.gameObject.SetActive(isNewItemAvailable);
        }
        else
        {
            if (isNewItemAvailable == false &&
                m_clothExclaim.gameObject.activeSelf == true)
            {
                m_clothExclaim.SetTrigger(ExclaimTriggerName);
            }
        }

        isNewItemAvailable = SingletonManual<MainManager>.Instance.AnimalInfo.IsNewToyItemAvailable();

        if (isStart == true)
        {
            m_toyExclaim.gameObject.SetActive(isNewItemAvailable);
        }
        else
        {
            if (isNewItemAvailable == false &&
                m_toyExclaim.gameObject.activeSelf == true)
            {
                m_toyExclaim.SetTrigger(ExclaimTriggerName);
            }
        }
    }

    #endregion
}
