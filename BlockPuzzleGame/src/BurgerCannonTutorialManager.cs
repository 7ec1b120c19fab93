/*
 * Runs the first-play tutorial unless the profile marks it as done. It locks the spawner, waits
 * for the level-up panel to close, then spawns a good-bad-good row and watches the middle bad
 * burger. One second later it pauses the burgers and shows the finger hint. Destroying that
 * burger, normally with the middle cannon, ends the tutorial: it saves the flag, unpauses, unlocks
 * spawning and removes itself.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

public class BurgerCannonTutorialManager : MonoBehaviour
{
    public static bool IsActivate;
    public static bool isTutorReady;
    public GameObject fingerTutorial;
    private GameObject spawnBurger;

    private void Start()
    {
        if (Profile.Instance.MiniGamesSettings.CannonBurgerTutorial == 1)
        {
            IsActivate = false;
            Destroy(fingerTutorial);
            Destroy(this.gameObject);
            return;
        }

        IsActivate = true;
        isTutorReady = false;
        // Needs BurgerCannonGameManager.instance to have been set already by that manager's Start.
        BurgerCannonGameManager.instance.SpawnerBurgerCannonManager.isLock = true;
        BurgerCannonGameManager.instance.MinigamesLevels.OnLevelUpPanelClosed += CloseLevelUpPanel;
    }

    private void CloseLevelUpPanel()
    {
        // Unsubscribes first so this path runs only once.
        BurgerCannonGameManager.instance.MinigamesLevels.OnLevelUpPanelClosed -= CloseLevelUpPanel;
        spawnBurger = BurgerCannonGameManager.instance.SpawnerBurgerCannonManager.SpawnBurgerTutorial();
        spawnBurger.GetComponent<BurgerLogic>().OnDestred += OnSpawnDesroy;
        StartCoroutine(TutorNextStep());
    }

    private void OnSpawnDesroy(BurgerLogic burgerLogic)
    {
        if (burgerLogic)
        {
            burgerLogic.OnDestred -= OnSpawnDesroy;
        }

        EndTutorial();
    }

    private IEnumerator TutorNextStep()
    {
        yield return new WaitForSeconds(1f);
        isTutorReady = true;

        if (spawnBurger)
        {
            BurgerCannonGameManager.isPause = true;
            fingerTutorial.gameObject.SetActive(true);
        }
    }

    private void EndTutorial()
    {
        isTutorReady = false;
        spawnBurger = null;

        // These checks let it run even when the burger is destroyed after other objects are
        // already null or gone.
        if ((Profile.Instance != null) && (Profile.Instance.MiniGamesSettings != null))
        {
            Profile.Instance.MiniGamesSettings.CannonBurgerTutorial = 1;
        }

        BurgerCannonGameManager.isPause = false;

        if (BurgerCannonGameManager.instance)
        {
            BurgerCannonGameManager.instance.SpawnerBurgerCannonManager.isLock = false;
        }

        IsActivate = false;

        if (fingerTutorial)
        {
            Destroy(fingerTutorial);
        }

        if (this.gameObject)
        {
            Destroy(this.gameObject);
        }
    }
}
