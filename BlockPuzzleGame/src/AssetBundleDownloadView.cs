/*
 * Downloads the missing asset bundles for the room and for animal ages, and shows progress for the
 * current file and for the whole batch. Start either begins the download directly, when coming
 * from the main scene, or waits for the user to confirm on a message board. OnDownloadConfirmed
 * builds the list and creates the downloader. ProcessCallback only stores the process and the two
 * rounded percentages. Update compares each percentage with its previous value and redraws the
 * caption or the slider only when it has changed. FinishCallback loads the main scene on success,
 * or offers a retry on an internet or saving error.
 */
using System.Diagnostics;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class AssetBundleDownloadView : MonoBehaviour
{
    private const string SliderCaptionText = "AssetBundleDownloadCaption";
    private const string SliderTextTemplate = "{0}%";

    [SerializeField] private Text m_captionText;
    [SerializeField] private Image m_slider;
    [SerializeField] private Text m_sliderText;

    private AssetBundleDownloader m_downloader;
    private int m_prevPercent;
    private int m_curPercent;
    private int m_prevTotalPercent;
    private int m_curTotalPercent;
    private AssetBundleDownloadProcess m_process;

    #region Unity_lifecycle
    protected void Awake()
    {
    }

    protected void Start()
    {
        // ClearView must run before anything else, because it sets all percentages to -1 and
        // resets the widgets to 0%.
        ClearView();
        if (LoadManager.PreviousScene == LoadManager.MainSceneName)
        {
            OnDownloadConfirmed();
        }
        else
        {
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.NeedDownloadAssetBundlesLoadScreen, OnDownloadConfirmed);
        }
        // The screen is kept awake during the download. OnDestroy restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    protected void Update()
    {
        // The caption is rebuilt only when the rounded per-file percent changes, not on every
        // frame.
        if (m_curPercent != m_prevPercent)
        {
            // Byte counts are converted to megabytes and formatted with "n0", so 5,500,000 bytes
            // show as about 5.
            float currentDownloaded = m_process.CurrentDownloaded / 1024f / 1024f;
            float totalSize = m_process.TotalSize / 1024f / 1024f;
            string localizedText = Singleton<LocalizationService>.Instance.GetTextByKey(SliderCaptionText);
            localizedText = string.Format(localizedText,
                m_process.CurrentFile + 1,
                m_process.TotalFiles,
                currentDownloaded.ToString("n0"),
                totalSize.ToString("n0"));
            m_captionText.text = localizedText;
            m_prevPercent = m_curPercent;
        }

        if (m_curTotalPercent != m_prevTotalPercent)
        {
            m_slider.fillAmount = m_curTotalPercent / 100f;
            m_sliderText.text = string.Format(SliderTextTemplate, m_curTotalPercent);
            m_prevTotalPercent = m_curTotalPercent;
        }
    }

    protected void OnDestroy()
    {
        if (m_downloader != null)
        {
            // Leaving the screen in the middle of a download stops it. In the shown switch, a
            // Stopped result is then ignored.
            m_downloader.StopDownloading();
            m_downloader = null;
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // The room props flag is cleared on every destroy, whatever the download result was.
        SingletonManual<Profile>.Instance.RoomSettings.IsNeedDownloadRoomProps = false;
    }

    protected void Reset()
    {
        m_captionText = null;
        m_slider = null;
        m_sliderText = null;
    }
    #endregion

    [DebuggerStepThrough]
    [Conditional("DEBUG_ASSET_BUNDLE_DOWNLOAD_VIEW")]
    private void Log(string msg)
    {
    }

    private void OnDownloadConfirmed()
    {
        System.Collections.Generic.List<AssetBundleType> list = new System.Collections.Generic.List<AssetBundleType>();

        // A bundle is queued only when its own condition holds and its file does not yet exist on
        // disk. An empty list is still handed to the downloader.
        if (SingletonManual<Profile>.Instance.RoomSettings.IsNeedDownloadRoomProps || SingletonManual<MainManager>.Instance.AccountInfo.IsARRoomNeedAssetBundle)
        {
            if (AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.Room))
            {
                list.Add(AssetBundleType.Room);
            }                 
        }

        if (SingletonManual<MainManager>.Instance.AccountInfo.IsNeedLoadAssetBundleAge)
        {
            if (ResourceManager.IsNeedLoadAssetBundleForAge(AnimalAge.Teenager) && AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeTeenager))
            {
                list.Add(AssetBundleType.AgeTeenager);
            }
            if (ResourceManager.IsNeedLoadAssetBundleForAge(AnimalAge.Adult) && AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeAdult))
            {
                list.Add(AssetBundleType.AgeAdult);
            }
            if (ResourceManager.IsNeedLoadAssetBundleForAge(AnimalAge.Old) && AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.AgeOld))
            {
                list.Add(AssetBundleType.AgeOld);
            }
        }

        m_downloader = new AssetBundleDownloader(list, ProcessCallback, FinishCallback);
        m_downloader.StartDownload();
    }

    private void ProcessCallback(AssetBundleDownloadProcess process)
    {
        m_process = process;

        // The per-file fraction is the bytes done over the current file's size. For example, 3 MB
        // out of 4 MB gives 0.75, shown as 75%.
        float currentFileProgress = (float)process.CurrentDownloaded / process.TotalSize;
        float currentFilePercent = currentFileProgress * 100;
        m_curPercent = Mathf.RoundToInt(currentFilePercent);

        // The batch progress counts the finished files plus the fraction of the current file. For
        // example, with CurrentFile = 1 of 4 files and the current file half done, 1/4 + 0.5/4 =
        // 0.375, which rounds to 38%.
        float totalProgress = (float)process.CurrentFile / process.TotalFiles;
        totalProgress += currentFileProgress / process.TotalFiles;
        float totalPercent = totalProgress * 100;
        m_curTotalPercent = Mathf.RoundToInt(totalPercent);
    }

    private void FinishCallback(AssetBundleErrorType error)
    {
        // The reference is dropped first, so OnDestroy does not call StopDownloading on a
        // downloader that has finished.
        m_downloader = null;

        switch (error)
        {
            case AssetBundleErrorType.None:
                MainThread.Call(() => { LoadManager.Load(LoadManager.MainSceneName); });
                break;
            case AssetBundleErrorType.Stopped:
                break;
            case AssetBundleErrorType.Internet:
                // Both error boxes lead to OnRetryButtonClicked, which resets the view and
                // rebuilds the download list from scratch.
                MainThread.Call(() => { SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.AssetBundleInternetError, OnRetryButtonClicked); });
                break;
            case AssetBundleErrorType.Saving:
                MainThread.Call(() => { SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.AssetBundleSavingError, OnRetryButtonClicked); });
                break;
        }
    }

    #region Events
    private void OnRetryButtonClicked()
    {
        ClearView();
        OnDownloadConfirmed();
    }
    #endregion

    private void ClearView()
    {
        // Current and previous values are both set to -1, so Update draws nothing until the first
        // progress callback changes them.
        m_prevPercent = -1;
        m_curPercent = -1;
        m_prevTotalPercent = -1;
        m_curTotalPercent = -1;
        m_captionText.text = string.Empty;
        m_slider.fillAmount = 0;
        m_sliderText.text = string.Format(SliderTextTemplate, 0);
    }
}
