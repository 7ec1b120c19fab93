namespace BlockPuzzleGame
{
    using UnityEngine;
    public class MusicButton : ToggleButton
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
            Invoke("initMusicStatus", 0.1f);
        }

        void initMusicStatus()
        {
        }

        public override void OnToggleStatusChanged(bool status)
        {
        }
    }
}
