namespace BlockPuzzleGame
{
    using UnityEngine;

    public class QuitconfirmPlay : MonoBehaviour
    {

        public void OnCloseButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
            }
        }

        /// <summary>
        /// Order matters here. The board and game data are reset and the dialog closed, then the
        /// next window on WindowStack is popped. That window is destroyed only after MainScreen is
        /// spawned.
        /// </summary>
        public void OnOkButtonPressed()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                BlockTrayManager.instance.ResetGame();
                GameDataManager.instance.ResetGameData();
                GameController.instance.OnCloseButtonPressed();
                GameObject obj = GameController.instance.WindowStack.Pop();
                GameController.instance.SpawnUIScreen("MainScreen", true);
                Destroy(obj);
            }
        }

        void OnEnable()
        {
            // Pauses play while this dialog is shown and resumes it when hidden; nothing happens
            // when no GamePlay exists.
            if (GamePlay.instance != null)
            {
                GamePlay.instance.TogglePauseGame(true);
            }
        }

        void OnDisable()
        {
            if (GamePlay.instance != null)
            {
                GamePlay.instance.TogglePauseGame(false);
            }
        }

    }
}
