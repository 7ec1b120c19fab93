/*
 * Mirrors the static game state on screen. Each frame it rewrites the score texts. Once the game
 * is over, it either shows the game-over canvas at once below level 1, or counts down a
 * pre-game-over screen that offers a rewarded video. The video path either resumes play after
 * clearing the lanes or falls through to game over. The pause, continue, menu and restart buttons
 * and the Android back button all act through the static pause and game-over flags.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BurgerCannonUIManager : MonoBehaviour
{
    public Text timerText;
    public GameObject buttonAds;
    public GameObject preGameOverCanvas;
    public Text textCurrentScore;
    public Text textCurrentScoreGameOverCanvas;
    public Text textHighScoreGameOverCanvas;
    public Text textCurrentScorePauseCanvas;
    public Text textHighScorePauseCanvas;
    public Button buttonPause;
    public GameObject pauseCanvas;
    public GameObject gameoverCanvas;
    /// <summary>
    /// Seconds left on the pre-game-over screen. It is shown rounded, so 5.4 displays as 5.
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

    private void Update()
    {
        textCurrentScore.text = BurgerCannonGameManager.currentScore.ToString();
        textCurrentScoreGameOverCanvas.text = string.Format("{0}: {1}", LocalizationService.Instance.GetTextByKey("CurScore"), BurgerCannonGameManager.currentScore);
        textHighScoreGameOverCanvas.text = string.Format("{0}: {1}", LocalizationService.Instance.GetTextByKey("HighScore"), BurgerCannonGameManager.highScore);
        textCurrentScorePauseCanvas.text = string.Format("{0}: {1}", LocalizationService.Instance.GetTextByKey("CurScore"), BurgerCannonGameManager.currentScore);
        textHighScorePauseCanvas.text = string.Format("{0}: {1}", LocalizationService.Instance.GetTextByKey("HighScore"), BurgerCannonGameManager.highScore);
        timerText.text = Mathf.Round(timerCounter) + string.Empty;

        if (BurgerCannonGameManager.isGameOver == true)
        {
            // Below level 1 there is no second-chance screen.
            if (BurgerCannonGameManager.instance.MinigamesLevels.currentLevel < 1)
            {
                preGameOverCanvas.SetActive(false);
                gameoverCanvas.SetActive(true);
            }
            else
            {
                preGameOverCanvas.SetActive(true);
                // Only counts down while isGameOver is true, so ContinueWithVideo clearing it
                // freezes the countdown while the ad plays.
                timerCounter -= Time.deltaTime;

                if (timerCounter <= 0f)
                {
                    timerCounter = 0f;
                    preGameOverCanvas.SetActive(false);
                    gameoverCanvas.SetActive(true);
                }
            }
        }
    }

    public void PauseButton()
    {
        // Also does nothing during game over or while the level-up panel is open, since both
        // already set isPause.
        if (BurgerCannonGameManager.isPause == true)
        {
            return;
        }

        this.pauseCanvas.SetActive(true);
        BurgerCannonGameManager.isPause = true;
    }

    public void ContinueWithoutVideo()
    {
        this.pauseCanvas.SetActive(false);
        BurgerCannonGameManager.isPause = false;
    }

    public void ContinueWithVideo()
    {
        // Cleared before the ad is shown so Update stops counting. A false return means the ad
        // could not start, and control goes straight to the failure path.
        BurgerCannonGameManager.isGameOver = false;

        if (UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed) == false)
        {
            WatchVideoFailed();
        }
    }

    private void WatchVideoFailed()
    {
        timerCounter = 0f;

        if (this.preGameOverCanvas)
        {
            this.preGameOverCanvas.SetActive(false);
        }

        if (this.gameoverCanvas)
        {
            this.gameoverCanvas.SetActive(true);
        }
    }

    private void WatchVideoFinished()
    {
        // The next countdown starts from 5 instead of the initial 6.
        timerCounter = 5f;
        // Removes the latest tracked burger in each lane before play resumes.
        SpawnerBurgerCannonManager.ClearObjects();

        if (this.preGameOverCanvas)
        {
            this.preGameOverCanvas.SetActive(false);
        }

        BurgerCannonGameManager.isPause = false;
        BurgerCannonGameManager.isGameOver = false;
    }

    public void BackToMenu()
    {
        // Writes the high score to the profile when this round matched it. Update has already
        // saved it if it was exceeded.
        if (BurgerCannonGameManager.currentScore == BurgerCannonGameManager.highScore)
        {
            BurgerCannonGameManager.highScore = BurgerCannonGameManager.currentScore;
            Profile.Instance.MiniGamesSettings.CannonBurgerHighScore = BurgerCannonGameManager.highScore;
        }

        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 30f);
    }

    public void RestartGame()
    {
        // Statics survive the reload, so they are cleared again after ReloadCurrent.
        BurgerCannonGameManager.instance.Restart();
        LoadManager.ReloadCurrent();
        BurgerCannonGameManager.currentScore = 0;
        BurgerCannonGameManager.isPause = false;
        BurgerCannonGameManager.isGameOver = false;
    }

    private void OnEscapeButtonPressed()
    {
        if (this.pauseCanvas.gameObject.activeSelf)
        {
            ContinueWithoutVideo();
        }
        else
        {
            PauseButton();
        }
    }
}
