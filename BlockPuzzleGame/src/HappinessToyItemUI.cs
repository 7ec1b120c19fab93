/*
 * Drives one toy slot: SetToy fills it with an icon and count, and ResetToy empties it back to a
 * plus icon. Clicking an empty slot raises OnNeedOpenShop, while clicking a filled one asks the
 * animal's play behaviour to play with that toy. While enabled it follows toy count changes and
 * empties itself when the count reaches zero. After a refused play it waits for the next behaviour
 * end and may show the play-denial message.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HappinessToyItemUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_plusIcon;

    [SerializeField]
    private Button m_button;

    [SerializeField]
    private Image m_toyIcon;

    [SerializeField]
    private Text m_toysCount;

    [SerializeField]
    private UnityEvent OnNeedOpenShop;

    /// <summary>
    /// ToyType.None marks an empty slot; IsToySet reads this.
    /// </summary>
    public ToyType ToyShopItemType { get; private set; }

    private bool IsToySet
    {
        get { return ToyShopItemType != ToyType.None; }
    }

    public void SetToy(ToyShopItemInfo info, int count)
    {
        ToyShopItemType = info.ToyType;
        m_toyIcon.sprite = info.Icon;
        m_toysCount.text = count.ToString();
        SetToyActive(true);
    }

    public void ResetToy()
    {
        ToyShopItemType = ToyType.None;
        m_toyIcon.sprite = null;
        // The count text is left as it is, since it is hidden along with its parent.
        SetToyActive(false);
    }

    protected void Awake()
    {
    }

    protected void Start()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    protected void OnEnable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventToyCountChanged += OnToyCountChanged;
    }

    protected void OnDisable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventToyCountChanged -= OnToyCountChanged;
        if (SingletonManual<MainManager>.Instance.PlayerAnimal != null)
        {
            // Drops a pending denial listener if the slot is disabled before the refused behaviour
            // ends.
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= OnBehaviourEnded;
        }
    }

    protected void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    private void SetToyActive(bool value)
    {
        m_plusIcon.SetActive(!value);
        m_toyIcon.gameObject.SetActive(value);
        // Toggles the count's parent object, so whatever surrounds the count goes with it.
        m_toysCount.transform.parent.gameObject.SetActive(value);
    }

    private void OnButtonClicked()
    {
        if (!IsToySet)
        {
            OnNeedOpenShop.Invoke();
            return;
        }

        var play = SingletonManual<MainManager>.Instance.PlayerAnimal.GetBehaviour<AnimalBehaviourPlay>(AnimalBehaviourType.HappinesPlay);

        var success = play.RunPlayAnimation(ToyShopItemType);
        if (!success)
        {
            // A refused play starts Denied in its place; the first end event after that is the
            // refusal's, and the subscription is removed then.
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += OnBehaviourEnded;
        }
    }

    private void OnToyCountChanged(ToyType toyType, int newCount)
    {
        if (ToyShopItemType != toyType)
        {
            return;
        }

        m_toysCount.text = newCount.ToString();
        // Zero owned toys empties the slot; the count text set just before stays hidden.
        if (newCount == 0)
        {
            ResetToy();
        }
    }

    /// <summary>
    /// Unsubscribes on the first end event whatever its type, so each refused click handles at most
    /// one end.
    /// </summary>
    private void OnBehaviourEnded(AnimalBehaviourType behType)
    {
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= OnBehaviourEnded;
        if (behType != AnimalBehaviourType.Denied)
        {
            return;
        }

        // The message appears only while the tutorial flag is set; ticking its checkbox clears the
        // flag through OnPlayDenialAccepted.
        if (SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowPlayDenial)
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.PlayDenial, OnPlayDenialAccepted);
        }
    }

    private void OnPlayDenialAccepted(bool isChecked)
    {
        if (isChecked)
        {
            SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowPlayDenial = false;
        }
    }
}
