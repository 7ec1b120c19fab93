using System.Collections.Generic;
using UnityEngine;
using BlockPuzzleGame;
using UnityEngine.UI;
using WelmeTix;

/// <summary>
/// Scene controller for both boards. The current scene picks classic or hex. It runs the tutorial
/// on first play, tracks scores, pays milestone rewards and drives the menu, reward, continue-by-ad
/// and game-over windows.
/// </summary>
public class BlockPuzzleController : MonoBehaviour
{
    #region Public Fields

    public Text timerText;
    public SoundObject sound;
    public MainScreen MainScreen;
    public TargetTip TargetTip;
    public GameObject Menu;
    public GameObject AdsWindow;
    public GameObject GameOverWindow;
    public GameObject RewardWindow;
    public Text CurrentScore;
    public Text[] CurrentScores;
    public Text[] HigthScores;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static BlockPuzzleController runtime;

    [HideInInspector]
    public bool isPaused;
    #endregion

    #region Private Fields
    private int currentScore;
    /// <summary>
    /// Seconds left on the continue-by-ad countdown.
    /// </summary>
    private float timerCounter = 6;
    private bool isGetReward;
    private bool isHalfGame;
    #endregion

    #region Properties
    /// <summary>
    /// Score for the full reward: 5000 on the square board, 2000 on hex. Half of it, 2500 or 1000,
    /// gives the small bonus.
    /// </summary>
    private int MaxScore
    {
        get
        {
            if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
            {
                return 5000;
            }
            else
            {
                return 2000;
            }
        }
    }
    #endregion

    #region Unity Methods

    private void Awake()
    {
        runtime = this;
        // Starts paused; play begins only after the target tip closes and Initialize runs.
        isPaused = true;
        SetCurrentScore(0);
    }

