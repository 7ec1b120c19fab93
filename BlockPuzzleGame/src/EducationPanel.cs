/*
 * Runs a carousel of education views that the user moves through with arrow buttons or horizontal
 * swipes, and keeps a label showing the animal's bones count. Only the first view starts active.
 * Each move plays the old view's disappearance and the neighbour's appearance, and further moves
 * are ignored until a view reports that its disappearance has finished. Views can block navigation
 * while they are busy. Closing a view or pressing the Android back button loads the main scene,
 * and every subscription made in Awake and Start is undone in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class EducationPanel : MonoBehaviour
{
    [SerializeField] private GUISwipeArea  m_swipeArea;
    [SerializeField] private Text          m_bonesCount;
    [SerializeField] private Button        m_leftButton;
    [SerializeField] private Button        m_rightButton;
    [SerializeField] private AnimalSpeechRecognizer m_recognizer;

    [SerializeField] private EducationInstitutionView[] m_views = new EducationInstitutionView[0];

    private int  m_currentView  = 0;
    /// <summary>
    /// Set when a transition starts and cleared when a view raises EventDisapearanceFinished; both
    /// arrow handlers ignore clicks while it is set.
    /// </summary>
    private bool m_isDisapearing = false;

    private bool m_isSwipeAvailable = true;
    public bool IsSwipeAvailable
    {
        get { return m_isSwipeAvailable; }
        set
        {
            m_isSwipeAvailable = value;

            // Turning swiping back on recomputes the arrows from the current index instead of
            // enabling both, so the ends stay respected.
            if (value == true)
            {
                UpdateArrowsStatus();
            }
            else
            {
                m_leftButton.interactable  = false;
                m_rightButton.interactable = false;
            }
        }
    }
	
    protected void Awake()
    {
        m_swipeArea.EventBigDraggedX += OnSwiped;
        m_leftButton .onClick.AddListener(OnLeftButtonClicked);
        m_rightButton.onClick.AddListener(OnRightButtonClicked);
        m_recognizer.IsInteractable = false;

        MainManager.Instance.AnimalInfo.EventBonesCountChanged += OnBonesCountChanged;
        // Called once directly so the label shows the current count before any change event
        // arrives.
        OnBonesCountChanged(MainManager.Instance.AnimalInfo.BonesCount);

        for (int i = 0; i < m_views.Length; ++i)
        {
            var view = m_views[i];

            view.EventBlockStarted            += OnBlockStarted;
            view.EventBlockEnded              += OnBlockEnded;
            view.EventClosed                  += OnViewClosed;
            view.EventDisapearanceFinished    += OnDisapearanceFinished;
            // Views after the first stay inactive until navigation activates them.
            view.gameObject.SetActive(i == 0);
        }

        UpdateArrowsStatus();
    }

    protected void Start()
    {
        AndroidBackButtonListener.Instance.AddListener(OnEscapeButtonPressed);
    }

	protected void OnDestroy()
    {
        AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);

        for (int i = 0; i < m_views.Length; ++i)
        {
            var view = m_views[i];

            view.EventDisapearanceFinished -= OnDisapearanceFinished;
            view.EventClosed               -= OnViewClosed;
            view.EventBlockEnded           -= OnBlockEnded;
            view.EventBlockStarted         -= OnBlockStarted;
        }

        MainManager.Instance.AnimalInfo.EventBonesCountChanged -= OnBonesCountChanged;

        m_rightButton.onClick.RemoveListener(OnRightButtonClicked);
        m_leftButton .onClick.RemoveListener(OnLeftButtonClicked);
        m_swipeArea.EventBigDraggedX -= OnSwiped;
    }

    protected void Reset()
    {
        m_views        = new EducationInstitutionView[0];
        m_swipeArea    = null;
        m_bonesCount   = null;
        m_leftButton   = null;
        m_rightButton  = null;
        m_recognizer   = null;
    }

    /// <summary>
    /// Enables both arrows, then disables any that points past an end. With three views, index 0
    /// disables left, index 2 disables right, and index 1 leaves both on.
    /// </summary>
    private void UpdateArrowsStatus()
    {
        m_leftButton.interactable  = true;
        m_rightButton.interactable = true;

        if (m_currentView == 0)
        {
            m_leftButton.interactable = false;
        }

        if (m_currentView == m_views.Length - 1)
        {
            m_rightButton.interactable = false;
        }
    }

    private void OnViewClosed()
    {
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 15f);
    }

    /// <summary>
    /// The index stays in range because of the arrow state: a non-interactable Button does not fire
    /// onClick, and OnSwiped checks interactable first.
    /// </summary>
    private void OnLeftButtonClicked()
    {
        if (!m_isSwipeAvailable)
            return;

        if (m_isDisapearing == true)
            return;

        m_views[m_currentView].PlayLeftToRightDisappearance();
        --m_currentView;
        m_views[m_currentView].gameObject.SetActive(true);
        m_views[m_currentView].PlayLeftToRightAppearance();
        m_isDisapearing = true;

        UpdateArrowsStatus();
    }

    private void OnRightButtonClicked()
    {
        if (!m_isSwipeAvailable)
            return;

        if (m_isDisapearing == true)
            return;

        m_views[m_currentView].PlayRightToLeftDisappearance();
        ++m_currentView;
        m_views[m_currentView].gameObject.SetActive(true);
        m_views[m_currentView].PlayRightToLeftAppearance();
        m_isDisapearing = true;

        UpdateArrowsStatus();
    }

    private void OnBonesCountChanged(int newValue)
    {
        m_bonesCount.text = newValue.ToString();
    }

    /// <summary>
    /// Raised by whichever view finished disappearing; the view that is now current completes its
    /// appearance.
    /// </summary>
    private void OnDisapearanceFinished()
    {
        m_isDisapearing = false;
        m_views[m_currentView].FinishAppearance();
    }

    /// <summary>
    /// A positive drag goes to the previous view and a negative one to the next, but only when the
    /// matching arrow is enabled.
    /// </summary>
    private void OnSwiped(bool isPos)
    {
        if (isPos)
        {
            if (m_leftButton.interactable)
                OnLeftButtonClicked();
        }
        else
        {
            if (m_rightButton.interactable)
                OnRightButtonClicked();
        }
    }

    /// <summary>
    /// Writes the field directly, so the arrow buttons keep their state, but the click handlers'
    /// guards reject navigation until OnBlockEnded.
    /// </summary>
    private void OnBlockStarted()
    {
        m_swipeArea.IsEnable = false;
        m_isSwipeAvailable   = false;
    }

    private void OnBlockEnded()
    {
        m_swipeArea.IsEnable = true;
        m_isSwipeAvailable   = true;
    }

    private void OnEscapeButtonPressed()
    {
        OnViewClosed();
    }
}
