namespace BlockPuzzleGame
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class QuitconfirmGame : MonoBehaviour
    {

        public void OnCloseButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
            }
        }

        public void OnOkButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
                // The 0.4 s delay lets the dialog close before the application quits.
                Invoke("QuitGame", 0.4f);
            }
        }

        void QuitGame()
        {
            print("Quitting Game..");
            // Has no effect in the Unity editor.
            Application.Quit();
        }

    }
}
