using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMG.Serialization;

/// <summary>
/// Records microphone clips numbered by voiceIndex into persistentDataPath, and stores a start time
/// for each clip.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MicrophoneRecorder : MonoBehaviour
{
    #region Field
    public static MicrophoneRecorder instance;
    public static Action<MicrophoneRecorder> OnInitialize;
    public static Action<MicrophoneRecorder> OnDestroyInstance;
    public Action OnStartRecord;
    public Action OnEndRecord;

    private int minFreq;
    private int maxFreq;

    [SerializeField]
    private AnimalSpeechRecognizer m_speechRecognizer;
    private AudioSource goAudioSource;
    private AudioClip[] audioClips;
    private bool isRecording = false;
    private FileStream fileStream;

    private const string voiceFileName = "dalrerio_voice{0}.wav";
    private int voiceIndex = 0;
    #endregion


    GameObject audioListener;


    #region Unity Callback

    void Awake()
    {
        instance = this;
        goAudioSource = GetComponent<AudioSource>();

        // StartCoroutine runs up to the first yield right away, so if a main camera is already
        // active, SoundSender exists and subscribes before OnInitialize fires.
        StartCoroutine(AddSoundSender());

        // Check if there is at least one microphone connected
        if (Microphone.devices.Length <= 0)
        {
            //Throw a warning message at the console if there isn't
            Debug.Log("Microphone not connected!");
        }
        else //At least one microphone is present
        {
            // A null device means the default microphone. Caps of 0 and 0 mean any rate is
            // accepted, so the output sample rate is used.
            Microphone.GetDeviceCaps(null, out minFreq, out maxFreq);
            if (minFreq == 0 && maxFreq == 0)
            {
                maxFreq = AudioSettings.outputSampleRate;
            }
        }

        OnInitialize.SafeInvoke(this);
    }

    /// <summary>
    /// Waits for an active main camera, then adds SoundSender to an AudioListener object so
    /// OnAudioFilterRead receives the mixed output.
    /// </summary>
    IEnumerator AddSoundSender()
    {
        while (Camera.main == null || !Camera.main.gameObject.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        var audioListener = Camera.main.gameObject.GetComponent<AudioListener>();
        if (audioListener)
        {
            Camera.main.gameObject.AddComponent<SoundSender>();
        }
        else
        {
            GameObject FindAudioListener = FindObjectOfType<AudioListener>().gameObject;
            FindAudioListener.AddComponent<SoundSender>();
        }
        yield return null;
    }
    #endregion

	#region mehtod
	/// <summary>
	/// voiceIndex only goes up after a clip is saved, so this is the last saved clip's number, or
	/// -1 before any.
	/// </summary>
	public int GetLastVoiceIndex()
	{
		return voiceIndex - 1;
	}

	private void VoiceIndexUp()
	{
		++voiceIndex;
	}

	private void ClearVoiceIndex()
    {
        voiceIndex = 0;
        voiceTiming = new List<System.DateTime>();
    }

    /// <summary>
    /// One entry per clip start, in voiceIndex order, so entry n belongs to file n.
    /// </summary>
    private List<System.DateTime> voiceTiming = new List<System.DateTime>();
    private bool isMicrophoneStart;

    /// <summary>
    /// Seconds between the first clip's start and this one's; with clip 2 started 3.5 s after clip
    /// 0, this gives 3.5. Index 0 returns 0 without reading the list.
    /// </summary>
    public float GetAudioShift(int index)
    {
        if (index == 0)
            return 0f;

        return (float)(voiceTiming[index] - voiceTiming[0]).TotalSeconds;
    }

    public string GetFileName()
    {
        string fileName = string.Format(voiceFileName, voiceIndex);
		return Path.Combine(Application.persistentDataPath, fileName);
    }

    public string GetFileNameTemplate(float index)
    {
        string fileName = string.Format(voiceFileName, index);
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    /// <summary>
    /// isRecording is set after StartRecord, which returns early while it is still true.
    /// </summary>
    public void StartRecording()
    {
        StartRecord();
        isRecording = true;
    }

    public void StopRecording()
    {
        StopRecord();
        isRecording = false;
    }

    /// <summary>
    /// 녹음 시작시 마이크를 동작시킵니다. (STT 루틴시 종료됩니다.)
    /// </summary>
    private void StartRecord()
    {
        if (isRecording)
            return;

        // Each session restarts numbering at 0, and existing files with those numbers are
        // replaced.
        ClearVoiceIndex();
        MicrophoneStart();

        OnStartRecord.SafeInvoke();
    }

    /// <summary>
    /// 녹음 종료시 마이크를 정지하고 파일을 저장합니다.
    /// </summary>
    private void StopRecord()
    {
        MicrophoneEnd();

        OnEndRecord.SafeInvoke();

        if (goAudioSource.isPlaying)
        {
            goAudioSource.Stop();
            goAudioSource.loop = true;
        }
    }

    #region mic start/end
    /// <summary>
    /// 개별 녹음 - 마이크 시작
    /// </summary>
    private void MicrophoneStart()
    {
        // The stream opens before playback starts so forwarded samples have a file to go to.
        CreateCurrentVoiceFile();
        if (m_speechRecognizer)
        {
            // Start and Stop swap these subscriptions: while recording, a recognition start stops
            // the microphone; after that, a cancel starts the next numbered clip.
            m_speechRecognizer.EventRecognitionStarted += MicrophoneStop;
            m_speechRecognizer.EventCancelRecognizer -= MicrophoneStart;
        }

        Debug.Log("Microphone Start " + Time.realtimeSinceStartup);
        // A 60-second looping buffer from the default device; playing it routes the microphone
        // through the mixer that SoundSender listens to.
        goAudioSource.clip = Microphone.Start(null, true, 60, maxFreq);
        goAudioSource.loop = true;

        // 마이크가 켜질때 까지 기다려주는 부분입니다
        while (Microphone.devices.Length > 0 && !(Microphone.GetPosition(null) > 0)) { }
        goAudioSource.Play();

        isMicrophoneStart = true;
        SetVoiceTiming();
    }

    /// <summary>
    /// 개별 녹음 - 마이크 정지, 파일 저장
    /// </summary>
    private void MicrophoneStop()
    {
        Microphone.End(null);
        goAudioSource.Stop();
        goAudioSource.clip = null;

        // Saves only an open clip, so MicrophoneEnd after MicrophoneStop neither saves twice nor
        // skips a number.
        if (isMicrophoneStart)
            SaveCurrentVoiceFile();

        isMicrophoneStart = false;

        if (m_speechRecognizer)
        {
            m_speechRecognizer.EventRecognitionStarted -= MicrophoneStop;
            m_speechRecognizer.EventCancelRecognizer += MicrophoneStart;
        }
    }

    /// <summary>
    /// 전체 녹음 종료시 - 마이크 정지, 파일 저장
    /// </summary>
    private void MicrophoneEnd()
    {
        Microphone.End(null);
        goAudioSource.Stop();
        goAudioSource.clip = null;

        if (isMicrophoneStart)
            SaveCurrentVoiceFile();

        isMicrophoneStart = false;

        if (m_speechRecognizer)
        {
            m_speechRecognizer.EventRecognitionStarted -= MicrophoneStop;
            m_speechRecognizer.EventCancelRecognizer -= MicrophoneStart;
        }
    }
    #endregion

    private void SetVoiceTiming()
    {
        DateTime time = System.DateTime.Now;
        voiceTiming.Add(time);
    }

    private void CreateCurrentVoiceFile()
    {
        string fileName = GetFileName();
        if (File.Exists(fileName))
            File.Delete(fileName);
        else
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));

        fileStream = SoundFileManager.CreateEmpty(fileName);
    }

    private void SaveCurrentVoiceFile()
    {
        // The header goes in after all samples and before Close; the index moves to the next clip
        // only after that.
        WriteHeader();
        fileStream.Close();
        VoiceIndexUp();
    }

    public void PlayCurrent()
    {
        goAudioSource.Play();
    }
    /// <summary>
    /// 음성 파일 저장
    /// </summary>
    public void Save()
    {
        SoundFileManager.Save(voiceFileName, goAudioSource.clip);
    }
    #endregion

    #region override_method
    public void OnDisable()
    {
        if (m_speechRecognizer)
        {
            m_speechRecognizer.EventRecognitionStarted -= MicrophoneStop;
            m_speechRecognizer.EventCancelRecognizer -= MicrophoneStart;
        }

        if (fileStream != null)
            fileStream.Close();
    }

    private void OnDestroy()
    {
        instance = null;
        OnDestroyInstance.SafeInvoke(this);
    }

	void WriteHeader()
	{
		SoundFileManager.WriteHeader(fileStream);
	}

    public void SendAdditiveData(float[] data)
    {
        // Samples arriving outside a recording session are dropped.
        if (!isRecording || data == null)
            return;

        SoundFileManager.ConvertAndWrite(fileStream, data);
    }
    #endregion
}

