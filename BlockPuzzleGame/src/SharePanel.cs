using System;

using Object = UnityEngine.Object;

using WelmeTix;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Preview popup for a finished clip or image. The share-reward flag is kept per ShareTarget in the
/// profile settings.
/// </summary>
public class SharePanel : MonoBehaviour
{
    public Action<ShareSource> OnShare;
    public Action OnPreview;
    public Action OnClose;

    [SerializeField]
    private GameObject m_Watermark;

    [SerializeField]
    private GameObject m_Panel;

    [SerializeField]
    private Image m_Preview;

    [SerializeField]
    private Button m_PreviewButton;

    [SerializeField]
    private Button m_FbShareButton;

    [SerializeField]
    private Button m_InsShareButton;

    [SerializeField]
    private Button m_TwShareButton;

    [SerializeField]
    private Button m_ShareButton;

    [SerializeField]
    private GameObject m_FbObject;

    [SerializeField]
    private GameObject m_TwObject;

    [SerializeField]
    private Button m_Close;

    [SerializeField]
    private GameObject m_RewardPanel;

    private ShareSource shareSource = ShareSource.Other;
    private ShareTarget currentShareTarget;

    protected void Awake()
    {
        m_PreviewButton.onClick.AddListener(Preview);
        m_ShareButton.onClick.AddListener(OtherShare);
        m_TwShareButton.onClick.AddListener(TwShare);
        m_InsShareButton.onClick.AddListener(InsShare);
        m_FbShareButton.onClick.AddListener(FbShare);
        m_Close.onClick.AddListener(Close);
        // Only the generic share button stays visible; the per-network buttons are wired but
        // hidden.
        m_FbShareButton.gameObject.SetActive(false);
        m_InsShareButton.gameObject.SetActive(false);
        m_TwShareButton.gameObject.SetActive(false);
    }

    public void SetTargetAction(ShareTarget shareTarget)
    {
        currentShareTarget = shareTarget;
        // The reward badge shows only while this target has never been shared. Call this before
        // Share, because Share reads currentShareTarget.
        m_RewardPanel.SetActive(!SingletonManual<Profile>.Instance.ApplicationSettings[currentShareTarget]);
    }

    public void SetActivePlay(bool isActive)
    {
        m_PreviewButton.gameObject.SetActive(isActive);
    }

    public void SetImage(Sprite preview, bool showWatermark = false)
    {
        m_Preview.sprite = preview;
        SetActive(true);
        if (m_Watermark)
        {
            m_Watermark.SetActive(showWatermark);
        }
    }

    public void Preview()
    {
        OnPreview.SafeInvoke();
    }

    private void FbShare()
    {
        Share(ShareSource.Facebook);
    }

    private void InsShare()
    {
        Share(ShareSource.Instagram);
    }

    private void TwShare()
    {
        Share(ShareSource.Twitter);
    }

    private void OtherShare()
    {
        Share(ShareSource.Other);
    }

    public void Share(ShareSource source)
    {
        shareSource = source;
        // The first share per target pays 5 coins and then sets the flag, so later shares pay
        // nothing. The coins are granted on the tap, before OnShare runs, whether or not the share
        // later completes.
        if (!SingletonManual<Profile>.Instance.ApplicationSettings[currentShareTarget])
        {
            SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(5, CoinSourceType.ShareAction, false);
            SingletonManual<Profile>.Instance.ApplicationSettings[currentShareTarget] = true;
        }
        m_RewardPanel.SetActive(false);
        Singleton<AnalyticsManager>.Instance.SendShareActivate(true, currentShareTarget);
        OnShare.SafeInvoke(shareSource);
        ShowQuestReward();
    }
    
    public void Close()
    {
        OnClose.SafeInvoke();
        SetActive(false);
        ShowQuestReward();
    }

    private void ShowQuestReward()
    {
        // If a window is already open, the quest panel is queued behind it instead of being shown
        // over it.
        if(Singleton<DailyQuestManager>.Instance.GetDaylyQuestStatus() == DailyQuestStatus.NeedRewarded && WindowController.runtime != null)
        {
            if(WindowController.runtime.CurrentWindow != null)
            {
                WindowController.runtime.ShowNextWindow(WindowName.DailyQuestPanel);
            }
            else
            {
                WindowController.runtime.ShowWindow(WindowName.DailyQuestPanel);
            }
        }
    }

    /// <summary>
    /// The back-button listener is pushed on show and popped on hide, so every show must be matched
    /// by a hide.
    /// </summary>
    private void SetActive(bool isActive)
    {
        if (isActive)
        {
            SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
        }
        else
        {
            SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        }
        m_Panel.SetActive(isActive);
    }

    public bool IsOpenSharePanel()
    {
        return m_Panel.activeSelf;
    }

    private void OnEscapeButtonPressed()
    {
        Close();
    }
}
