/*
 * Keeps dish-defense state in static fields so that enemies, spawners, UI and the tutorial can
 * read it without references; instance is set in Start. Start loads the high score and the
 * tutorial flag from the profile, starts the music, sets the enemy speed from the current level
 * and subscribes to the MinigamesLevels events. OnDestroy removes those subscriptions.
 */
using WelmeTix;
using UnityEngine;

public class GameManagerDishDefense : MonoBehaviour
{
    public static float speedEnemy = 1.5f;
    public static bool isPause;
    public static bool isGameOver;
    public static int isShowTutorialDishDefense;
    public static int currentScore;
    public static int highScore;

    public static GameManagerDishDefense instance;

    public SpawnerDishDefenseManager SpawnerDishDefenseManager;

    public MinigamesLevels MinigamesLevels;

    public SoundObject sound;

    private void OnDestroy()
    {
        sound.StopMusic();

        instance = null;
        MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
        MinigamesLevels.OnLevelUpPanelOpen -= OpenLevelUpPanel;
        MinigamesLevels.OnSpeedChanged -= SpeedChanged;
    }

    private void SpeedChanged(float speed)
    {
        speedEnemy = speed;
    }

    void Start()
    {
        instance = this;

        highScore = SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseHighScore;
        isShowTutorialDishDefense = SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseTutorial;

        sound.PlayMusic((int)EnumsDishDefense.MusicType.Main);

        isPause = false;
        currentScore = 0;
        isGameOver = false;

        // Takes the starting speed from the current level; SpeedChanged keeps it updated later.
        speedEnemy = MinigamesLevels.GetCurrentSpeed();

        MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
        MinigamesLevels.OnLevelUpPanelOpen += OpenLevelUpPanel;
        MinigamesLevels.OnSpeedChanged += SpeedChanged;
    }

    private void OpenLevelUpPanel()
    {
        isPause = true;
        // Cancels pending spawn timers. The spawner's Update schedules them again once isPause is
        // false.
        SpawnerDishDefenseManager.CancelInvoke();

        MinigamesLevels.SetTask(Singleton<LocalizationService>.Instance.GetTextByKey("DishDefenseTask"));
    }

    public void CloseLevelUpPanel()
    {
        isPause = false;
    }

    private void Update()
    {
        // The high score is raised and saved only while the game is not paused.
        if(!isPause && currentScore > highScore)
        {
            highScore = currentScore;
            SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseHighScore = highScore;
        }
    }

    public void Restart()
    {
        isPause = false;
        currentScore = 0;
        isGameOver = false;

        // Resets level progress together with the score and flags.
        MinigamesLevels.ResetState();
    }
}
