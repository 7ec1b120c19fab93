namespace BlockPuzzleGame
{
    using UnityEngine;

    public class MainScreen : MonoBehaviour
    {
        /// <summary>
        /// Returns to the scene the minigame was opened from.
        /// </summary>
        public void Exit()
        {
            LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 30f);
        }

        /// <summary>
        /// Opens the board screen that matches the current scene.
        /// </summary>
        public void StartGame()
        {
            if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
            {
                GameController.instance.SpawnUIScreen("GamePlay", true);
            }
            else
            {
                GameController.instance.SpawnUIScreen("GamePlay_hex", true);
            }
        }

        /// <summary>
        /// Sets isHelpRunning to 1 before spawning the tutorial screen; the hex tutorial resets it
        /// to 0 when done.
        /// </summary>
        public void StartTutorial()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
                GameDataManager.instance.isHelpRunning = 1;
                GameController.instance.SpawnUIScreen("GamePlay_help", true);
            }
        }

        public void StartTutorialHex()
        {
            if (InputManager.instance.canInput(0.5f, true))
            {
                GameController.instance.OnCloseButtonPressed();
                GameDataManager.instance.isHelpRunning = 1;
                GameController.instance.SpawnUIScreen("GamePlay_hexhelp", true);
            }
        }
    }
}
