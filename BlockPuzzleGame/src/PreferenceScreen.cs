/*
 * Runs a fixed number of picture-choice screens, each offering four image buttons, and collects
 * one answer per screen. Callers either draw random content indexes with GenerateScreenIndexes or
 * pass their own, then call SetScreenIndexes to pick the content and show the first screen.
 * Picking a button highlights it and enables Next. Next records the choice and advances, raising
 * EventFinished with all answers after the last screen. Back drops the last answer, or raises
 * EventCanceled on the first screen. The current screen number drives both the counter label and
 * the content that is shown.
 */
using System;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class PreferenceScreen : MonoBehaviour
{
    [SerializeField] private int m_screenCount = 5;
    [SerializeField] private Text m_currentScreenText;
    [SerializeField] private Button m_firstChoiceButton;
    [SerializeField] private Button m_secondChoiceButton;
    [SerializeField] private Button m_thirdChoiceButton;
    [SerializeField] private Button m_fourthChoiceButton;
    [SerializeField] private Button m_backButton;
    [SerializeField] private Button m_nextButton;
    [SerializeField] private Color m_selectColor = Color.gray;
    [SerializeField] private PreferContent[] m_preferedContent = new PreferContent[0];

    public event Action EventCanceled;
    public event Action<List<int>> EventFinished;

    public int ScreenCount { get { return m_screenCount; } }
    public List<int> ChoiceResults { get { return m_choiceResults; } }

    private int m_currentScreen;
    /// <summary>
    /// This list holds one entry per completed screen, each a choice number from 1 to 4. The same
    /// instance is passed to EventFinished and returned by ChoiceResults.
    /// </summary>
    private readonly List<int> m_choiceResults = new List<int>(5);
    private readonly List<PreferContent> m_currentPreferedContent = new List<PreferContent>(5);
    /// <summary>
    /// A value of -1 means no button is selected on the current screen.
    /// </summary>
    private int m_currentChoice = -1;

    private int CurrentScreen
    {
        get { return m_currentScreen; }
        set
        {
            m_currentScreen = value;
            // The label is one-based. For example, screen 0 of 5 shows "1/5".
            m_currentScreenText.text = string.Format("{0}/{1}", value + 1, m_screenCount);
        }
    }

    private Button CurrentChoiceButton
    {
        get
        {
            // Choice numbers run from 1 to 4, matching the button order. Any other value,
            // including -1, yields null.
            switch (m_currentChoice)
            {
                case -1:
                    return null;
                case 1:
                    return m_firstChoiceButton;
                case 2:
                    return m_secondChoiceButton;
                case 3:
                    return m_thirdChoiceButton;
                case 4:
                    return m_fourthChoiceButton;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// This method draws m_screenCount distinct content indexes without replacement, removing each
    /// picked index from the pool. For example, with 8 contents and 5 screens it yields 5 different
    /// values from 0 to 7. The results are appended to the caller's list, which is not cleared
    /// first.
    /// </summary>
    public void GenerateScreenIndexes(List<int> randomIndexes)
    {
        List<int> indexes = new List<int>(m_preferedContent.Length);
        for (int i = 0; i < m_preferedContent.Length; i++)
        {
            indexes.Add(i);
        }

        for (int i = 0; i < m_screenCount; i++)
        {
            int randomIndex = RandomUtils.GetRangeEx(0, indexes.Count);
            randomIndexes.Add(indexes[randomIndex]);
            indexes.RemoveAt(randomIndex);
        }
    }

    public void SetScreenIndexes(List<int> randomIndexes)
    {
        m_currentPreferedContent.Clear();
        foreach (int index in randomIndexes)
        {
            // Out-of-range indexes are clamped to the nearest valid entry. For example, 9 becomes
            // 7 when there are 8 contents.
            int arrayIndex = Mathf.Clamp(index, 0, m_preferedContent.Length - 1);
            m_currentPreferedContent.Add(m_preferedContent[arrayIndex]);
        }
        // UpdateScreenContent reads the entry at the current screen, so the list must contain at
        // least that many entries plus one.
        UpdateScreenContent();
    }

    #region Unity_lifecycle
    protected void Awake()
    {
        // The value is set through the property so the counter label is filled in before the first
        // frame.
        CurrentScreen = 0;
        m_currentPreferedContent.Clear();

        m_firstChoiceButton.onClick.AddListener(OnFirstChoiceClicked);
        m_secondChoiceButton.onClick.AddListener(OnSecondChoiceClicked);
        m_thirdChoiceButton.onClick.AddListener(OnThirdChoiceClicked);
        m_fourthChoiceButton.onClick.AddListener(OnFourthChoiceClicked);
        m_backButton.onClick.AddListener(OnBackButtonClicked);
        m_nextButton.onClick.AddListener(OnNextButtonClicked);
    }

    protected void Start()
    {
        m_nextButton.interactable = false;
    }

    protected void OnDestroy()
    {
        m_nextButton.onClick.RemoveListener(OnNextButtonClicked);
        m_backButton.onClick.RemoveListener(OnBackButtonClicked);
        m_fourthChoiceButton.onClick.RemoveListener(OnFourthChoiceClicked);
        m_thirdChoiceButton.onClick.RemoveListener(OnThirdChoiceClicked);
        m_secondChoiceButton.onClick.RemoveListener(OnSecondChoiceClicked);
        m_firstChoiceButton.onClick.RemoveListener(OnFirstChoiceClicked);
    }

    protected void Reset()
    {
        m_screenCount = 5;
        m_currentScreenText = null;
        m_firstChoiceButton = null;
        m_secondChoiceButton = null;
        m_thirdChoiceButton = null;
        m_fourthChoiceButton = null;
        m_backButton = null;
        m_nextButton = null;

        m_selectColor = Color.gray;
        m_preferedContent = new PreferContent[0];
    }
    #endregion

    private void UpdateScreenContent()
    {
        PreferContent preferedContent = m_currentPreferedContent[m_currentScreen];
        m_firstChoiceButton.image.overrideSprite = preferedContent.FirstChoice;
        m_secondChoiceButton.image.overrideSprite = preferedContent.SecondtChoice;
        m_thirdChoiceButton.image.overrideSprite = preferedContent.ThirdChoice;
        m_fourthChoiceButton.image.overrideSprite = preferedContent.FourthChoice;
    }

    #region Events
    private void OnFirstChoiceClicked()
    {
        OnChoiceClicked(1);
    }

    private void OnSecondChoiceClicked()
    {
        OnChoiceClicked(2);
    }

    private void OnThirdChoiceClicked()
    {
        OnChoiceClicked(3);
    }

    private void OnFourthChoiceClicked()
    {
        OnChoiceClicked(4);
    }

    private void OnChoiceClicked(int index)
    {
        // Before the new button is highlighted, the previously selected button is returned to
        // white.
        if (CurrentChoiceButton != null)
        {
            CurrentChoiceButton.image.color = Color.white;
        }
        m_currentChoice = index;
        CurrentChoiceButton.image.color = m_selectColor;
        m_nextButton.interactable = true;
    }

    private void OnBackButtonClicked()
    {
        if (CurrentScreen > 0)
        {
            // Going back discards the answer that was recorded for the previous screen, and the
            // selection is cleared. The earlier choice is not re-highlighted.
            m_choiceResults.RemoveAt(m_choiceResults.Count - 1);
            if (CurrentChoiceButton != null)
            {
                CurrentChoiceButton.image.color = Color.white;
            }
            m_currentChoice = -1;
            m_nextButton.interactable = false;
            CurrentScreen--;
            UpdateScreenContent();
        }
        else
        {
            EventCanceled.SafeInvoke();
        }
    }

    private void OnNextButtonClicked()
    {
        // The current choice is recorded before advancing. Next is only interactable after a
        // choice has been made.
        m_choiceResults.Add(m_currentChoice);
        CurrentScreen++;
        // Once the increment reaches m_screenCount, all answers are reported and the content is
        // not updated any further.
        if (CurrentScreen == m_screenCount)
        {
            EventFinished.SafeInvoke(m_choiceResults);
        }
        else
        {
            // The highlight is removed, but m_currentChoice keeps its value from the previous
            // screen.
            CurrentChoiceButton.image.color = Color.white;
            m_nextButton.interactable = false;
            UpdateScreenContent();
        }
    }
    #endregion
}
