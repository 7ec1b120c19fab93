using UnityEngine;
using UnityEngine.UI;

public class SoundToggle : MonoBehaviour
{
    public enum SoundButtonType
    {
        Music,
        Sound
    }

    [SerializeField]
    private SoundButtonType Type;

    [SerializeField]
    private Image DisabledImage;

    /// <summary>
    /// The control only flips the setting, so on Start it flips it once too.
    /// </summary>
    private void Start()
    {
        SetSoundToggle();
    }

    /// <summary>
    /// Flips the chosen setting, then shows the disabled overlay when the new value is 0.
    /// </summary>
    public void SetSoundToggle()
    {
        float value = 0f;
        switch (Type)
        {
            case SoundButtonType.Music:
                SoundController.Instance.ToggleMusic();
                value = WelmeTix.SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume;
                break;
            case SoundButtonType.Sound:
                SoundController.Instance.ToggleSoundObjects();
                value = WelmeTix.SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume;
                break;
        }
        if (value == 0f)
        {
            DisabledImage.enabled = true;
        }
        else
        {
            DisabledImage.enabled = false;
        }
    }
}
