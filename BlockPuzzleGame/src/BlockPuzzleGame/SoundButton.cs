namespace BlockPuzzleGame
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SoundButton : ToggleButton
    {

        // Use this for initialization
        void Start()
        {
            // Caches the toggle graphic's starting position for ToggleButton.
            btnToggleGraphicsPosition = btnToggleGraphics.rectTransform.anchoredPosition;
        }

        void OnEnable()
        {
            // Status setup runs 0.1 s after each enable.
            Invoke("initSoundStatus", 0.1f);
        }

        void initSoundStatus()
        {
        }

        public override void OnToggleStatusChanged(bool status)
        {
        }
    }
}