public class SoundSender : MonoBehaviour
{

    private bool isRecording = false;
	private void Awake()
    {
		MicrophoneRecorder.OnDestroyInstance += DeInitialize;
        MicrophoneRecorder.OnInitialize += Initialize;
    }

    private void Initialize(MicrophoneRecorder recorder)
    {
        if (!recorder)
            return;

        recorder.OnStartRecord += OnStart;
        recorder.OnEndRecord += OnEnded;
    }

    private void DeInitialize(MicrophoneRecorder recorder)
    {
        if (!recorder)
            return;

        recorder.OnStartRecord -= OnStart;
        recorder.OnEndRecord -= OnEnded;
    }

    private void OnEnded()
    {
        isRecording = false;
    }

    private void OnStart()
    {
        isRecording = true;
    }

    /// <summary>
    /// Runs on the audio thread; the interleaved buffer is forwarded unchanged.
    /// </summary>
    void OnAudioFilterRead(float[] data, int channels)
    {
        if (!isRecording)
            return;

        MicrophoneRecorder.instance.SendAdditiveData(data);
    }

    void OnDestroy()
    {
        MicrophoneRecorder.OnDestroyInstance -= DeInitialize;
        MicrophoneRecorder.OnInitialize -= Initialize;
    }
}

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Effects/Extensions/BestFit Outline")]
    public class BestFitOutline : Shadow
    {
        protected BestFitOutline()
        { }

        public override void ModifyMesh(Mesh mesh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();

            using (var vh = new VertexHelper(mesh))
            {
                vh.GetUIVertexStream(verts);
            }

            var text = GetComponent<Text>();
            float bestFit = 1f;

            if (text != null && text.resizeTextForBestFit)
            {
                // Scale is the used size over max minus one; a max of 41 with 20 used gives 0.5,
                // halving the outline distance.
                bestFit = (float) text.cachedTextGenerator.fontSizeUsedForBestFit / (float) (text.resizeTextMaxSize - 1);
            }

            var start = 0;
            var end = verts.Count;

            // Four copies, one per diagonal corner, each offset by the scaled distance.
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x * bestFit, effectDistance.y * bestFit);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x * bestFit, -effectDistance.y * bestFit);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x * bestFit, effectDistance.y * bestFit);
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x * bestFit, -effectDistance.y * bestFit);

            using (var vh = new VertexHelper())
            {
                vh.AddUIVertexTriangleStream(verts);
                vh.FillMesh(mesh);
            }
        }
    }
}
