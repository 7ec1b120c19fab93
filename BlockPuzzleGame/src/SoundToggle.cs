/*
 * A button handler that switches either music or sound effects on or off through SoundController.
 * It shows DisabledImage whenever the matching saved volume is 0.
 */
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
    /// On Start the overlay only reflects the saved setting, without flipping it.
    /// </summary>
    private void Start()
    {
        float value = Type == SoundButtonType.Music ? WelmeTix.SingletonManual<Profile>.Instance.ApplicationSettings.MusicVolume : WelmeTix.SingletonManual<Profile>.Instance.ApplicationSettings.SoundVolume;
        DisabledImage.enabled = value == 0f;
    }

    /// <summary>
    /// Toggles first and then reads the saved volume, so the overlay shows the new state; e.g.
    /// music at 1 is saved as 0 by ToggleMusic and the overlay is shown.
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
