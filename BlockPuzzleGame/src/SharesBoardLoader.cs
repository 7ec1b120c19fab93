/*
 * Chooses which offers to show and shows them one at a time. When the main HUD is shown,
 * CheckShares walks every configured offer and sends it by type to CheckFirstPurchase or
 * CheckHolidays, and either may start LoadSharesBoard. LoadSharesBoard raises
 * m_isMessageBoardProcessing, builds the board under this transform and initializes it.
 * OnSharesBoardClosed clears the flag so the walk moves on to the next offer. Start restores the
 * holiday badge through CheckNotification, and every check reads and writes the shown and accepted
 * records in Profile.Instance.TutorialSettings.
 */
using System.Collections;
using System.Linq;
using WelmeTix;
using UnityEngine;

public class SharesBoardLoader : MonoBehaviour {
    [SerializeField]
    private SharesNotification m_notification = null;
    /// <summary>
    /// Resources path of the board prefab.
    /// </summary>
    private const string SharesBoardPath = "Scripts/Shares/Board";

    /// <summary>
    /// Holds the most recently loaded board, which is replaced on every load.
    /// </summary>
    private SharesBoard m_board = null;
    /// <summary>
    /// Set while a board is loading or open. CheckShares waits on it.
    /// </summary>
    private bool m_isMessageBoardProcessing = false;
    private readonly WaitForEndOfFrame m_endOfFrame = new WaitForEndOfFrame();

    public void OnMainHUDShowed()
    {
        StartCoroutine(CheckShares());
    }
    #region unity
    protected void Awake () 
    {
        m_notification.gameObject.SetActive(false);
    }

    protected void Start()
    {
        CheckNotification();
    }

    protected void OnDestroy()
    {
        m_notification.EventButtonClicked -= OnNotificationClicked;
        if (m_board != null)
        {
            m_board.EventBoardClosed -= OnSharesBoardClosed;
        }
    }

    protected void Reset()
    {

    }
#endregion

    /// <summary>
    /// Runs only for players with payer status whose level lies within MinLevel..MaxLevel. Trigger
    /// levels are MinLevel, MinLevel + LevelRepeat and so on, up to the smaller of MaxLevel and the
    /// balance maximum. The board shows when a trigger level is above the recorded level and at or
    /// below the current one. Example: Min 2, repeat 3, max 10, recorded 5, level 9. Trigger 2
    /// fails, 5 fails because 5 &lt; 5 is false, and 8 passes, so the board shows and 9 is
    /// recorded.
    /// </summary>
    private void CheckFirstPurchase(SharesTypeInfo shareInfo)
    {
        if (Profile.Instance.AnalyticsSettings.PayerStatus != PlayerStatus.payer)
        {
            return;
        }

        var level = MainManager.Instance.AnimalInfo.AnimalLevel;
        if (level < shareInfo.Condition.MinLevel)
        {
            return;
        }

        if (level > shareInfo.Condition.MaxLevel)
        {
            return;
        }

        // A zero step would never advance the loop below.
        if (shareInfo.Condition.LevelRepeat == 0)
        {
            return;
        }

        // -1 means the offer was never shown, so the first trigger level qualifies.
        int showedLevel = -1;
        if (Profile.Instance.TutorialSettings.SharesShownLevel.ContainsKey(shareInfo.Name))
        {
            showedLevel = Profile.Instance.TutorialSettings.SharesShownLevel[shareInfo.Name];
        }

        var animalBalanceLevel = SingletonGameObjectManual<BalanceManager>.Instance.MaxAnimalLevel;
        var maxLevel = shareInfo.Condition.MaxLevel >= animalBalanceLevel ? animalBalanceLevel : shareInfo.Condition.MaxLevel; //check real animal level
        for (int i = shareInfo.Condition.MinLevel; i <= maxLevel; i += shareInfo.Condition.LevelRepeat)
        {
            if ((showedLevel < i) && (level >= i))
            {
                StartCoroutine(LoadSharesBoard(shareInfo));
                // The current level is recorded, not the trigger level, so triggers already passed
                // are never shown again.
                Profile.Instance.TutorialSettings.SharesShownLevel[shareInfo.Name] = level;
                break;
            }
        }
    }

    /// <summary>
    /// A holiday board shows only while the offer is active, was not accepted this calendar year,
    /// and was last shown at least two days ago. Those two days are counted from midnight of the
    /// day it was shown, so a showing at 23:00 allows a repeat 25 hours later.
    /// </summary>
    private void CheckHolidays(SharesTypeInfo shareInfo)
    {
        var isActive = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.IsHolidayActive(shareInfo);
        if (!isActive)
        {
            return;
        }

        var tutorSettings = Profile.Instance.TutorialSettings;
        if (tutorSettings.SharesAcceptTime.ContainsKey(shareInfo.Name))
        {
            var sharesTime = tutorSettings.SharesAcceptTime[shareInfo.Name];
            if (sharesTime.Year == System.DateTime.Now.Year)
            {
                return;
            }
        }

        if (tutorSettings.SharesShownTime.ContainsKey(shareInfo.Name))
        {
            var sharesTime = tutorSettings.SharesShownTime[shareInfo.Name];
            var now = System.DateTime.Now;
            var intervalDatetime = sharesTime.Date;
            var totalDays = (now - intervalDatetime).TotalDays;
            if (totalDays < 2)
            {
                return;
            }
        }

        StartCoroutine(LoadSharesBoard(shareInfo));
        // The shown time is recorded when loading starts, not when the board opens.
        Profile.Instance.TutorialSettings.SharesShownTime[shareInfo.Name] = System.DateTime.Now;
    }

