using System;
using System.Collections;
using System.IO;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Records gameplay through Everyplay for up to stopTime seconds. It greys out the HUD while
/// recording, then copies the clip to a fixed file for preview and share, and to the gallery if
/// photo permission is granted.
/// </summary>
public class VideoMaker : MonoBehaviour
{
    private string video_file_name = "MyDalrerio.mp4";

    [SerializeField]
    private GameObject m_ProcessingVideo;

    [SerializeField]
    private SharePanel m_SharePanel;

    [SerializeField]
    private Animator RightPanel;

    [Header("Resources")]
    [SerializeField]
    private CanvasGroup m_RecPanel;

    [SerializeField]
    private GameObject m_TimePanel;

    [SerializeField]
    private Image m_TimeProgress;

    [Header("Buttons")]
    [SerializeField]
    private Button m_RecButton;

    [SerializeField]
    public GameObject[] HUDButtons;

    [SerializeField]
    public GameObject[] ExceptionObjects;

    [SerializeField]
    public GameObject[] HideObjects;

    [SerializeField]
    public Button m_MainButton;

    [SerializeField]
    private MicrophoneRecorder MicrophoneRecorder;

    [SerializeField]
    private GameObject m_MicrophoneButton;

    private static string albumName = "Camera";

    private Coroutine TimerCoroutine;

    private float stopTime = 60f;

    private Coroutine RecAction;
    private string fileName = "DalrerioVideo";

    private Texture2D previewTexture;
    private bool isCanRecord;

    private bool IsNotSupported { get { return !Everyplay.IsSupported(); } }
    public static bool IsRecording { get { return Everyplay.IsRecording(); } }

    public static void Initialize()
    {
        Everyplay.Initialize();
        // Face cam is set to audio-only, so the clip gets sound without a camera picture.
        Everyplay.FaceCamSetAudioOnly(true);
    }

