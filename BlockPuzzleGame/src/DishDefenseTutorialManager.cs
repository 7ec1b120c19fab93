/*
 * Runs the dish-defense tutorial once per profile. If the profile's DishDefenseTutorial flag is 1,
 * it clears its static flags and removes itself. Otherwise it locks the spawner and waits for the
 * level-up panel to close. It then spawns one tutorial enemy, and two seconds later pauses the
 * game and shows the finger over that enemy. When that enemy's OnDestroy fires, EndTutorial
 * unpauses the game, unlocks spawning, stores the flag and destroys this object.
 * EnemyLogicDishDefense reads the static IsActivate and isTutorReady to decide whether a tap
 * counts.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

public class DishDefenseTutorialManager : MonoBehaviour
{
    public static bool IsActivate;
    public static bool isTutorReady;

    public GameObject fingerTutorial;

    private GameObject spawnTutorialBug;

    private void Start()
    {
        if (SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseTutorial == 1)
        {
            IsActivate = false;
            isTutorReady = false;
            Destroy(fingerTutorial);
            Destroy(this.gameObject);
            return;
        }

        IsActivate = true;
        isTutorReady = false;
        GameManagerDishDefense.instance.SpawnerDishDefenseManager.isLock = true;

        GameManagerDishDefense.instance.MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
    }

    #region Tutorial
    private void OnDestoy()
    {
        GameManagerDishDefense.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
    }

    private void CloseLevelUpPanel()
    {
        // Unsubscribes first, so the tutorial enemy is spawned only once even if the panel closes
        // again later.
        GameManagerDishDefense.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;

        spawnTutorialBug = GameManagerDishDefense.instance.SpawnerDishDefenseManager.SpawnTutorial();
        spawnTutorialBug.GetComponent<EnemyLogicDishDefense>().OnDestroy += OnSpawnDesroy;
        StartCoroutine(TutorNextStep());
    }

    /// <summary>
    /// Handles the OnDestroy action of the tutorial enemy, which fires when its hit points reach
    /// zero.
    /// </summary>
    private void OnSpawnDesroy(EnemyLogicDishDefense obj)
    {
        obj.OnDestroy -= OnSpawnDesroy;

        EndTutorial();
    }

    private IEnumerator TutorNextStep()
    {
        // isTutorReady stays false during this wait, so EnemyLogicDishDefense ignores taps on the
        // bug until the finger appears.
        yield return new WaitForSeconds(2.0f);

        isTutorReady = true;

        // Skips the pause and the finger if the bug object is already gone.
        if (spawnTutorialBug)
        {
            GameManagerDishDefense.isPause = true;
            fingerTutorial.gameObject.SetActive(true);
            // Places the finger 0.1 units below the bug's local position.
            fingerTutorial.transform.localPosition = spawnTutorialBug.transform.localPosition + new Vector3(0, -0.1f, 0);
        }

    }


    private void EndTutorial()
    {
        isTutorReady = false;
        spawnTutorialBug = null;

        fingerTutorial.gameObject.SetActive(false);

        // Storing 1 makes Start skip the tutorial on every later run.
        SingletonManual<Profile>.Instance.MiniGamesSettings.DishDefenseTutorial = 1;
        GameManagerDishDefense.isPause = false;
        GameManagerDishDefense.instance.SpawnerDishDefenseManager.isLock = false;
        IsActivate = false;
        Destroy(fingerTutorial);
        Destroy(this.gameObject);
    }
    #endregion
}
