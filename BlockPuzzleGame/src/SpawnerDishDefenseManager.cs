/*
 * Spawns easy, medium and hard enemies at y = 5 with a random x between -2 and 2, on fixed Invoke
 * intervals of 2, 3.5 and 5 s. Update re-arms these timers only while the spawner is unlocked and
 * the game is not paused. SpawnTutorial spawns a single easy enemy in a narrower x range and
 * returns it. ClearObjects removes spawned enemies by their clone names.
 */
using UnityEngine;

public class SpawnerDishDefenseManager : MonoBehaviour
{
    [HideInInspector]
    public bool isLock;

    [SerializeField]
    private GameObject enemyEasy;
    [SerializeField]
    private GameObject enemyMedium;
    [SerializeField]
    private GameObject enemyHard;

    public static void ClearObjects()
    {
        // Each Find call returns a single match, so ten passes remove up to ten enemies of each
        // kind.
        for (int i = 0; i < 10; i++)
            {
                // These names depend on the prefab names plus Unity's "(Clone)" suffix for
                // instantiated copies.
                DestroyFound("Enemy_Easy(Clone)");
                DestroyFound("Enemy_Medium(Clone)");
                DestroyFound("Enemy_Hard(Clone)");
            }
    }

    private static void DestroyFound(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found != null)
        {
            // Deactivating the object first keeps the next GameObject.Find from returning it
            // again, because Find returns only active objects and Destroy takes effect at the end
            // of the frame.
            found.SetActive(false);
            Destroy(found);
        }
    }



    void Update()
    {
        if (isLock)
            return;

        if (!GameManagerDishDefense.isPause)
        {
            if (!IsInvoking("SpawnEnemyEasy"))
            {
                Invoke("SpawnEnemyEasy", 2f);
            }

            if (!IsInvoking("SpawnEnemyMedium"))
            {
                Invoke("SpawnEnemyMedium", 3.5f);
            }

            if (!IsInvoking("SpawnEnemyHard"))
            {
                Invoke("SpawnEnemyHard", 5f);
            }
        }
    }

    public GameObject SpawnTutorial()
    {
        GameObject enemy1 = Instantiate(enemyEasy);
        enemy1.transform.position = new Vector3(Random.Range(-1.5f, 1.5f), 5f, 0f);

        return enemy1;
    }

    void SpawnEnemyEasy()
    {
        if (!GameManagerDishDefense.isPause)
        {
            GameObject enemy1 = Instantiate(enemyEasy);
            enemy1.transform.position = new Vector3(Random.Range(-2f, 2f), 5f, 0f);
        }
    }

    void SpawnEnemyMedium()
    {
        if (!GameManagerDishDefense.isPause)
        {
            GameObject enemy2 = Instantiate(enemyMedium);
            enemy2.transform.position = new Vector3(Random.Range(-2f, 2f), 5f, 0f);
        }
    }

    void SpawnEnemyHard()
    {
        if (!GameManagerDishDefense.isPause)
        {
            GameObject enemy3 = Instantiate(enemyHard);
            enemy3.transform.position = new Vector3(Random.Range(-2f, 2f), 5f, 0f);
        }
    }
}
