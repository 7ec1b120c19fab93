/*
 * A singleton that owns two AudioSources added in Awake, a looping one for music and one for sound
 * effects, both starting at the volumes saved in the profile. Volumes act as on/off switches: the
 * toggle methods flip the saved value between 0 and 1 and apply it to the sources and to the
 * registered SoundObjects. PlaySound and PlayMusic skip playback while the matching source's
 * volume is 0. SoundObjects register themselves through AddSoundObject, which lets sound toggles
 * reach their own sources.
 */
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;

public class SoundController : SingletonGameObjectManualLoader<SoundController>
{
    [SerializeField]
    private AudioClip m_GameMusic;
    [SerializeField]
    private AudioClip ButtonAction;
    [SerializeField]
    private AudioClip BackAction;

    private AudioSource m_musicAudio;
    private AudioSource m_soundAudio;

    private List<SoundObject> m_soundObjects = new List<SoundObject>();

    public List<SoundObject> SoundObjects
    {
        get
        {
            return m_soundObjects;
        }
    }

    public bool IsMusicAudioExist
    {
        get
        {
            return m_musicAudio != null;
        }
    }

    protected void Awake()
    {
        m_musicAudio = gameObject.AddComponent<AudioSource>();

        m_musicAudio.clip = m_GameMusic;
        m_musicAudio.playOnAwake = true;
        m_musicAudio.loop = true;
        // Stopped here; Start then calls CheckForMusic, which plays only if the saved music volume
        // is non-zero.
        m_musicAudio.Stop();

        m_soundAudio = gameObject.AddComponent<AudioSource>();
        m_soundAudio.playOnAwake = false;

        m_soundAudio.volume = SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume;
        m_musicAudio.volume = SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume;
    }

    protected void Start()
    {
        CheckForMusic();
    }

    public void ToggleMusic()
    {
        float value = SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume;

        // Only exactly 1 becomes 0; any other value becomes 1, e.g. a saved 0.5 switches music on
        // at full volume.
        value = value == 1f ? 0 : 1;

        if (value == 0f)
        {
            m_musicAudio.Stop();
        }
        else
        {
            m_musicAudio.Play();
        }
        m_musicAudio.volume = value;
        SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume = value;
    }

    public void ToggleSoundObjects()
    {
        float value = SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume;
        value = value == 1f ? 0 : 1;

        // Each registered SoundObject has its own AudioSource enabled or disabled to match the new
        // state.
        foreach (SoundObject soundObject in SoundObjects)
        {
            bool isEnable = false;
            if (value != 0)
            {
                isEnable = true;
            }
            soundObject.EnableSound(isEnable);
            m_soundAudio.volume = value;
        }
        SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume = value;
        CheckForMusic();
    }

    public void CheckForMusic()
    {
        if (m_musicAudio != null)
        {
            if (SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume == 0)
            {
                m_musicAudio.Stop();
            }
            else
            {
                m_musicAudio.Play();
            }
        }
    }

    public void PlayButtonSound()
    {
        PlaySound(ButtonAction);
    }

    public void PlaySound(AudioClip sound)
    {
        // While effects are muted the call does nothing, not even changing the clip.
        if (m_soundAudio.volume > 0)
        {
            m_soundAudio.clip = sound;
            m_soundAudio.Play();
        }
    }

    /// <summary>
    /// The clip is assigned even while muted, so the music set here is what plays when music is
    /// later switched on.
    /// </summary>
    public void PlayMusic(AudioClip music)
    {
        m_musicAudio.clip = music;
        if (m_musicAudio.volume > 0)
        {
            m_musicAudio.Play();
        }
    }

    /// <summary>
    /// Clearing the clip means a later ToggleMusic or CheckForMusic plays nothing until PlayMusic
    /// sets a new clip.
    /// </summary>
    public void StopMusic()
    {
        if (m_musicAudio != null)
        {
            m_musicAudio.Stop();
            m_musicAudio.clip = null;
        }
    }

    /// <summary>
    /// Has no duplicate check; each SoundObject calls this once from its Start.
    /// </summary>
    public void AddSoundObject(SoundObject obj)
    {
        SoundObjects.Add(obj);
    }
}
