/*
 * Copies dish-defense scores from GameManagerDishDefense's static fields into the UI every frame,
 * and switches between the pause, pre-game-over and game-over canvases. When the game ends before
 * level 1, the game-over canvas appears at once. Otherwise a countdown runs on the pre-game-over
 * canvas, during which a rewarded video can continue the run. The Android back button toggles
 * pause through a listener that is added in Start and popped in OnDestroy.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class DishDefenseUIManager : MonoBehaviour
{
    public Text textCurrentScore;
    public GameObject buttonAds;
    public Text textCurrentScoreGameOverCanvas;
    public Text textHighScoreGameOverCanvas;
    public Text textCurrentScorePauseCanvas;
    public Text textHighScorePauseCanvas;
    public Button buttonPause;
    public Text timerText;
    public GameObject preGameOverCanvas;
    public GameObject pauseCanvas;
    public GameObject gameoverCanvas;

    /// <summary>
    /// Countdown in seconds for the pre-game-over canvas. It starts at 6 and is reset to 5 after a
    /// watched video.
    /// </summary>
    private float timerCounter = 6f;

    protected void Start()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
    }

    void Update()
    {
        textCurrentScore.text = GameManagerDishDefense.currentScore.ToString();

        textCurrentScoreGameOverCanvas.text = string.Format("{0}: {1}",Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerDishDefense.currentScore);
        textHighScoreGameOverCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerDishDefense.highScore);

        textCurrentScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerDishDefense.currentScore);
        textHighScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerDishDefense.highScore);

        // Rounds for display, e.g. 4.6 shows as "5".
        timerText.text = Mathf.Round(timerCounter) + string.Empty;

        if (GameManagerDishDefense.isGameOver)
        {
            // Below level 1 there is no offer to continue, so the run goes straight to game over.
            if (GameManagerDishDefense.instance.MinigamesLevels.currentLevel < 1)
            {
                preGameOverCanvas.SetActive(false);
                gameoverCanvas.SetActive(true);
            }
            else
            {
                preGameOverCanvas.SetActive(true);

                // Counts down by frame time, so starting from 6 the canvas closes after about six
                // seconds unless a video is chosen.
                timerCounter -= Time.deltaTime;

                if (timerCounter <= 0)
                {
                    timerCounter = 0;
                    preGameOverCanvas.SetActive(false);
                    gameoverCanvas.SetActive(true);
                }
            }
        }
    }

    public void PauseButton()
    {
        if (GameManagerDishDefense.isPause)
        {
            return;
        }

        pauseCanvas.SetActive(true);
        GameManagerDishDefense.isPause = true;
    }

    public void ContinueWithoutVideo()
    {
        pauseCanvas.SetActive(false);
        GameManagerDishDefense.isPause = false;
    }

    public void ContinueWithVideo()
    {
        // Clearing isGameOver before the ad stops Update from running the countdown while the
        // video plays.
        GameManagerDishDefense.isGameOver = false;

        // A false result from ShowRewardedAd is handled the same way as a failed video.
        if (!UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed))
        {
            WatchVideoFailed();
        }
    }

    private void WatchVideoFailed()
    {
        timerCounter = 0;
        preGameOverCanvas.SetActive(false);
        gameoverCanvas.SetActive(true);
    }

    private void WatchVideoFinished()
    {
        // Gives the next game over a 5 second countdown.
        timerCounter = 5;

        // Removes the enemies still on screen so the resumed run starts with an empty field.
        SpawnerDishDefenseManager.ClearObjects();
        preGameOverCanvas.SetActive(false);
        GameManagerDishDefense.isPause = false;
        GameManagerDishDefense.isGameOver = false;
    }

    public void BackToMenu()
    {
        // GameManagerDishDefense.Update already raises highScore while currentScore exceeds it, so
        // equality means this run holds the record, and the record is saved again before leaving.
        if (GameManagerDishDefense.currentScore == GameManagerDishDefense.highScore)
        {
            GameManagerDishDefense.highScore = GameManagerDishDefense.currentScore;
            SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseHighScore = GameManagerDishDefense.highScore;
        }

        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 30f);
    }

    public void RestartGame()
    {
        // Resets level state through the manager, then reloads the scene; the static fields are
        // set again afterwards.
        GameManagerDishDefense.instance.Restart();

        LoadManager.ReloadCurrent();

        GameManagerDishDefense.currentScore = 0;
        GameManagerDishDefense.isPause = false;
        GameManagerDishDefense.isGameOver = false;
    }

    private void OnEscapeButtonPressed()
    {
        // The back button closes the pause canvas when it is open and opens it otherwise.
        if (pauseCanvas.gameObject.activeSelf)
            ContinueWithoutVideo();
        else
            PauseButton();
    }
}
