/*
 * Runs the cosmo-dog tutorial once per profile flag. If CosmoDogTutorial is 1, it unlocks the
 * spawner and destroys its pointers and itself. Otherwise it locks the spawner and waits for the
 * level-up panel to close. Its coroutine then pauses the game for 4 s while Update sweeps the
 * finger, spawns the tutorial bonus, obstacle and asteroid, and lets them fall for 2.3 s. It then
 * pauses again and points at the obstacle and the asteroid for 3 s. EndTutorial stores the flag,
 * unpauses, unlocks spawning and destroys the tutorial objects.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

public class TutorialManagerCosmoDog : MonoBehaviour
{
    public static bool IsActivate;

    public GameObject tutorialFinger;
    public GameObject pointerNot2;
    public GameObject pointerNot;
    private bool isShowFinger;
    private Vector3 direction = new Vector3(-1, 0, 0);

    private void Start()
    {
        if (SingletonManual<Profile>.Instance.MiniGamesSettings.CosmoDogTutorial == 1)
        {
            GameManagerCosmoDog.instance.SpawnerCosmoDog.isLock = false;
            IsActivate = false;
            Destroy(tutorialFinger);
            Destroy(pointerNot2);
            Destroy(pointerNot);
            Destroy(this.gameObject);
            return;
        }

        IsActivate = true;
        GameManagerCosmoDog.instance.SpawnerCosmoDog.isLock = true;

        // The coroutine starts only after the level-up panel closes.
        GameManagerCosmoDog.instance.MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
    }

    #region Tutorial
    private void OnDestroy()
    {

    }

    private void CloseLevelUpPanel()
    {
        GameManagerCosmoDog.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
        StartCoroutine(TutorNextStep());
    }

    private IEnumerator TutorNextStep()
    {
        tutorialFinger.SetActive(true);
        isShowFinger = true;
        // Pausing holds the game still while the finger shows the drag gesture.
        GameManagerCosmoDog.isPause = true;
        yield return new WaitForSeconds(4.0f);

        GameManagerCosmoDog.isPause = false;
        tutorialFinger.SetActive(false);
        isShowFinger = false;

        GameManagerCosmoDog.instance.SpawnerCosmoDog.SpawnTutorialBonus();
        GameObject spawnAsteroid = GameManagerCosmoDog.instance.SpawnerCosmoDog.SpawnTutorialObstacle();
        GameObject spawnAsteroid2 = GameManagerCosmoDog.instance.SpawnerCosmoDog.SpawnTutorialAsteroid();

        yield return new WaitForSeconds(2.3f);

        GameManagerCosmoDog.isPause = true;

        pointerNot2.SetActive(true);
        pointerNot.SetActive(true);

        // Each pointer sits 0.1 units below the object it marks.
        pointerNot2.transform.localPosition = spawnAsteroid2.transform.localPosition + new Vector3(0, -0.1f, 0);
        pointerNot.transform.localPosition = spawnAsteroid.transform.localPosition + new Vector3(0, -0.1f, 0);

        yield return new WaitForSeconds(3.0f);

        pointerNot2.SetActive(false);
        pointerNot.SetActive(false);

        GameManagerCosmoDog.isPause = false;

        EndTutorial();
    }

    private void Update()
    {
        if (isShowFinger)
        {
            // Moves at 3 units per second and turns back at x = 2 and x = -2, so one sweep takes
            // about 1.33 s.
            tutorialFinger.transform.Translate(direction * 3 * Time.deltaTime);

            var curPos = tutorialFinger.transform.position;

            if (curPos.x >= 2f)
            {
                direction = new Vector3(-1, 0, 0);
            }
            
            if (tutorialFinger.transform.position.x <= -2f)
            {
                direction = new Vector3(1f, 0f, 0f);
            }
        }
    }

    private void EndTutorial()
    {
        // Storing 1 makes Start skip the tutorial on every later run.
        SingletonManual<Profile>.Instance.MiniGamesSettings.CosmoDogTutorial = 1;
        GameManagerCosmoDog.isPause = false;
        GameManagerCosmoDog.instance.SpawnerCosmoDog.isLock = false;
        IsActivate = false;
        Destroy(pointerNot2);
        Destroy(pointerNot);
        Destroy(tutorialFinger);

        Destroy(this.gameObject);
    } 
    #endregion
}
