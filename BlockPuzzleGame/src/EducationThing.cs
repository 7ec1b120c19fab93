/*
 * Displays one keyword as a tappable item with its localized label, its price in bones, an outline
 * or filled image, and the word the user has learnt for it. Start binds the item to the animal's
 * KeyWordInfo for the serialized keyword and listens for that info's user-word changes, and
 * OnDestroy releases the binding. A click that ValidationFunction allows plays the selection
 * animation and raises EventThingSelected. A word is first held with RememberUserWord and then
 * committed with SaveUserWord.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class EducationThing : MonoBehaviour
{
    [SerializeField] private Sprite            m_outlineImage;
    [SerializeField] private Sprite            m_fillImage;
    [SerializeField] private Text              m_text;
    [SerializeField] private Image             m_image;
    [SerializeField] private Button            m_button;
    [SerializeField] private Text              m_userWord;
    [SerializeField] private Animator          m_animator;
    [SerializeField] private Text              m_price;

    [SerializeField] private KeyWordType m_keyWord = KeyWordType.None;

    private const string AnimatonDefaultStateName    = "Empty";
    private const string AnimationSelectionTriggerName = "IsSelected";

    /// <summary>
    /// Null until Init runs in Start, so KeyWordType, BonesPrice and SaveUserWord need Start to
    /// have run.
    /// </summary>
    private KeyWordInfo m_keyWordInfo = null;

    private bool m_isSelecting = false;
    private bool m_isDeselecting = false;

    /// <summary>
    /// Lowercased word waiting between RememberUserWord and SaveUserWord; null means nothing is
    /// pending.
    /// </summary>
    private string m_rememberedWord;
    
    public event System.Action<EducationThing> EventThingSelected;
    public event System.Action                 EventSelectFinished;
    public event System.Action                 EventDeselectFinished;

    public bool IsInteractable
    {
        set { m_button.interactable = value; }
    }

    public string UserWord
    {
        // Shows the value in the label without storing it in KeyWordInfo.
        set
        {
            OnUserWordChanged(KeyWordInfo, value);
        }
    }

    public KeyWordType KeyWordType { get { return KeyWordInfo.WordType; } }

    public KeyWordInfo KeyWordInfo
    {
        get { return m_keyWordInfo; }
        private set
        {
            // Skipping an unchanged value keeps the handler from being subscribed twice to the
            // same info.
            if (value == m_keyWordInfo)
                return;

            if (m_keyWordInfo != null)
                m_keyWordInfo.EventUserWordChanged -= OnUserWordChanged;

            m_keyWordInfo = value;

            if (value != null)
                value.EventUserWordChanged += OnUserWordChanged;
        }
    }

    public int BonesPrice
    {
        get { return BalanceManager.Instance.Education.GetKeyWordPrice(KeyWordInfo.WordType); }
    }

    public System.Func<EducationThing, bool> ValidationFunction { get; set; }

    public void Deselect()
    {
        // OnDeselectFinished raises EventDeselectFinished only while this flag is set.
        m_isDeselecting = true;
        m_animator.SetBool(AnimationSelectionTriggerName, false);
    }

    public void RememberUserWord(string userWord)
    {
        // Null becomes empty so that ToLower can run; "Cat" is stored as "cat".
        if (userWord == null)
            userWord = string.Empty;

        m_rememberedWord = userWord.ToLower();
    }

    /// <summary>
    /// Returns false when nothing is pending. Otherwise it logs analytics, writes the word to
    /// KeyWordInfo and clears it, so a second call returns false.
    /// </summary>
    public bool SaveUserWord()
    {
        if (m_rememberedWord == null)
            return false;

        Singleton<AnalyticsManager>.Instance.CustomEvent("learn_word", "keyword", KeyWordType.ToString(), AnalyticsType.Localytics);

        KeyWordInfo.UserWord = m_rememberedWord;
        m_rememberedWord     = null;
        return true;
    }

    public void UpdateUserWord()
    {
        if (KeyWordInfo.IsLeart)
        {
            m_userWord.text = KeyWordInfo.UserWord;
            m_userWord.gameObject.SetActive(true);
            m_image.overrideSprite = m_fillImage;
            // Resizes the image to the sprite's own rect size.
            m_image.rectTransform.sizeDelta = m_image.overrideSprite.rect.size;
        }
        else
        {
            m_userWord.gameObject.SetActive(false);
        }
    }

    public void ResetAnimaton()
    {
        m_animator.Play(AnimatonDefaultStateName);
    }

	protected void Awake()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }  

    protected void Start()
    {
        m_text.text = Singleton<LocalizationService>.Instance.GetTextByKey(m_keyWord.ToString());
        Init(m_keyWord);
    }

	protected void OnDestroy () 
    {
        KeyWordInfo = null;
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    protected void OnEnable()
    {
        // Discards any word remembered before the object was disabled.
        m_rememberedWord = null;
    }

    protected void Reset()
    {
        m_outlineImage = null;
        m_fillImage    = null;
        m_text         = null;
        m_image        = null;
        m_button       = null;
        m_userWord     = null;
        m_animator     = null;
        m_price        = null;
    }

    private void Init(KeyWordType keyWord)
    {
        var animal  = MainManager.Instance.AnimalInfo;
        var keyWordInfo = animal.GetKeyWord(keyWord);
        KeyWordInfo = keyWordInfo;
        
        // Without a fill sprite the image is hidden; otherwise it shows the fill sprite if the
        // word is learnt and the outline if not.
        if (m_fillImage == null)
        {
            m_image.gameObject.SetActive(false);
        }
        else
        {
            m_image.overrideSprite = keyWordInfo.IsLeart ? m_fillImage : m_outlineImage;
            m_image.rectTransform.sizeDelta = m_image.overrideSprite.rect.size;
        }
        m_price.text = BonesPrice.ToString();

        UpdateUserWord();
    }

    private void OnButtonClicked()
    {
        // ValidationFunction is invoked directly, so it must be assigned before the button can be
        // clicked.
        if (ValidationFunction(this) == false)
            return;

        m_isSelecting = true;
        m_animator.SetBool(AnimationSelectionTriggerName, true);
        EventThingSelected.SafeInvoke(this);
    }

    /// <summary>
    /// The flags let each event fire once per select or deselect; a call with no request pending
    /// does nothing.
    /// </summary>
    private void OnSelectFinished()
    {
        if (m_isSelecting)
        {
            m_isSelecting = false;
            EventSelectFinished.SafeInvoke();
        }    
    }

    private void OnDeselectFinished()
    {
        if (m_isDeselecting)
        {
            m_isDeselecting = false;
            EventDeselectFinished.SafeInvoke();
        }
    }

    private void OnUserWordChanged(KeyWordInfo word, string newWord)
    {
        m_userWord.text = newWord;
        m_userWord.gameObject.SetActive(true);
    }
}
