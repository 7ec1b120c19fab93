/*
 * A component that plays clips through its own AudioSource and forwards shared effects and music
 * to SoundController. It registers with the controller in Start, so sound toggles can enable or
 * disable its source. When it sits on a Button and has no clips, it plays the controller's button
 * sound on click. With isStorage set, the methods that play on the local source return at once,
 * while the forwarding methods still work.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundObject : MonoBehaviour
{
    [SerializeField]
    private bool isStorage;
    [SerializeField]
    private AudioSource m_audioSource;
    /// <summary>
    /// Next index for sequential playback in PlayNextAudioClip; reset to 0 once it reaches the
    /// array length.
    /// </summary>
    private int m_currentClip;
    [SerializeField]
    private AudioClip[] m_AudioClips = new AudioClip[0];

    public void EnableSound(bool isEnable)
    {
        if (m_audioSource)
        {
            m_audioSource.enabled = isEnable;
        }
    }

    public void PlayButtonSound()
    {
        SoundController.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Index-based overload; clipIndex must lie inside m_AudioClips.
    /// </summary>
    public void PlayAudioClip(int clipIndex, bool isLoop = false)
    {
        PlayAudioClip(m_AudioClips[clipIndex], isLoop);
    }

    public void PlaySound(int clipIndex, bool isLoop)
    {
        SoundController.Instance.PlaySound(m_AudioClips[clipIndex]);
    }

    public void PlaySound(int clipIndex)
    {
        SoundController.Instance.PlaySound(m_AudioClips[clipIndex]);
    }

    public void PlayMusic(int clipIndex)
    {
        SoundController.Instance.PlayMusic(m_AudioClips[clipIndex]);
    }

    public void StopMusic()
    {
        SoundController.Instance.StopMusic();
    }

    /// <summary>
    /// Returns early when the same clip is already playing, so repeated calls do not restart it; a
    /// different clip, or the same clip once stopped, is assigned and played from the start.
    /// </summary>
    public void PlayAudioClip(AudioClip clip, bool isLoop = false)
    {
        if (isStorage)
            return;

        if (m_audioSource.clip == clip && m_audioSource.isPlaying)
        {
            return;
        }

        m_audioSource.clip = clip;
        m_audioSource.loop = isLoop;
        m_audioSource.Play();
    }

    public void StopCurrent()
    {
        m_audioSource.Stop();
    }

    /// <summary>
    /// An explicit clip wins, then sequential order, then random choice. With three clips,
    /// sequential calls play 0, 1, 2 and then wrap back to 0.
    /// </summary>
    public void PlayNextAudioClip(AudioClip clip = null, bool isRandom = false)
    {
        if (isStorage)
            return;

        if (clip)
        {
            m_audioSource.clip = clip;
            m_audioSource.Play();
        }
        else if (!isRandom)
        {
            // Checked before the read, so an index that has run past the end, or an array that has
            // shrunk, restarts from 0.
            if (m_AudioClips.Length <= m_currentClip)
            {
                m_currentClip = 0;
            }
            m_audioSource.clip = m_AudioClips[m_currentClip];
            m_currentClip++;
            m_audioSource.Play();
        }
        else
        {
            // The random branch picks any clip from the array and plays it.
            m_audioSource.clip = m_AudioClips[Random.Range(0, m_AudioClips.Length)];
            m_audioSource.Play();
        }
    }

    protected void Awake()
    {
        if (isStorage)
            return;
    }

    protected void Start()
    {
        SoundController.Instance.AddSoundObject(this);
    }

    /// <summary>
    /// Copies the saved sound volume into the local source each time the object is enabled.
    /// </summary>
    protected void OnEnable()
    {
        if (m_audioSource)
        {
            m_audioSource.volume = WelmeTix.SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume;
        }

        // The click listener is added only when the object has no clips of its own; OnDisable
        // removes it under the same condition, so the add and remove stay paired.
        Button button = GetComponent<Button>();
        if (button && (m_AudioClips.Length == 0))
        {
            button.onClick.AddListener(PlayButtonSound);
        }
    }

    protected void OnDisable()
    {
        Button button = GetComponent<Button>();
        if (button && (m_AudioClips.Length == 0))
        {
            button.onClick.RemoveListener(PlayButtonSound);
        }
    }

    protected void Reset()
    {
        m_AudioClips = new AudioClip[0];
        m_audioSource = null;
    }
}
