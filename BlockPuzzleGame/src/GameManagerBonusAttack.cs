using WelmeTix;
using UnityEngine;

public class GameManagerBonusAttack : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach it in their Start, and cleared on destroy.
    /// </summary>
    public static GameManagerBonusAttack instance;
    public MinigamesLevels MinigamesLevels;
    public SoundObject sound;
    /// <summary>
    /// Statics survive scene reloads, so Start resets the score and flags on each load.
    /// </summary>
    public static float speedEnemy = 1.5f;

    public static bool isPause;
    public static bool isGameOver;

    public static int isShowTutorialBonusAttack;

    public static int currentScore;
    public static int highScore;
    public SpawnerBonusAttackManager SpawnerBonusAttackManager;
    
    private void OnDestroy()
    {
        instance = null;
        sound.StopMusic();
    }

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        instance = this;

        highScore = WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackHighScore;
        isShowTutorialBonusAttack = WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackTutorial;
        
        sound.PlayMusic(0);
        currentScore = 0;
        isPause = false;
        isGameOver = false;
        
        // The speed comes from the current level; OnSpeedChanged updates it on later level
        // changes.
        speedEnemy = MinigamesLevels.GetCurrentSpeed();
        MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
        MinigamesLevels.OnLevelUpPanelOpen += OpenLevelUpPanel;
        MinigamesLevels.OnSpeedChanged += SpeedChanged;
        
        // The round starts paused, and CloseLevelUpPanel unpauses it.
        isPause = true;
    }

    private void SpeedChanged(float speed)
    {
        speedEnemy = speed;
    }

    private void OpenLevelUpPanel()
    {
        isPause = true;
        // Pending spawner Invoke calls are cancelled while the level-up panel is shown.
        SpawnerBonusAttackManager.CancelInvoke();
        MinigamesLevels.SetTask( Singleton<LocalizationService>.Instance.GetTextByKey("BonusAttackTask"));
    }

    public void CloseLevelUpPanel()
    {
        isPause = false;
    }

    private void Update()
    {
        // The high score is raised and saved only while the game is unpaused.
        if (isPause != true)
        {
            if (currentScore > highScore)
            {
                highScore = currentScore;
                WelmeTix.SingletonManual<Profile>.Instance.MiniGamesSettings.BonusAttackHighScore = highScore;
            }
        }
    }

    public void Restart()
    {
        currentScore = 0;
        isPause = false;
        isGameOver = false;
        MinigamesLevels.ResetState();
    }
}
