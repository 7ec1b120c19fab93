using UnityEngine;

namespace BlockPuzzleGame
{
    public class CaptureScreenshot : MonoBehaviour
    {
        int captureIndex;

        void Start()
        {
            // The index persists across sessions so new captures do not overwrite earlier files.
            captureIndex = PlayerPrefs.GetInt("captureIndex", 0);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                // Size multiplier 2 saves at twice the screen resolution.
                ScreenCapture.CaptureScreenshot(Application.dataPath + "/IMG" + captureIndex + ".PNG", 2);
                captureIndex++;
                PlayerPrefs.SetInt("captureIndex", captureIndex);
            }
        }
    }
}
