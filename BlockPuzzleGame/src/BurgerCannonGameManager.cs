/*
 * Runs one burger cannon round. Start resets the static score, pause and game-over flags, loads
 * the saved high score and tutorial flag, and subscribes to the level object's panel and speed
 * events; OnDestroy removes those subscriptions. Bullets, burgers, the spawner, the tutorial and
 * the UI share state through the static fields rather than through references. Each of the three
 * cannon buttons fires a bullet upward, and a shared coroutine re-arms them. Opening the level-up
 * panel pauses play and clears pending spawns, and closing it resumes play.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class BurgerCannonGameManager : MonoBehaviour
{
    public SpawnerBurgerCannonManager SpawnerBurgerCannonManager;
    /// <summary>
    /// Set in Start and cleared in OnDestroy. Other scripts reach the level object and the spawner
    /// through it.
    /// </summary>
    public static BurgerCannonGameManager instance;
    public MinigamesLevels MinigamesLevels;
    /// <summary>
    /// Static, so it outlives a scene reload; Start and Restart set it back to false.
    /// </summary>
    public static bool isPause;
    public static bool isGameOver;
    public SoundObject sound;
    public static int isShowTutorialBurgerCannon;
    public static int currentScore;
    public static int highScore;
    public Button shotCannon_1;
    public Button shotCannon_2;
    public Button shotCannon_3;

    [SerializeField]
    private Animator cannon_1;

    [SerializeField]
    private Animator cannon_2;

    [SerializeField]
    private Animator cannon_3;

    [SerializeField]
    private GameObject bullet;

    [SerializeField]
    private GameObject[] bulletStart;

    /// <summary>
    /// Falling speed of every burger in units per second. It is replaced in Start and on each level
    /// speed change.
    /// </summary>
    public static float speedBurger = 1.5f;

    private void OnDestroy()
    {
        this.sound.StopMusic();
        instance = null;
        this.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
        this.MinigamesLevels.OnLevelUpPanelOpen -= OpenLevelUpPanel;
        this.MinigamesLevels.OnSpeedChanged -= SpeedChanged;
    }

    private void Start()
    {
        instance = this;
        highScore = Profile.Instance.MiniGamesSettings.CannonBurgerHighScore;
        isShowTutorialBurgerCannon = Profile.Instance.MiniGamesSettings.CannonBurgerTutorial;

        this.sound.PlayMusic(0);
        currentScore = 0;
        isPause = false;
        isGameOver = false;
        speedBurger = MinigamesLevels.GetCurrentSpeed();
        this.MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
        this.MinigamesLevels.OnLevelUpPanelOpen += OpenLevelUpPanel;
        this.MinigamesLevels.OnSpeedChanged += SpeedChanged;
    }

    private void SpeedChanged(float speed)
    {
        speedBurger = speed;
    }

    private void Update()
    {
        // Writes the new high score to the profile on the frame it is passed, not only when
        // BackToMenu runs.
        if (currentScore > highScore)
        {
            highScore = currentScore;
            Profile.Instance.MiniGamesSettings.CannonBurgerHighScore = highScore;
        }
    }

    /// <summary>
    /// Resets all three buttons and animator bools, not only the cannon that fired. A coroutine
    /// started by an earlier shot can therefore re-arm a cannon fired less than 0.65 s ago.
    /// </summary>
    private IEnumerator WaitAnimShot()
    {
        yield return new WaitForSeconds(0.65f);
        shotCannon_1.interactable = true;
        shotCannon_2.interactable = true;
        shotCannon_3.interactable = true;
        cannon_1.SetBool("canShotCannon_1", false);
        cannon_2.SetBool("canShotCannon_2", false);
        cannon_3.SetBool("canShotCannon_3", false);
    }

    public void ShotCannon_1()
    {
        // While the tutorial runs, shots are ignored until its one-second setup has passed.
        if (BurgerCannonTutorialManager.IsActivate && !BurgerCannonTutorialManager.isTutorReady)
            return;

        if (isPause == false)
        {
            sound.PlaySound(1);
            cannon_1.SetBool("canShotCannon_1", true);
            shotCannon_1.interactable = false;
            GameObject bulletClone = Instantiate<GameObject>(bullet);
            // bulletStart must hold at least three muzzle points; index 0 belongs to this cannon.
            bulletClone.transform.position = bulletStart[0].transform.position;
            bulletClone.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 750f);
            StartCoroutine("WaitAnimShot");
        }
    }

    public void ShotCannon_2()
    {
        if (BurgerCannonTutorialManager.IsActivate && !BurgerCannonTutorialManager.isTutorReady)
            return;

        // Unlike the other two cannons, this one also fires while paused if the tutorial is
        // active. That is how the tutorial's paused middle-lane shot gets through.
        if (isPause == false || BurgerCannonTutorialManager.IsActivate == true)
        {
            sound.PlaySound(1);
            cannon_2.SetBool("canShotCannon_2", true);
            shotCannon_2.interactable = false;
            GameObject bulletClone = Instantiate<GameObject>(bullet);
            bulletClone.transform.position = bulletStart[1].transform.position;
            bulletClone.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 750f);
            StartCoroutine("WaitAnimShot");
        }
    }

    public void ShotCannon_3()
    {
        if (BurgerCannonTutorialManager.IsActivate && !BurgerCannonTutorialManager.isTutorReady)
            return;

        if (isPause == false)
        {
            sound.PlaySound(1);
            cannon_3.SetBool("canShotCannon_3", true);
            shotCannon_3.interactable = false;
            GameObject bulletClone = Instantiate<GameObject>(bullet);
            bulletClone.transform.position = bulletStart[2].transform.position;
            bulletClone.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 750f);
            StartCoroutine("WaitAnimShot");
        }
    }

    private void OpenLevelUpPanel()
    {
        isPause = true;
        // Cancels pending spawns so no burger appears behind the panel. The spawner's Update
        // re-arms them once isPause is false again.
        SpawnerBurgerCannonManager.CancelInvoke();
        MinigamesLevels.SetTask(LocalizationService.Instance.GetTextByKey("BurgerCannonTask"));
    }

    public void CloseLevelUpPanel()
    {
        isPause = false;
    }

    public void Restart()
    {
        currentScore = 0;

        isPause = false;
        isGameOver = false;

        this.MinigamesLevels.ResetState();
    }
}