    private void CheckNotification()
    {
        // Only the first Holiday offer is considered.
        var holidayInfo = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.Infos.FirstOrDefault(t => t.SharesType == SharesType.Holiday);
        if (holidayInfo == null)
        {
            return;
        }

        var isActive = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.IsHolidayActive(holidayInfo);
        if (!isActive)
        {
            return;
        }

        var tutorSettings = Profile.Instance.TutorialSettings;
        if (tutorSettings.SharesAcceptTime.ContainsKey(holidayInfo.Name))
        {
            var sharesTime = tutorSettings.SharesAcceptTime[holidayInfo.Name];
            if (sharesTime.Year == System.DateTime.Now.Year)
            {
                return;
            }
        }

        if (tutorSettings.SharesShownTime.ContainsKey(holidayInfo.Name))
        {
            var sharesTime = tutorSettings.SharesShownTime[holidayInfo.Name];
            var now = System.DateTime.Now;
            var intervalDatetime = sharesTime.Date;
            var totalDays = (now - intervalDatetime).TotalDays;
            // This is the same window in which CheckHolidays refuses to show the board again, so
            // the badge stands in for it during those two days.
            if (totalDays < 2)
            {
                m_notification.gameObject.SetActive(true);
                m_notification.Init(null, holidayInfo.StartDate + holidayInfo.Duration, holidayInfo.Name);
                m_notification.EventButtonClicked += OnNotificationClicked;
                return;
            }
        }
    }

    /// <summary>
    /// An unknown offer type throws and ends the walk. StartCoroutine runs LoadSharesBoard up to
    /// its first yield at once, so the flag is already set when the wait loop runs, and only one
    /// board is open at a time.
    /// </summary>
    private IEnumerator CheckShares()
    {
        for (int i = 0; i < SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.Infos.Length; i++)
        {
            var shareInfo = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.Infos[i];
            switch (shareInfo.SharesType)
            {
                case SharesType.FirstPurchase:
                    CheckFirstPurchase(shareInfo);
                    break;
                case SharesType.Holiday:
                    CheckHolidays(shareInfo);
                    break;
                default:
                    throw new System.Exception("Unsupported shares type '" + shareInfo.SharesType + "'");
            }
            while (m_isMessageBoardProcessing)
            {
                yield return m_endOfFrame;
            }
        }
    }

    /// <summary>
    /// Called both by the offer checks and when the notification badge is clicked.
    /// </summary>
    private IEnumerator LoadSharesBoard(SharesTypeInfo sharesInfo)
    {
        m_isMessageBoardProcessing = true;

        var request = Resources.LoadAsync<SharesBoard>(SharesBoardPath);
        yield return request;
        var board = (SharesBoard)request.asset;
        m_board = Instantiate(board);
        // The board is parented to the loader, with its local position and scale reset.
        m_board.transform.SetParent(transform);
        m_board.transform.localPosition = Vector3.zero;
        m_board.transform.localScale = Vector3.one;
        yield return new WaitForEndOfFrame();
        m_board.Init(sharesInfo);
        // The close handler is attached after Init and removed again in OnSharesBoardClosed.
        m_board.EventBoardClosed += OnSharesBoardClosed;
    }

    private void OnSharesBoardClosed(bool isNotify)
    {
        // The badge is kept only for a holiday board closed with the close or back button;
        // otherwise it is hidden.
        if (m_board.IsNotification && (isNotify != false))
        {
            m_board.FillSharesNotification(m_notification);
            m_notification.EventButtonClicked += OnNotificationClicked;
        }
        else
        {
            m_notification.gameObject.SetActive(false);
        }
        m_board.EventBoardClosed -= OnSharesBoardClosed;
        // Clearing the flag lets CheckShares go on to the next offer.
        m_isMessageBoardProcessing = false;
    }

    private void OnNotificationClicked(string sharesName)
    {
        // The handler fires once: it unsubscribes first, then reopens the first offer whose Name
        // matches.
        m_notification.EventButtonClicked -= OnNotificationClicked;
        var infos = SingletonGameObjectManual<BalanceManager>.Instance.SharesBalance.Infos;
        foreach (var type in infos)
        {
            if (type.Name == sharesName)
            {
                StartCoroutine(LoadSharesBoard(type));
                break;
            }
        }
    }
}
