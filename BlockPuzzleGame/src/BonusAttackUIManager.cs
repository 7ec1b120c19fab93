using WelmeTix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BonusAttackUIManager : MonoBehaviour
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
    /// Seconds left on the continue offer. The display rounds it, so 5.4 shows as 5.
    /// </summary>
    private float timerCounter = 6f;

    protected void Start()
    {
        // The listener is added on Start and popped on destroy, keeping the back-button listener
        // stack balanced.
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
    }

    void Update()
    {
        // Texts refresh every frame because the scores are statics changed by other scripts.
        textCurrentScore.text = GameManagerBonusAttack.currentScore + "";
        
        textCurrentScoreGameOverCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerBonusAttack.currentScore);
        textHighScoreGameOverCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerBonusAttack.highScore);
        
        textCurrentScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("CurScore"), GameManagerBonusAttack.currentScore);
        textHighScorePauseCanvas.text = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), GameManagerBonusAttack.highScore);
        
        timerText.text = Mathf.Round(timerCounter) + "";
        if (GameManagerBonusAttack.isGameOver == true)
        {
            // At level 0 there is no continue offer, so game over shows at once.
            if (GameManagerBonusAttack.instance.MinigamesLevels.currentLevel < 1)
            {
                preGameOverCanvas.SetActive(false);
                gameoverCanvas.SetActive(true);
            }
            else
            {
                preGameOverCanvas.SetActive(true);

                // At level 1 or higher, the offer counts down and then switches to game over.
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
        if (GameManagerBonusAttack.isPause == true) { return; }

        pauseCanvas.SetActive(true);
        GameManagerBonusAttack.isPause = true;
    }
    
    public void ContinueWithoutVideo()
    {
        pauseCanvas.SetActive(false);
        GameManagerBonusAttack.isPause = false;
    }

    public void ContinueWithVideo()
    {
        // isGameOver is cleared before the ad, so Update stops the countdown while the ad plays.
        GameManagerBonusAttack.isGameOver = false;

        // A false return means no ad was shown, so game over follows immediately.
        if (!UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed))
        {
            WatchVideoFailed();
        }
    }

    private void WatchVideoFinished()
    {
        // A later continue offer lasts 5 seconds instead of the initial 6.
        timerCounter = 5f;
        preGameOverCanvas.SetActive(false);
        GameManagerBonusAttack.isPause = false;
        GameManagerBonusAttack.isGameOver = false;
    }

    private void WatchVideoFailed()
    {
        timerCounter = 0;
        preGameOverCanvas.SetActive(false);
        gameoverCanvas.SetActive(true);
    }

    public void BackToMenu()
    {
        // This saves only when the score already equals the high score, which
        // GameManagerBonusAttack raises while the game is unpaused.
        if (GameManagerBonusAttack.currentScore == GameManagerBonusAttack.highScore)
        {
            GameManagerBonusAttack.highScore = GameManagerBonusAttack.currentScore;
            
            WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackHighScore = GameManagerBonusAttack.highScore;
        }
        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene,30);
    }
    
    public void RestartGame()
    {
        // The statics are reset here and again after the scene reload is requested.
        GameManagerBonusAttack.instance.Restart();
        LoadManager.ReloadCurrent();
        GameManagerBonusAttack.currentScore = 0;
        GameManagerBonusAttack.isPause = false;
        GameManagerBonusAttack.isGameOver = false;
    }
    
    /// <summary>
    /// The back button toggles the pause panel.
    /// </summary>
    private void OnEscapeButtonPressed()
    {
        if (pauseCanvas.gameObject.activeSelf)
        {
             ContinueWithoutVideo();   
        }
        else
        {
            PauseButton();
        }
    }
}
