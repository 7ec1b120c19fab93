using WelmeTix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManagerCosmoDog : MonoBehaviour
{
    /// <summary>
    /// These statics are read by every bonus and obstacle each frame, and Start overwrites them
    /// from the level.
    /// </summary>
    public static float speedBonus = 3.5f;
    public static float speedObstacle = 4f;
    public Spawner SpawnerCosmoDog;

    public static GameManagerCosmoDog instance;
    [SerializeField] public MinigamesLevels MinigamesLevels;
    public PlayerController PlayerController;

    public Text timerText;

    public GameObject buttonAds;

    public GameObject preGameOverCanvas;

    public SoundObject sound;

    public static bool canAnimFalse;

    public GameObject panelGameOver;
    public GameObject panelPause;

    public static bool isPause;

    public static int isShowTutorialCosmoDog;

    public static bool canShowGameOverPanel;

    /// <summary>
    /// The countdown starts at 6 and WatchVideoFinished sets it to 5, so the countdown after a
    /// continue is shorter.
    /// </summary>
    float timerCounter = 6f;

    public static int currentScore;
    public static int highScore;

    public static int hpDog;

    /// <summary>
    /// Bonus speed is this share of obstacle speed: 4 × 0.875 = 3.5.
    /// </summary>
    public float SpeedRelation = 0.875f;

    void Start ()
    {
        // instance is set in Start, not Awake, so other objects must not use it before then.
        instance = this;

        highScore = Profile.Instance.MiniGamesSettings.CosmoDogHighScore;

        isShowTutorialCosmoDog = Profile.Instance.MiniGamesSettings.CosmoDogTutorial;

        // Statics outlive scene reloads, so per-run state is reset here.
        canShowGameOverPanel = false;
        currentScore = 0;

        sound.PlayMusic(0);

        currentScore = 0;
        isPause = false;

        speedObstacle = MinigamesLevels.GetCurrentSpeed();
        speedBonus = speedObstacle * SpeedRelation;

        // Each subscription is removed in OnDestroy; keep the two lists matched.
        MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
        MinigamesLevels.OnLevelUpPanelOpen += OpenLevelUpPanel;
        MinigamesLevels.OnSpeedChanged += SpeedChanged;

        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    private void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        instance = null;
        sound.StopMusic();

        MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
        MinigamesLevels.OnLevelUpPanelOpen -= OpenLevelUpPanel;
        MinigamesLevels.OnSpeedChanged -= SpeedChanged;
    }

    private void SpeedChanged(float speed)
    {
        speedObstacle = speed;
        speedBonus = speedObstacle * SpeedRelation;
    }

    private void OpenLevelUpPanel()
    {
        isPause = true;

        // CancelInvoke stops the spawner's scheduled calls; isPause alone only freezes movement.
        SpawnerCosmoDog.CancelInvoke();
        MinigamesLevels.SetTask(LocalizationService.Instance.GetTextByKey("CosmoDogTask"));
    }

    public void CloseLevelUpPanel()
    {
        isPause = false;
    }

    private void Update () {

        

        if(currentScore > highScore)
        {
            highScore = currentScore;
            Profile.Instance.MiniGamesSettings.CosmoDogHighScore = highScore;
        }

        timerText.text = Mathf.Round(timerCounter) + string.Empty;

        // While this flag is set, the game is forced into pause every frame.
        if (canShowGameOverPanel)
        {
            isPause = true;

            // Below level 1 no continue is offered and game over shows at once.
            if (MinigamesLevels.currentLevel < 1)
            {
                canShowGameOverPanel = false;
                timerCounter = 0;
                preGameOverCanvas.SetActive(false);
                panelGameOver.SetActive(true);
                return;
            }

            preGameOverCanvas.SetActive(true);

            timerCounter -= Time.deltaTime;

            // The flag stays set after timeout, so the game stays paused behind the game-over
            // panel.
            if(timerCounter <= 0)
            {
                timerCounter = 0;
                preGameOverCanvas.SetActive(false);
                panelGameOver.SetActive(true);
            }
        }

    }


    public void Continue()
    {
        isPause = false;
        panelPause.SetActive(false);
    }


    #region NewVideoAdsMethods

    public void WatchVideoFinished()
    {
        canAnimFalse = true;

        timerCounter = 5;
        preGameOverCanvas.SetActive(false);
        // Spawned objects are removed before play resumes.
        Spawner.ClearObjects();
        canShowGameOverPanel = false;
        speedObstacle = MinigamesLevels.GetCurrentSpeed();
        speedBonus = speedObstacle * SpeedRelation;
        isPause = false;

        PlayerController.Restart();
    }

    public void WatchVideoFailed()
    {
        timerCounter = 0;
        preGameOverCanvas.SetActive(false);
        panelGameOver.SetActive(true);
    }

    public void WatchContinue()
    {
        // The flag is cleared first so Update stops the countdown while the ad runs.
        canShowGameOverPanel = false;

        preGameOverCanvas.SetActive(false);

        // False means no ad started; it is handled as a failure so the player still reaches game
        // over.
        if (UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed) == false)
            WatchVideoFailed();
    }

    #endregion
    public void Restart()
    {
        currentScore = 0;

        MinigamesLevels.ResetState();

        speedObstacle = MinigamesLevels.GetCurrentSpeed();
        speedBonus = speedObstacle * SpeedRelation;
        isPause = false;

        // Statics are reset before the reload because they survive it.
        LoadManager.ReloadCurrent();

        panelGameOver.SetActive(false);
        panelPause.SetActive(false);

        PlayerController.Restart();
    }

    public void BackToMenu()
    {
        if(currentScore == highScore)
        {
            highScore = currentScore;
            Profile.Instance.MiniGamesSettings.CosmoDogHighScore = highScore;
        }

        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 30f);

    }

    public void Pause()
    {
        // Pausing is ignored while already paused or while the tutorial runs.
        if (isPause || TutorialManagerCosmoDog.IsActivate)
        {
            return;
        }

        isPause = true;
        panelPause.SetActive(true);
    }

    private void OnEscapeButtonPressed()
    {
        // The back button toggles: it resumes if the pause panel is open, otherwise it pauses.
        if (panelPause.activeSelf)
        {
            Continue();
        }
        else
        {
            Pause();
        }
    }
}
