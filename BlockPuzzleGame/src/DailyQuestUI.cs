/*
 * Daily quest window that does all of its work in Awake. It reads the status, activates the quest
 * when needed, fills the reward slots and the localized task text, and pays out at once if the
 * status is NeedRewarded, then sets Complete. Update keeps the countdown current while the timer
 * is visible. The back button, Collect and Exit all hide the window.
 */
using WelmeTix;

using UnityEngine;
using UnityEngine.UI;



public class DailyQuestUI : WindowBehavior
{

    [SerializeField]
    private SoundObject m_Sound;

    [SerializeField]
    private Text m_TimerView;
    [SerializeField]
    private Text m_TaskText;
    [SerializeField]
    private Text m_CollectText;
    [SerializeField]
    private GameObject m_GetRewardView;
    [SerializeField]
    private GameObject m_GetTastView;
    [SerializeField]
    private DailyQuestRewardUi[] m_Rewards;
    [SerializeField]
    private Sprite[] m_RewardSprites;

    protected void Awake()
    {
        // GetDaylyQuestStatus runs the new-day check first, so a quest from an earlier day shows
        // as NeedActivate here.
        var status = Singleton<DailyQuestManager>.Instance.GetDaylyQuestStatus();

        if (status == DailyQuestStatus.Complete)
        {
            // A finished quest closes the window at once, so nothing below runs.
            Exit();
            return;
        }

        if (status == DailyQuestStatus.NeedActivate || status == DailyQuestStatus.Activate)
        {
            // ActivateDailyQuest returns early when the status is already Activate, so reopening
            // the window keeps today's quest.
            Singleton<DailyQuestManager>.Instance.ActivateDailyQuest();
            SetAcivateView(true);
        }
        var rewards = Singleton<DailyQuestManager>.Instance.GetCurrentQuestRewards();
        // Reward entries map by index onto m_Rewards. Sprite 0 is used for coins and sprite 1 for
        // bones; other types take their icon from BalanceManager.
        for (int i = 0; i < rewards.Length; i++)
        {
            
            if (rewards[i].RewardType == RewardType.Coin)
            {
                m_Rewards[i].SetRewardInfo(m_RewardSprites[0], rewards[i].Count);
            }
            else if (rewards[i].RewardType == RewardType.Bones)
            {
                m_Rewards[i].SetRewardInfo(m_RewardSprites[1], rewards[i].Count);
            }
            else
            {
                SingletonGameObjectManual<BalanceManager>.Instance.SetIconToReward(rewards[i]);
                if (rewards[i].Icon)
                {
                    m_Rewards[i].SetRewardInfo(rewards[i].Icon, rewards[i].Count);

                }
                else
                {
                    // A reward without an icon is only logged, and its slot is left as it was.
                    Debug.LogError("weekReward[index].Icon is null - reward icon is empty");
                }
            }
        }

        var qtype = Singleton<DailyQuestManager>.Instance.GetCurrenType();
        // The localization key is "DailyQuest" plus the quest's integer value, for example
        // "DailyQuest3". The text is then used as a format string.
        var taskText = Singleton<LocalizationService>.Instance.GetTextByKey("DailyQuest" + ((int)Singleton<DailyQuestManager>.Instance.GetCurrenType()));
        switch (qtype)
        {
            case QuestType.EatMeToday:
                var foodType = (FoodType)SingletonManual<Profile>.Instance.DailyRewardSettings.ItemIndex;
                var foodText = Singleton<LocalizationService>.Instance.GetTextByKey(foodType.ToString());
                taskText = string.Format(taskText, foodText);
                break;
            case QuestType.RubMyBelly:
                taskText = string.Format(taskText, SingletonManual<Profile>.Instance.DailyRewardSettings.CountAction);
                break;
        }
        m_TaskText.text = taskText;

        // This uses the status read at the start of Awake. Paying out and setting Complete
        // together means the next opening closes immediately.
        if (status == DailyQuestStatus.NeedRewarded)
        {
            SingletonGameObjectManual<BalanceManager>.Instance.ApplyDailyReward(rewards, CoinSourceType.DailyQuest);
            Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(DailyQuestStatus.Complete);
            SetAcivateView(false);
            m_Sound.PlaySound(0);
        }

    }

    protected void Start()
    {
        // Registered here and popped in OnDestroy, so the back button reaches this window only
        // while it exists.
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
    }

    private void SetAcivateView(bool isActivate)
    {
        m_GetRewardView.SetActive(!isActivate);
        m_GetTastView.SetActive(isActivate);
        m_TimerView.gameObject.SetActive(isActivate);
        if (!isActivate)
        {
            // Quest types whose integer value is 10 or higher use the TaskComplete2 text instead
            // of TaskComplete.
            if ((int)Singleton<DailyQuestManager>.Instance.GetCurrenType() >= 10)
            {
                m_CollectText.text = Singleton<LocalizationService>.Instance.GetTextByKey("TaskComplete2");
            }
            else
            {
                m_CollectText.text = Singleton<LocalizationService>.Instance.GetTextByKey("TaskComplete");
            }
        }
    }

    private void Update()
    {
        if (m_TimerView.gameObject.activeSelf)
        {
            m_TimerView.text = Singleton<DailyQuestManager>.Instance.GetLeftQuestTime();
        }
    }

    public void Collect()
    {
        Exit();
    }

    public void Exit()
    {
        HideWindow();
    }

    private void OnEscapeButtonPressed()
    {
        Exit();
    }
}