    private void Start()
    {
        CurrentScore.text = "0";
        TargetTip.OnCloseTargetTip += Initialize;
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
    }

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        runtime = null;
    }
    #endregion

    #region Logic

    public void Initialize()
    {
        // Unsubscribing here makes Initialize run once per tip close.
        TargetTip.OnCloseTargetTip -= Initialize;
        if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
        {
            // A tutorial flag of 0 means first play: run that board's tutorial and start the game
            // when OnTutorialComplete fires.
            if (SingletonManual<Profile>.Instance.MiniGamesSettings.BlockPuzzleTutorial != 0)
            {
                StartGame();
            }
            else
            {
                ClassicHelp_Gameplay.OnTutorialComplete += TutorialEnded;
                MainScreen.StartTutorial();
            }
        }
        else
        {
            if (SingletonManual<Profile>.Instance.MiniGamesSettings.HexPuzzleTutorial != 0)
            {
                StartGame();
            }
            else
            {
                ClassicHelp_Gameplay.OnTutorialComplete += TutorialEnded;
                MainScreen.StartTutorialHex();
            }
        }
    }

    private void TutorialEnded()
    {
        ClassicHelp_Gameplay.OnTutorialComplete -= TutorialEnded;
        if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
        {
            // Only the square flag is set here; the hex tutorial stores its own flag before
            // raising the event.
            SingletonManual<Profile>.Instance.MiniGamesSettings.BlockPuzzleTutorial = 1;
        }
        StartGame();
    }

    private void StartGame()
    {
        isPaused = false;
        MainScreen.StartGame();
        SetCurrentScore(0);
        if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
        {
            GamePlay.GamePlayMode = GameMode.classic;
            SetHigthScore(SingletonManual<Profile>.Instance.MiniGamesSettings.BlockPuzzleHighScore);
        }
        else
        {
            GamePlay.GamePlayMode = GameMode.hexa;
            SetHigthScore(SingletonManual<Profile>.Instance.MiniGamesSettings.HexPuzzleHighScore);
        }
    }

    public void SetCurrentScore(int score)
    {
        currentScore = score;
        CurrentScore.text = score.ToString();

        string locText = Singleton<LocalizationService>.Instance.GetTextByKey("CurScore") + ": ";
        foreach (Text text in CurrentScores)
        {
            text.text =  locText + score.ToString();
        }

        CheckReward();
    }

    /// <summary>
    /// Each milestone pays once, guarded by its flag. Full pays 5 coins, saves the profile, adds
    /// 0.25 Play happiness and pauses on the reward window. Half adds 0.05. Because of the else-if,
    /// a single jump past MaxScore skips the half bonus. ResetGame clears isGetReward but not
    /// isHalfGame.
    /// </summary>
    private void CheckReward()
    {
        if (currentScore >= MaxScore && !isGetReward)
        {
            isGetReward = true;
            SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(5, CoinSourceType.MinigamesWin, false);
            SingletonManual<Profile>.Instance.Save();

            var happiness = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);
            SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(HappinessType.Play, happiness + 0.25f);

            sound.PlaySound(7);

            Singleton<AnalyticsManager>.Instance.CustomEvent("minigame_progress", new Dictionary<string, object>() { { "game", LoadManager.CurrentScene }, { "level", 10 } }, AnalyticsType.Localytics);
            Singleton<AnalyticsManager>.Instance.CustomEvent("minigame_win", new Dictionary<string, object>() { { "game", LoadManager.CurrentScene } }, AnalyticsType.None);

            isPaused = true;
            RewardWindow.SetActive(true);
            isPaused = true;
        }
        else if (currentScore >= MaxScore / 2 && !isHalfGame)
        {
            isHalfGame = true;
            var happiness = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);
            SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(HappinessType.Play, happiness + 0.05f);

            Singleton<AnalyticsManager>.Instance.CustomEvent("minigame_progress", new Dictionary<string, object>() { {"game", LoadManager.CurrentScene}, { "level", 5 } }, AnalyticsType.Localytics);
        }
    }

    /// <summary>
    /// Writes the value unconditionally as the board's high score without saving; StartGame passes
    /// the stored value back only to refresh the labels.
    /// </summary>
    public void SetHigthScore(int score)
    {
        if (LoadManager.CurrentScene == SceneNames.BlockPuzzle)
        {
            SingletonManual<Profile>.Instance.MiniGamesSettings.BlockPuzzleHighScore = score;
        }
        else
        {
            SingletonManual<Profile>.Instance.MiniGamesSettings.HexPuzzleHighScore = score;
        }

        string locText = string.Format("{0}: {1}", Singleton<LocalizationService>.Instance.GetTextByKey("HighScore"), score);
        foreach (Text text in HigthScores)
        {
            text.text = locText;
        }
    }

    public void CloseRewardWindow()
    {
        RewardWindow.SetActive(false);
        isPaused = false;
    }

    public void ShowMenu()
    {
        if (isPaused)
        {
            return;
        }
        Menu.SetActive(true);
        isPaused = true;
    }

    public void CloseMenu()
    {
        isPaused = false;
        Menu.SetActive(false);
    }

    public void OpenAdsWindow()
    {
        timerCounter = 6;
        isPaused = true;
        AdsWindow.SetActive(true);
    }

    public void Continue()
    {
        isPaused = false;
        Menu.SetActive(false);
        RewardWindow.SetActive(false);
    }

    private void ResetGame()
    {
        isPaused = false;
        isGetReward = false;
        AdsWindow.SetActive(false);
        Menu.SetActive(false);
        GameOverWindow.SetActive(false);
        if (InputManager.instance.canInput(0.5f, true))
        {
            BlockTrayManager.instance.ResetGame();
        }
    }

    public void Restart()
    {
        ResetGame();
        SetCurrentScore(0);
    }

    public void BackToMain()
    {
        sound.StopMusic();
        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene, 15f);
    }

    public void WatchADS()
    {
        isPaused = false;
        AdsWindow.SetActive(false);
        // False means no ad could start, so game over shows at once.
        if (!UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed))
        {
            WatchVideoFailed();
        }
    }

    public void ShowGameOver()
    {
        isPaused = true;
        GameOverWindow.SetActive(true);
    }

    #endregion

    #region Private Methods

    private void WatchVideoFinished()
    {
        // ResetGame clears isGetReward. Restoring it keeps a continued game from paying the full
        // reward twice, and the score carries over.
        var isReward = isGetReward;
        ResetGame();
        isGetReward = isReward;
        GamePlay.instance.Score = currentScore;
    }

    private void WatchVideoFailed()
    {
        ShowGameOver();
    }

    void Update()
    {
        // Counts down only while the ad offer is open. It shows the rounded remainder, e.g. 5.6 s
        // as 6, and shows game over at zero.
        if (isPaused && AdsWindow.activeSelf)
        {
            timerText.text = Mathf.Round(timerCounter) + string.Empty;
            timerCounter -= Time.deltaTime;

            if (timerCounter <= 0)
            {
                timerCounter = 0;
                AdsWindow.SetActive(false);
                ShowGameOver();
            }
        }
    }

    /// <summary>
    /// Back toggles the pause menu. ShowMenu ignores it while another window has already paused the
    /// game.
    /// </summary>
    private void OnEscapeButtonPressed()
    {
        if (Menu.activeSelf)
        {
            Continue();
        }
        else
        {
            ShowMenu();
        }
    }
    #endregion
}
