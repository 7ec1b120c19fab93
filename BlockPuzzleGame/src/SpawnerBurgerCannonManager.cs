/*
 * Drops burgers in three fixed lanes at x -1.97, -0.05 and 1.71, starting from y 5. While unlocked
 * and unpaused, Update keeps one pending spawn per lane with a random delay of 2.5 to 3 s. Each
 * spawn is a good or a bad burger with equal odds. The static fields hold the latest burger in
 * each lane so ClearObjects can remove them after a rewarded video. The tutorial uses a fixed row
 * instead.
 */
using UnityEngine;

public class SpawnerBurgerCannonManager : MonoBehaviour
{
    [SerializeField]
    private GameObject goodBurger;

    [SerializeField]
    private GameObject badBurger;

    [HideInInspector]
    public bool isLock;

    /// <summary>
    /// Overwritten on every spawn, so older burgers still falling in a lane are no longer tracked.
    /// </summary>
    public static GameObject burger_1;
    public static GameObject burger_2;
    public static GameObject burger_3;

    public static void ClearObjects()
    {
        // The Unity bool check skips entries that are null or already destroyed.
        if (burger_1)
        {
            Destroy(burger_1);
        }

        if (burger_2)
        {
            Destroy(burger_2);
        }

        if (burger_3)
        {
            Destroy(burger_3);
        }
    }

    private void Update()
    {
        if (!isLock)
        {
            if (BurgerCannonGameManager.isPause == false)
            {
                if (IsInvoking("SpawnBurgerStage_1") == false)
                {
                    // Each lane draws its own delay, so the lanes drift apart over time.
                    Invoke("SpawnBurgerStage_1", Random.Range(2.5f, 3f));
                }

                if (IsInvoking("SpawnBurgerStage_2") == false)
                {
                    Invoke("SpawnBurgerStage_2", Random.Range(2.5f, 3f));
                }

                if (IsInvoking("SpawnBurgerStage_3") == false)
                {
                    Invoke("SpawnBurgerStage_3", Random.Range(2.5f, 3f));
                }
            }
        }
    }

    /// <summary>
    /// Spawns a fixed good, bad, good row and returns only the bad middle burger for the tutorial
    /// to watch.
    /// </summary>
    public GameObject SpawnBurgerTutorial()
    {
        burger_1 = Instantiate<GameObject>(goodBurger);
        burger_1.transform.position = new Vector3(-1.97f, 5f, 0f);

        burger_2 = Instantiate<GameObject>(badBurger);
        burger_2.transform.position = new Vector3(-0.05f, 5f, 0f);

        burger_3 = Instantiate<GameObject>(goodBurger);
        burger_3.transform.position = new Vector3(1.71f, 5f, 0f);

        return burger_2;
    }

    private void SpawnBurgerStage_1()
    {
        // Checked again because a pause can start during the delay; OpenLevelUpPanel also cancels
        // these pending calls.
        if (!BurgerCannonGameManager.isPause)
        {
            // The int range excludes 3, so value is 1 or 2 and exactly one of the two branches
            // runs.
            int value = Random.Range(1, 3);

            if (value == 1)
            {
                burger_1 = Instantiate<GameObject>(goodBurger);
                burger_1.transform.position = new Vector3(-1.97f, 5f, 0f);
            }

            if (value == 2)
            {
                burger_1 = Instantiate<GameObject>(badBurger);
                burger_1.transform.position = new Vector3(-1.97f, 5f, 0f);
            }
        }
    }

    private void SpawnBurgerStage_2()
    {
        if (BurgerCannonGameManager.isPause == false)
        {
            int value = Random.Range(1, 3);

            if (value == 1)
            {
                burger_2 = Instantiate<GameObject>(goodBurger);
                burger_2.transform.position = new Vector3(-0.05f, 5f, 0f);
            }

            if (value == 2)
            {
                burger_2 = Instantiate<GameObject>(badBurger);
                burger_2.transform.position = new Vector3(-0.05f, 5f, 0f);
            }
        }
    }

    private void SpawnBurgerStage_3()
    {
        if (BurgerCannonGameManager.isPause == false)
        {
            int value = Random.Range(1, 3);

            if (value == 1)
            {
                burger_3 = Instantiate<GameObject>(goodBurger);
                burger_3.transform.position = new Vector3(1.71f, 5f, 0f);
            }

            if (value == 2)
            {
                burger_3 = Instantiate<GameObject>(badBurger);
                burger_3.transform.position = new Vector3(1.71f, 5f, 0f);
            }
        }
    }
}
