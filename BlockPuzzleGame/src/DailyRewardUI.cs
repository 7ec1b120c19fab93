/*
 * Weekly daily-reward window. Awake hides the root, and Start builds the view from the week's
 * rewards and the status returned by CheckDailyReward, then shows it. NeedReward marks days as
 * collected, plays a sound and applies the reward. NeedRestore shows a missed-streak state
 * offering a restore by video ad or by coins, while LoseAction resets the streak. After either
 * choice, ResetView rebuilds the view, or reopens the panel through WindowController when m_Root
 * no longer exists.
 */
using System;

using WelmeTix;

using UnityEngine;


public class DailyRewardUI : WindowBehavior
{
    [SerializeField]
    private GameObject m_Root;

    [SerializeField]
    private SoundObject m_Sound;

    [SerializeField]
    private DayRewardUI[] m_Reward;

    [SerializeField]
    private GameObject[] m_RestoreObjects;

    [SerializeField]
    private GameObject[] m_CollectObjects;

    [SerializeField]
    private Sprite[] m_RewardSprites;

    [Header("Info Setting")]
    [SerializeField]
    private GameObject m_WatchVideo;
    [SerializeField]
    private GameObject m_PayMoney;

    /// <summary>
    /// Selects the ad path in RestoreAction when true and the coin path when false; it is set to
    /// true only in the NeedRestore branch.
    /// </summary>
    private bool isWatchVideo;
    private bool isWithoutChoese;

    public override bool IsSharedCanvas { get { return false; } }

    /// <summary>
    /// Kept so that OnApplicationQuit knows whether a restore was still pending.
    /// </summary>
    private DailyRewardStatus currentDailyStatus;

    protected void Awake()
    {
        m_Root.SetActive(false);
    }

    protected void Start()
    {
        CheckRewardView();
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }
    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
    }

    private void CheckRewardView()
    {
        var weekReward = SingletonGameObjectManual<BalanceManager>.Instance.GetWeekReward();
        currentDailyStatus = SingletonManual<Profile>.Instance.DailyRewardSettings.CheckDailyReward();

        // Week rewards map by index onto m_Reward, and day labels start at 1.
        for (int i = 0; i < weekReward.Length; i++)
        {
            if (weekReward[i].RewardType == RewardType.Coin)
            {
                m_Reward[i].SetDayParam(m_RewardSprites[0], weekReward[i].Count, i + 1);
            }
            else
            {
                SingletonGameObjectManual<BalanceManager>.Instance.SetIconToReward(weekReward[i]);
                if (weekReward[i].Icon)
                {
                    m_Reward[i].SetDayParam(weekReward[i].Icon, weekReward[i].Count, i + 1);

                }
                else
                {
                    Debug.LogError("weekReward[index].Icon is null - reward icon is empty");
                }
            }
        }

        if (currentDailyStatus == DailyRewardStatus.NeedRestore)
        {
            // Passing false hides m_RestoreObjects and shows m_CollectObjects. The first DayNum
            // days are lit, then SetLockCheckByDays switches every check to the "no" mark.
            SetRewardPanel(false);
            ActivateDays(SingletonManual<Profile>.Instance.DailyRewardSettings.DayNum, false);
            SetLockCheckByDays();
            isWatchVideo = true;
            // The profile records that the video option has been offered.
            SingletonManual<Profile>.Instance.DailyRewardSettings.isWatchVideoUsed = true;
            m_WatchVideo.SetActive(isWatchVideo);
            m_PayMoney.SetActive(!isWatchVideo);
        }
        else if (currentDailyStatus == DailyRewardStatus.NeedReward)
        {
            SetRewardPanel(true);
            // Example: DayNum 2 lights and checks days 0 to 2, and day 2 also gets the animated
            // check.
            ActivateDays(SingletonManual<Profile>.Instance.DailyRewardSettings.DayNum + 1, true);
            m_Sound.PlaySound(0);

            SingletonGameObjectManual<BalanceManager>.Instance.GetApplyDailyReward();
        }
        // The root is shown only after every day has been set up.
        m_Root.SetActive(true);
    }
    
    private void SetRewardPanel(bool isReward)
    {
        foreach (var item in m_RestoreObjects)
        {
            item.SetActive(isReward);
        }
        foreach (var item in m_CollectObjects)
        {
            item.SetActive(!isReward);
        }
    }

    /// <summary>
    /// Activate hides both check marks, so SetCheck runs after it to show the OK mark. Days from
    /// dayCount onward are dimmed and left with no mark.
    /// </summary>
    private void ActivateDays(int dayCount, bool isSetReward = false)
    {
        for (int i = 0; i < dayCount; i++)
        {
            m_Reward[i].Activate(true);
            m_Reward[i].SetCheck(true);

            if (isSetReward && i == dayCount - 1)
            {
                m_Reward[i].ActivateCheck();
            }
        }
        for (int i = dayCount; i < m_Reward.Length; i++)
        {
            m_Reward[i].Activate(false);
        }
    }

    private void SetLockCheckByDays()
    {
        for (int i = 0; i < m_Reward.Length; i++)
        {
            m_Reward[i].SetCheck(false);
        }
    }

    public override void HideWindow()
    {
        base.HideWindow();
    }

    public void CollectReward()
    {
        HideWindow();
    }

    public void RestoreAction()
    {
        if (isWatchVideo)
        {
            // If the ad cannot be shown, the failure handler runs, and it does nothing.
            if (!UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed))
            {
                WatchVideoFailed();
            }
        }
        else
        {
            // With too few coins, the coin purchase UI on the MainGameUI object is opened instead.
            if (MainManager.Instance.AccountInfo.CheckPayEnable(SingletonGameObjectManual<BalanceManager>.Instance.DailyRestoreCoins))
            {
                MainManager.Instance.AccountInfo.SpendCoins(SingletonGameObjectManual<BalanceManager>.Instance.DailyRestoreCoins, CoinSpendType.RestoreDailyReward, string.Empty);
                Restore();
            }
            else
            {
                GameObject.Find("/MainGameUI").GetComponent<GameMenuUI>().OnCoinButtonClicked();
            }
        }
    }
    //ad
    void WatchVideoFailed()
    {
    }

    private void WatchVideoFinished()
    {
        Restore();
    }

    void Restore()
    {
        SingletonManual<Profile>.Instance.DailyRewardSettings.RestoreDaylyReward();
        ResetView();
    }
    private void ResetView()
    {
        // Unity's null check is also true for a destroyed m_Root; in that case the panel is
        // reopened through WindowController instead of rebuilt here.
        if (!m_Root)
        {
            var windowController = WindowController.runtime;
            if (windowController.CurrentWindow != null)
            {
                windowController.ShowNextWindow(global::WindowName.DailyRewardPanel);
            }
            else
            {
                windowController.ShowWindow(global::WindowName.DailyRewardPanel);
            }
            return;
        }
        // Hiding first lets CheckRewardView show the root again with the freshly read status.
        m_Root.SetActive(false);
        CheckRewardView();
    }

    public void LoseAction()
    {
        SingletonManual<Profile>.Instance.DailyRewardSettings.ResetDaylyReward();
        ResetView();
    }

    private void OnApplicationQuit()
    {
        // Quitting while a restore is pending counts as losing the streak.
        if (currentDailyStatus == DailyRewardStatus.NeedRestore)
        {
            LoseAction();
        }
    }

    /// <summary>
    /// The back button is registered but does nothing, so it cannot close this window.
    /// </summary>
    private void OnEscapeButtonPressed()
    {
    }
}
