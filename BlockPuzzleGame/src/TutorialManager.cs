/*
 * Runs one tutorial step at a time. The static entry points record the requested step and a
 * completion callback, then clone the GameTutorial prefab from Resources. The clone's Start builds
 * the matching TutorialState and activates it against this manager. The state drives the overlay
 * through the public setters (background, back button, info text, finger hint, highlighted
 * buttons, press or slide completion), and per-step completion flags are kept in
 * Profile.TutorialSettings. When the state reports completion, the manager runs the callback and
 * destroys itself, and OnDestroy restores highlighted buttons and clears the shared statics.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_InfoPanel;
    [SerializeField]
    private FingerAnimatorUi m_FingerUI;
    [SerializeField]
    private Image m_Background;
    [SerializeField]
    private Button m_TutorialBack;
    [SerializeField]
    private Button m_SkipButton;
    [SerializeField]
    private Text m_TutorialText;
    [SerializeField]
    private Transform m_ButtonTarget;
    /// <summary>
    /// The live tutorial clone. Unity's null comparison treats a destroyed clone as null, and
    /// IsTutorialShowNow relies on that.
    /// </summary>
    private static Object instantiate;
    /// <summary>
    /// The UI element that shop, food and similar steps highlight. Callers set it before loading
    /// those steps, and OnDestroy of the current clone resets it.
    /// </summary>
    public static Transform TutorialTarget;
    /// <summary>
    /// The step requested by the last load call. It is read only in Initialize, so it must be set
    /// before the clone's Start runs.
    /// </summary>
    private static TutorialStateType tutorialType;
    /// <summary>
    /// Called once when the current step completes, before the clone is destroyed.
    /// </summary>
    private static System.Action CompleteAction;
    /// <summary>
    /// Elements currently moved under m_ButtonTarget. Each remembers its own parent so
    /// DeselectButton can put it back.
    /// </summary>
    private List<TutorialButton> tutorialButtons = new List<TutorialButton>();
    private TutorialState currentTutorial;
    /// <summary>
    /// The horizontal drag distance, in screen pixels, that completes a slide step.
    /// </summary>
    private float slideCheck = 200;
    /// <summary>
    /// Set through SetTouchAction. isTouchBreak completes the step on a press, and isSlideBreak
    /// completes it on a long enough horizontal drag.
    /// </summary>
    private bool isTouchBreak;
    private bool isSlideBreak;
    private Vector2 touchPosition;
    private bool touchDown;

    public static bool IsTutorialShowNow
    {
        get
        {
            return instantiate != null;
        }
    }

    /// <summary>
    /// Destroys any earlier clone, then clones the prefab unless a WindowController exists and has
    /// a window open. With no WindowController the clone is always made. Destroy is deferred to the
    /// end of the frame, so the old clone's OnDestroy sees the new clone already stored in
    /// instantiate.
    /// </summary>
    private static void LoadTutorial()
    {
        if (instantiate)
        {
            Destroy(instantiate);
        }
        if (WindowController.runtime != null)
        {
            if (WindowController.runtime.CurrentWindow == null)
            {
                instantiate = Instantiate(Resources.Load("Tutorial/GameTutorial"));
            }
        }
        else
        {
            instantiate = Instantiate(Resources.Load("Tutorial/GameTutorial"));
        }
    }

    /// <summary>
    /// Loads the step even if its profile flag is already set. It replaces any callback with
    /// completeAction, including null.
    /// </summary>
    public static void ForceLoadTutorialState(TutorialStateType state, System.Action completeAction = null)
    {
        CompleteAction = completeAction;
        tutorialType = state;
        LoadTutorial();
    }

    /// <summary>
    /// Load game tutorial with concret state;
    /// </summary>
    /// <param name="state">load tutorial type</param>
    /// <returns>if true, tutorial loaded. if false, tutorial not actual</returns>
    public static bool LoadTutorialState(TutorialStateType state, System.Action completeAction = null)
    {
        // The callback is cleared first, so a call for a completed step leaves none behind. It is
        // set again only when the step is actually loaded.
        CompleteAction = null;
        if (!CheckStateComplete(state))
        {
            if (completeAction != null)
            {
                CompleteAction = completeAction;
            }
            tutorialType = state;
            LoadTutorial();
            return true;
        }

        return false;
    }

    public static bool LoadTutorialState(TutorialGroupType groupType, System.Action completeAction = null)
    {
        // An unknown group yields an empty array, so this returns false and loads nothing.
        var tutorialTypes = GetGpoupTutorials(groupType);
        return LoadTutorialState(tutorialTypes, completeAction);
    }

    public static bool LoadTutorialState(TutorialStateType[] states, System.Action completeAction = null)
    {
        // Any stops at the first step that loads, so only the first incomplete step in array order
        // is shown. Example: UnboxDog with T_0_1 done and T_0_2 not loads T_0_2 and returns true,
        // and an empty array returns false.
        return states.Any((tutorialStateType) => LoadTutorialState(tutorialStateType, completeAction));
    }

    /// <summary>
    /// Check on is state complete;
    /// </summary>
    /// <param name="state">check tutorial state is</param>
    /// <returns>if true, tutorial complete. if false, tutorial not actual</returns>
    public static bool CheckStateComplete(TutorialStateType state)
    {
        return SingletonManual<Profile>.Instance.TutorialSettings[state];
    }

    /// <summary>
    /// Walks the group in array order and returns the first step whose flag is false. It returns
    /// None when every step is done or the group is unknown.
    /// </summary>
    public static TutorialStateType GetFirstStateNotComplete(TutorialGroupType groupType)
    {
        var tutorials = GetGpoupTutorials(groupType);
        foreach (var tutorialType in tutorials)
        {
            if (!CheckStateComplete(tutorialType))
            {
                return tutorialType;
            }
        }

        return TutorialStateType.None;
    }

    private void Awake()
    {
        // Stays hidden until SkipActivate runs, five seconds after Initialize.
        m_SkipButton.gameObject.SetActive(false);
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// OnStateComplete is subscribed before Activate because a step can end during Activate (the
    /// catch paths of steps 15 and 16). The text is set after Activate, so a step can change the
    /// info panel first, which SetStateString checks.
    /// </summary>
    private void Initialize()
    {
        m_FingerUI.Hide();
        m_TutorialBack.onClick.AddListener(BreakCurrentState);
        // Throws KeyNotFoundException if tutorialType has no entry in GetTutorialState.
        currentTutorial = GetTutorialState(TutorialManager.tutorialType);
        currentTutorial.OnStateComplete += OnCloseTutorState;
        currentTutorial.Activate(this);
        SetStateString(currentTutorial.GetTutorialTextKey());
        Invoke("SkipActivate", 5f);
    }

    private void SkipActivate()
    {
        m_SkipButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs when the step raises OnStateComplete. If the callback loads another tutorial,
    /// instantiate already points at the new clone, so this clone's OnDestroy leaves the statics
    /// alone.
    /// </summary>
    private void OnCloseTutorState(TutorialState obj)
    {
        currentTutorial.OnStateComplete -= OnCloseTutorState;

        // Run action if it exist;
        if (CompleteAction != null)
        {
            CompleteAction();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Clears the flag of every step in the group, so the group can be shown again by the next
    /// load.
    /// </summary>
    public static void SetTutorialUnComplete(TutorialGroupType groupType)
    {
        var tutorialGroup = GetGpoupTutorials(groupType);
        foreach (var tutorial in tutorialGroup)
        {
            SingletonManual<Profile>.Instance.TutorialSettings[tutorial] = false;
        }
    }

    public void SetActiveInfo(bool isActive)
    {
        m_InfoPanel.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Sets the flag of every step in the group. The steps' SkipTutorial overrides use this to skip
    /// a whole group at once.
    /// </summary>
    public void SetTutorialComplete(TutorialGroupType groupType)
    {
        var tutorialGroup = GetGpoupTutorials(groupType);
        foreach (var tutorial in tutorialGroup)
        {
            SingletonManual<Profile>.Instance.TutorialSettings[tutorial] = true;
        }
    }

    /// <summary>
    /// Lists each group's steps in show order, which LoadTutorialState and GetFirstStateNotComplete
    /// follow. Groups not listed get an empty array.
    /// </summary>
    private static TutorialStateType[] GetGpoupTutorials(TutorialGroupType groupType)
    {
        switch (groupType)
        {
            case TutorialGroupType.UnboxDog:
                return new[]
                {
                    TutorialStateType.T_0_1,
                    TutorialStateType.T_0_2
                };
            case TutorialGroupType.UseDogAR:
                return new[]
                {
                    TutorialStateType.T_1,
                    TutorialStateType.T_2
                };
            case TutorialGroupType.MainButtons:
                return new[]
                {
                    TutorialStateType.T_4,
                    TutorialStateType.T_5,
                    TutorialStateType.T_6,
                    TutorialStateType.T_7
                };
            case TutorialGroupType.ShopPanel:
                return new[]
                {
                    TutorialStateType.T_9,
                    TutorialStateType.T_10,
                    TutorialStateType.T_11,
                    TutorialStateType.T_12_0,
                    TutorialStateType.T_12_1,
                    TutorialStateType.T_12_2,
                    TutorialStateType.T_12_4
                };
            case TutorialGroupType.HumanFood:
                return new[]
                {
                    TutorialStateType.T_13,
                    TutorialStateType.T_14
                };
            case TutorialGroupType.Selfie:
                return new[]
                {
                    TutorialStateType.T_17_1,
                    TutorialStateType.T_17_2,
                    TutorialStateType.T_17_3
                };
            case TutorialGroupType.Map:
                return new[]
                {
                    TutorialStateType.T_15_2
                };
            case TutorialGroupType.Shower:
                return new[]
                {
                    TutorialStateType.T_20_1,
                    TutorialStateType.T_20_3,
                    TutorialStateType.T_20_6,
                };
        }
        return new TutorialStateType[0];
    }

    /// <summary>
    /// Builds a fresh instance of every step on each call and returns the requested one. A type
    /// missing from this table, such as None, makes the indexer throw KeyNotFoundException.
    /// </summary>
    private TutorialState GetTutorialState(TutorialStateType tutorialState)
    {
        var states = new Dictionary<TutorialStateType, TutorialState>
        {
            { TutorialStateType.T_0_1, new TutorialState0_1() },
            { TutorialStateType.T_0_2, new TutorialState0_2() },
            { TutorialStateType.T_1, new TutorialState1() },
            { TutorialStateType.T_2, new TutorialState2() },
            { TutorialStateType.T_3, new TutorialState3() },
            { TutorialStateType.T_4, new TutorialState4() },
            { TutorialStateType.T_5, new TutorialState5() },
            { TutorialStateType.T_6, new TutorialState6() },
            { TutorialStateType.T_7, new TutorialState7() },
            { TutorialStateType.T_9, new TutorialState9() },
            { TutorialStateType.T_10, new TutorialState10() },
            { TutorialStateType.T_11, new TutorialState11() },
            { TutorialStateType.T_12_0, new TutorialState12_0() },
            { TutorialStateType.T_12_1, new TutorialState12_1() },
            { TutorialStateType.T_12_2, new TutorialState12_2() },
            { TutorialStateType.T_12_4, new TutorialState12_4() },
            { TutorialStateType.T_13, new TutorialState13() },
            { TutorialStateType.T_14, new TutorialState14() },
            { TutorialStateType.T_15, new TutorialState15() },
            { TutorialStateType.T_15_2, new TutorialState15_2() },
            { TutorialStateType.T_16, new TutorialState16() },
            { TutorialStateType.T_17, new TutorialState17() },
            { TutorialStateType.T_17_1, new TutorialState17_1() },
            { TutorialStateType.T_17_2, new TutorialState17_2() },
            { TutorialStateType.T_17_3, new TutorialState17_3() },
            { TutorialStateType.T_20_1, new TutorialState20_1() },
            { TutorialStateType.T_20_2, new TutorialState20_2() },
            { TutorialStateType.T_20_3, new TutorialState20_3() },
            { TutorialStateType.T_20_4, new TutorialState20_4() },
            { TutorialStateType.T_20_5, new TutorialState20_5() },
            { TutorialStateType.T_20_6, new TutorialState20_6() },
            { TutorialStateType.T_21, new TutorialState21() },
            { TutorialStateType.T_22, new TutorialState22() },
            { TutorialStateType.T_23, new TutorialState23() }
        };

        return states[tutorialState];
    }

    /// <summary>
    /// Uses the step's skip path, which in the base implementation flags the analytics event as a
    /// skip.
    /// </summary>
    public void SkipTutoril()
    {
        if (currentTutorial != null)
        {
            currentTutorial.SkipTutorial();
        }
        else
        {
            BreakCurrentState();
        }
    }

    public void SetDownInfoPanel()
    {
        // Sets a fixed local position, 456.5 units below the parent's origin.
        m_InfoPanel.localPosition = new Vector2(0f, -456.5f);
    }

    /// <summary>
    /// The argument is a localization key, not display text. Nothing changes while the info panel
    /// is inactive.
    /// </summary>
    public void SetStateString(string tutorialType)
    {
        if (!m_InfoPanel.gameObject.activeSelf)
        {
            return;
        }
        m_TutorialText.text = Singleton<LocalizationService>.Instance.GetTextByKey(tutorialType.ToString());
    }

    public void SetUnvisibleBackground(bool isUnvisible)
    {
        // Only makes the background fully transparent. Passing false leaves its colour as it is.
        if (isUnvisible)
        {
            m_Background.color = new Color(0f, 0f, 0f, 0f);
        }
    }

    public void SetActiveBackground(bool isActive)
    {
        m_Background.gameObject.SetActive(isActive);
    }

    public void SetActiveButton(bool isActive)
    {
        m_TutorialBack.gameObject.SetActive(isActive);
    }

    public void SetTouchAction(bool isActve, FingerType fingerType)
    {
        // Slide sets the slide flag, and every other finger type sets the touch flag.
        if (fingerType == FingerType.Slide)
        {
            isSlideBreak = isActve;
        }
        else
        {
            isTouchBreak = isActve;
        }
    }

    public void SelectButton(Transform button, Button actionButton = null)
    {
        SelectButton(new[]{new TutorialButton(button, actionButton)});
    }

    /// <summary>
    /// Replaces the tracked list and hooks each action button so its click completes the step. It
    /// moves each element under m_ButtonTarget after TutorialButton has stored the original parent.
    /// </summary>
    public void SelectButton(TutorialButton[] selectButtons)
    {
        tutorialButtons = new List<TutorialButton>();
        foreach (var button in selectButtons)
        {
            tutorialButtons.Add(button);
            if (button.ActionButton)
            {
                button.ActionButton.onClick.AddListener(SelectButtonAcivated);
            }
            button.SelectButton.SetParent(m_ButtonTarget.transform);
        }
    }

    private void SelectButtonAcivated()
    {
        BreakCurrentState();
    }

    /// <summary>
    /// Undoes SelectButton. Fields are nulled, so a second call, for example from OnDestroy after a
    /// step has already deselected, does nothing.
    /// </summary>
    public void DeselectButton()
    {
        if (tutorialButtons == null || tutorialButtons.Count == 0)
        {
            return;
        }
        foreach (var tutorialButton in tutorialButtons)
        {
            if (tutorialButton.ActionButton)
            {
                tutorialButton.ActionButton.onClick.RemoveListener(SelectButtonAcivated);
            }
            if (tutorialButton.SelectButton != null)
            {
                tutorialButton.SelectButton.SetParent(tutorialButton.OwnParent);
            }
            tutorialButton.OwnParent = null;
            tutorialButton.SelectButton = null;
            tutorialButton.ActionButton = null;
        }
    }

    public void ShowFinger(Vector2 target, FingerType fingerType)
    {
        m_FingerUI.ShowAnimate(target, fingerType);
    }

    public void HideFinger()
    {
        m_FingerUI.Hide();
    }

    /// <summary>
    /// Records the position of the first press of mouse button 0 and sets touchDown. From then on,
    /// each frame completes the step if isTouchBreak is set, or checks the drag distance if
    /// isSlideBreak is set.
    /// </summary>
    private void Update()
    {
        if (!touchDown && Input.GetMouseButtonDown(0))
        {
            touchPosition = Input.mousePosition;
            touchDown = true;
        }

        if (touchDown)
        {
            if (isTouchBreak)
            {
                BreakCurrentState();
            }

            if (isSlideBreak)
            {
                SlideTouchProcessing();
            }
        }
        else
        {
            touchDown = false;
            return;
        }
    }

    /// <summary>
    /// Measures only horizontal movement from the first press. Example: press at x = 100 and
    /// pointer at x = 310 gives 210 ≥ 200, so the slide flag is cleared and the step completes; at
    /// x = 250 the distance of 150 is too short.
    /// </summary>
    private void SlideTouchProcessing()
    {
        if (Mathf.Abs(touchPosition.x - Input.mousePosition.x) >= slideCheck)
        {
            isSlideBreak = false;
            BreakCurrentState();
        }
    }

    private void BreakCurrentState()
    {
        // Goes through the step's virtual StateComplete, which, once the step finishes, leads to
        // OnCloseTutorState and destruction of this clone.
        currentTutorial.StateComplete();
    }

    /// <summary>
    /// Runs for every clone, including one replaced by a newer load. Statics are cleared only if
    /// this clone is still the stored one, so a replacement's callback and target survive.
    /// </summary>
    private void OnDestroy()
    {
        DeselectButton();
        m_FingerUI.Hide();
        if (instantiate == gameObject)
        {
            instantiate = null;
            CompleteAction = null;
            TutorialTarget = null;
        }
        if (currentTutorial != null)
        {
            currentTutorial.OnStateComplete -= OnCloseTutorState;
        }
    }

    /// <summary>
    /// Slide is the only value SetTouchAction treats differently. Every value is also passed on to
    /// FingerAnimatorUi.
    /// </summary>
    public enum FingerType
    {
        Touch,
        Slide,
        Reposition,
        Rotate,
        Scale
    }

    /// <summary>
    /// Pairs a highlighted element with the button whose click completes the step. The constructor
    /// records the element's current parent, so it must run before SelectButton moves the element.
    /// </summary>
    public class TutorialButton
    {
        public Transform OwnParent;
        public Transform SelectButton;
        public Button ActionButton;

        public TutorialButton(Transform selectBtn, Button actionBtn)
        {
            OwnParent = selectBtn.parent;
            SelectButton = selectBtn;
            ActionButton = actionBtn;
        }
    }
}