    /// <summary>
    /// Losing focus or pausing ends the recording, so the stop handler still restores the HUD and
    /// saves the clip.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus && IsRecording)
        {
            StopVideo();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && IsRecording)
        {
            StopVideo();
        }
    }

    private void Awake()
    {
        // Unsupported devices get no listeners, and the record button keeps its scene state.
        if (IsNotSupported)
        {
            return;
        }

        m_RecButton.onClick.AddListener(OnRecActivate);
        Everyplay.RecordingStarted += OnRecordingStarted;
        Everyplay.ReadyForRecording += OnReadyForRecording;        
        Everyplay.RecordingStopped += OnRecordingStopped;

        SetRecButtonActive(false);
        m_ProcessingVideo.SetActive(false);
        StartCoroutine(CheckRecEnable());
    }
    
    string GetWatermarkPath()
    {
        return Path.Combine(Application.persistentDataPath, "watermark.png");
    }

    string UnicodeToUTF8(string strFrom)
    {
        byte[] bytSrc, bytDes;
        string strTo = string.Empty;

        bytSrc = System.Text.Encoding.Unicode.GetBytes(strFrom);
        // Converts to ASCII, so any character outside ASCII becomes '?'.
        bytDes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, bytSrc);
        strTo = System.Text.Encoding.ASCII.GetString(bytDes);
        return strTo;
    }

    IEnumerator MakeWatermark()
    {
        var path = GetWatermarkPath();
        // Written only once. An existing file is kept even if the resource changes.
        if (File.Exists(path))
        {
            yield break;
        }

        Texture2D img = (Texture2D)Resources.Load("watermark");
        byte[] bytes = img.EncodeToPNG();
        using (var fileStream = File.Create(path))
        {
            fileStream.Write(bytes, 0, bytes.Length);
        }

        yield return null;
    }

    private void AddListeners(bool isSubscride)
    {
        if (isSubscride)
        {
            m_SharePanel.SetTargetAction(ShareTarget.Video);
            m_SharePanel.OnPreview += OnReplayVideo;
            m_SharePanel.OnShare += OnShareVideo;
            m_SharePanel.OnClose += OnCloseView;

            // The sprite rect is the full screen, so previewTexture must be screen-sized.
            // TakePreview creates it when recording starts.
            var image = Sprite.Create(previewTexture, new Rect(0.0f, 0.0f, Screen.width, Screen.height), new Vector2(0.5f, 0.5f), 100.0f);
            m_SharePanel.SetImage(image, true);
            m_SharePanel.SetActivePlay(true);
        }
        else
        {
            m_SharePanel.OnPreview -= OnReplayVideo;
            m_SharePanel.OnShare -= OnShareVideo;
            m_SharePanel.OnClose -= OnCloseView;
        }
    }

    private void SetRecButtonActive(bool isActive)
    {
        // The button object always stays active and is only disabled and greyed.
        m_RecButton.gameObject.SetActive(true);
        ButtonsActivate(m_RecButton.gameObject, isActive);
        ImageActivate(m_RecButton.gameObject, isActive);
    }

    private void OnReadyForRecording(bool isReady)
    {        
        SetRecButtonActive(isReady);
    }

    private void OnRecordingStarted()
    {
        VeiwRecIcon(true);
        StartCoroutine(TakePreview());

        if (m_MainButton)
        {
            // The main button is clicked once at start and once at stop, so whatever it toggles
            // returns to its previous state.
            m_MainButton.onClick.Invoke();
        }

        SetHideObjectsActivate(false);
    }

    private void OnRecordingStopped()
    {
        if (m_MainButton)
        {
            m_MainButton.onClick.Invoke();
        }

        SetHideObjectsActivate(true);
        VeiwRecIcon(false);
        StartCoroutine(SaveVideo());
    }

    private void OnDestroy()
    {
        m_RecButton.onClick.RemoveListener(OnRecActivate);
        Everyplay.RecordingStarted -= OnRecordingStarted;
        Everyplay.ReadyForRecording -= OnReadyForRecording;
        Everyplay.RecordingStopped -= OnRecordingStopped;
    }

    public void StartRec()
    {        
        if (IsNotSupported || IsRecording)
        {
            return;
        }

        Singleton<PermissionManager>.Instance.CheckAudio(OnAudioPermissionChecked);
    }

    public void StopRec()
    {
        if (IsNotSupported || !IsRecording)
        {
            return;
        }
        StopVideo();
    }

    // Инициативная запись обшей кнопкой
    private void OnRecActivate()
    {
        if (IsNotSupported)
        {
            return;
        }

        if (IsRecording)
        {
            StopVideo();
        }
        else
        {
            Singleton<PermissionManager>.Instance.CheckAudio(OnAudioPermissionChecked);
        }
    }
    
    private void OnAudioPermissionChecked(bool isGranted)
    {
        if (!isGranted)
        {
            return;
        }

        StartVideo();
    }

    // Стартует запись видео
    private void StartVideo()
    {
        if (IsNotSupported)
        {
            return;
        }
        Everyplay.StartRecording();
        // The timer runs alongside the recording. StopVideo cancels it.
        TimerCoroutine = StartCoroutine(StartTimer());
    }

    private IEnumerator StartTimer()
    {
        // timeLeft counts elapsed time. Fill drops from 1 to 0 over stopTime, so at 15 s of 60 it
        // reads 0.75.
        var timeLeft = 0f;
        while (timeLeft < stopTime)
        {
            yield return new WaitForEndOfFrame();
            timeLeft += Time.deltaTime;
            m_TimeProgress.fillAmount = 1f - timeLeft / stopTime;
        }

        if (IsRecording)
        {
            StopVideo();
        }
    }


    // Останавливем запись
    private void StopVideo()
    {
        // The timer is cancelled before stopping so it cannot call StopVideo a second time.
        if (TimerCoroutine != null)
        {
            StopCoroutine(TimerCoroutine);
            TimerCoroutine = null;
        }
        Everyplay.StopRecording();
    }

    private IEnumerator PrepareVideoFile(string finishDirectoryPath)
    {
        yield return new WaitForEndOfFrame();
        ActivatePreView(true);
        Singleton<PermissionManager>.Instance.CheckPhoto(OnPhotoPermissionGained);
        m_ProcessingVideo.SetActive(false);
    }

    private void OnPhotoPermissionGained(bool isGranted)
    {
        if(isGranted)
        {
            StartCoroutine(SaveVideoAndroid());
            return;
        }
    }

    // Поделится видео
    private void OnShareVideo(ShareSource shareSource)
    {
        StartCoroutine(delayedShare(GetFinishDirectoryPath(), Singleton<LocalizationService>.Instance.GetTextByKey("ShareVideo")));
    }

    private void ActivatePreView(bool isActivate)
    {
        AddListeners(isActivate);
    }

    // Закрыть preview
    private void OnCloseView()
    {
        ActivatePreView(false);
    }

    private void SetHideObjectsActivate(bool isActive)
    {
        if (m_MicrophoneButton)
        {
            // The microphone button is greyed only while recording and while the tutorial warning
            // flag is set. In every other case it is forced active.
            if (!isActive && SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowEducationWarning)
            {
                ButtonsActivate(m_MicrophoneButton, isActive);
                ImageActivate(m_MicrophoneButton, isActive);
            }
            else
            {
                ButtonsActivate(m_MicrophoneButton, true);
                ImageActivate(m_MicrophoneButton, true);
            }
        }
        
        foreach (var item in HideObjects)
        {
            item.SetActive(isActive);
        }

        foreach (var item in HUDButtons)
        {
            ButtonsActivate(item, isActive);
            ImageActivate(item, isActive);
        }

        // Only the root Image of an exception object is tinted. Its children keep their colour,
        // unlike HUDButtons.
        foreach (var hud in ExceptionObjects)
        {
            ButtonsActivate(hud, isActive);
            var image = hud.GetComponent<Image>();
            if (image)
            {
                image.color = isActive ? Color.white : Color.gray;
            }
        }

        if (RightPanel)
        {
            RightPanel.enabled = isActive;
        }
    }

    void ButtonsActivate(GameObject button, bool isActive)
    {
        // This tolerates null, but ImageActivate does not.
        if (button == null)
        {
            return;
        }

        var baseButton = button.GetComponent<Button>();
        if (baseButton)
        {
            baseButton.enabled = isActive;
        }

        // GetComponentsInChildren includes the root and skips inactive children, so inactive
        // children keep their state.
        foreach (var item in button.GetComponentsInChildren<Button>())
        {
            item.enabled = isActive;
        }
    }

    void ImageActivate(GameObject button, bool isActive)
    {
        var color = isActive ? Color.white : Color.gray;
        var baseImage = button.GetComponent<Image>();
        if (baseImage)
        {
            baseImage.color = color;
        }

        foreach (var item in button.GetComponentsInChildren<Image>())
        {
            item.color = color;
        }
    }

    private void VeiwRecIcon(bool isRecord)
    {
        if (isRecord)
        {
            RecAction = StartCoroutine(RecPanelAnimating());
            m_RecPanel.gameObject.SetActive(true);
            m_TimePanel.SetActive(true);          
        }
        else
        {
            m_RecPanel.gameObject.SetActive(false);
            m_TimePanel.SetActive(false);

            if (RecAction != null)
            {
                StopCoroutine(RecAction);
            }
        }
    }

    private IEnumerator RecPanelAnimating()
    {
        // Alpha ping-pongs between 0 and 1 at 2 per second: a half second per fade, one second per
        // blink. It loops until VeiwRecIcon stops it.
        var value = 1f;
        var vector = -1f;
        var speed = 2f;

        while (true)
        {
            yield return new WaitForEndOfFrame();

            if(value >= 1f)
            {
                value = 1f;
                vector = -1f;
            }
            else if(value <= 0f)
            {
                value = 0f;
                vector = 1f;
            }
            value += vector * Time.deltaTime * speed;

            m_RecPanel.alpha = value;
        }
    }

    private void OnReplayVideo()
    {
        var videoPath = GetFinishDirectoryPath();
        Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.Fill);
    }

    public IEnumerator TakePreview()
    {
        // Renders the main camera into a texture and reads it back. targetTexture is reset
        // afterwards so the camera draws to the screen again.
        yield return new WaitForEndOfFrame();
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        Camera.main.targetTexture = rt;
        previewTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        Camera.main.Render();
        RenderTexture.active = rt;
        previewTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        previewTexture.Apply();
        Camera.main.targetTexture = null;
    }

    IEnumerator SaveVideo()
    {
        // The copy starts one second after the stop event.
        yield return new WaitForSeconds(1f);
        var finishDirectoryPath = GetFinishDirectoryPath();
        string pathonly = Path.GetDirectoryName(finishDirectoryPath);
        Directory.CreateDirectory(pathonly);
        var videoPath = GetVideoPath();
        // An empty path means no .mp4 was found under sessions, and the preview is closed instead.
        if(!string.IsNullOrEmpty(videoPath) && !string.IsNullOrEmpty(finishDirectoryPath))
        {
            Debug.Log("Source " + GetVideoPath() + " Target " + finishDirectoryPath);
            // The clip always overwrites the same file, so replay and share use the latest
            // recording.
            File.Copy(GetVideoPath(), finishDirectoryPath, true);
            StartCoroutine(PrepareVideoFile(finishDirectoryPath));
        }
        else
        {
            ActivatePreView(false);
            m_ProcessingVideo.SetActive(false);
        }
    }

    string GetFileName()
    {
        // Gives DalrerioVideo_ddMMyy-hhmmss.mp4. hh is the 12-hour clock with no AM/PM marker.
        return fileName + "_" + DateTime.Now.ToString("ddMMyy-hhmmss") + ".mp4";
    }

    IEnumerator SaveVideoAndroid()
    {
        yield return new WaitForEndOfFrame();
        var videoPath = GetVideoPath();
        // Climbs four levels from persistentDataPath to reach DCIM/Camera. This relies on that
        // exact directory depth.
        string androidPath = @"/../../../../DCIM/" + albumName + "/" + GetFileName();
        var path = Application.persistentDataPath + androidPath;
        File.Copy(videoPath, path, true);
        yield return null;
    }

    string GetFinishDirectoryPath()
    {
        return Path.Combine(Application.persistentDataPath, video_file_name);
    }

    string GetVideoPath()
    {
        var cachedPath = new DirectoryInfo(Application.temporaryCachePath).FullName;
        var sessionsPath = cachedPath + @"/sessions";
        // Takes whichever .mp4 the enumeration returns first. File order is not guaranteed.
        var myInfo = new DirectoryInfo(sessionsPath).GetFiles("*.mp4", SearchOption.AllDirectories);
        string fi = string.Empty;
        foreach (var item in myInfo)
        {
            fi = item.FullName;
            break;
        }
        return fi;
    }

    IEnumerator delayedShare(string screenShotPath, string text)
    {
        // Polls every 50 ms with no time limit until the file exists.
        while(!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.05f);
        }
        Share(text, screenShotPath, string.Empty);
    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        intentObject.Call<AndroidJavaObject>("setType", "image/mp4");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The subject is used as the chooser title and is empty by default.
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }
    private IEnumerator CheckRecEnable()
    {
        isCanRecord = false;
        // Without a record button, the wait loop is skipped.
        if(m_RecButton == null)
        {
            isCanRecord = true;
        }
        while (!isCanRecord)
        {
            // The button stays hidden until its Button component has been disabled. It is then
            // shown, greyed to match Everyplay readiness, and the loop ends.
            if (!m_RecButton.enabled && !IsNotSupported)
            {
                m_RecButton.gameObject.SetActive(true);
                SetRecButtonActive(Everyplay.IsReadyForRecording());
                isCanRecord = true;
            }
            else
            {
                m_RecButton.gameObject.SetActive(false);
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }
}
