/*
 * Spawns cosmo-dog obstacles, bonuses and asteroids at y = 6 with a random x between -2.5 and 2.5,
 * using Invoke timers. While the spawner is unlocked and the game is not paused, Update re-arms
 * any timer that is not pending. Each new interval therefore starts only after the previous spawn
 * has fired. The latest instance of each kind is kept in a static field so that ClearObjects can
 * destroy it. The tutorial methods place objects at fixed positions and return them, and
 * TutorialManagerCosmoDog sets isLock while the tutorial runs.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    [SerializeField]
    private GameObject m_obstacle1Propotype;
    [SerializeField]
    private GameObject m_obstacle2Propotype;
    [SerializeField]
    private GameObject m_obstacle3Propotype;
    [SerializeField]
    private GameObject m_asteroid1Propotype;
    [SerializeField]
    private GameObject m_bonus1Propotype;
    [SerializeField]
    private GameObject m_bonus2Propotype;
    [SerializeField]
    private GameObject m_bonus3Propotype;

    /// <summary>
    /// Each field holds only the most recent spawn of its kind; each new spawn overwrites the
    /// previous reference.
    /// </summary>
    public static GameObject bonus_1;
    public static GameObject bonus_2;
    public static GameObject bonus_3;
    public static GameObject obstacle_1;
    public static GameObject obstacle_2;
    public static GameObject obstacle_3;
    public static GameObject asteroid_1;

    [HideInInspector]
    public bool isLock;

    /// <summary>
    /// Destroys only the objects still referenced by the static fields, one per kind.
    /// </summary>
    public static void ClearObjects()
    {
        Destroy(bonus_1);
        Destroy(bonus_2);
        Destroy(bonus_3);
        Destroy(obstacle_1);
        Destroy(obstacle_2);
        Destroy(obstacle_3);
        Destroy(asteroid_1);
    }

    void Update()
    {
        if (isLock)
            return;

        if (!GameManagerCosmoDog.isPause)
        { 

                if (!IsInvoking("SpawnObstacle"))
                {
                    // Obstacles arrive about every 2 to 2.5 s and bonuses about every 1.5 to 2 s.
                    Invoke("SpawnObstacle", Random.Range(2f, 2.5f));
                }

                if (!IsInvoking("SpawnBonus"))
                {
                    Invoke("SpawnBonus", Random.Range(1.5f, 2f));
                }

            if (!IsInvoking("SpawnAsteroid"))
            {
                // One asteroid about every 8 s.
                Invoke("SpawnAsteroid", 8f);
            }
        }
    }

    public GameObject SpawnTutorialBonus()
    {
        bonus_1 = Instantiate(m_bonus1Propotype);
        bonus_1.transform.position = new Vector3(-1.8f, 6f, 0f);


        return bonus_1;
    }

    public GameObject SpawnTutorialObstacle()
    {
        // The tutorial obstacle is stored in bonus_1 and returned; an asteroid is spawned 0.6
        // units to its left.
        bonus_1 = Instantiate(m_obstacle2Propotype);
        bonus_1.transform.position = new Vector3(1.8f, 6f, 0f);

        asteroid_1 = Instantiate(m_asteroid1Propotype);
        asteroid_1.transform.position = new Vector3(1.2f, 6f, 0f);
        return bonus_1;
    }

    public GameObject SpawnTutorialAsteroid()
    {
        asteroid_1 = Instantiate(m_asteroid1Propotype);
        asteroid_1.transform.position = new Vector3(1.2f, 6f, 0f);

        return asteroid_1;
    }

    void SpawnAsteroid()
    {
        // Checked again at fire time, because the timer may have been armed before a pause.
        if (!GameManagerCosmoDog.isPause)
        {
                asteroid_1 = Instantiate(m_asteroid1Propotype);
                asteroid_1.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
        }

    }

    void SpawnObstacle()
    {
        if (!GameManagerCosmoDog.isPause)
        {
            // The integer Random.Range excludes its upper bound, so itemType is 1, 2 or 3 with
            // equal chance.
            int itemType = Random.Range(1, 4);

            if (itemType == 1)
            {
                obstacle_1 = Instantiate(m_obstacle1Propotype);
                obstacle_1.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }

            if (itemType == 2)
            {
                obstacle_2 = Instantiate(m_obstacle2Propotype);
                obstacle_2.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }

            if (itemType == 3)
            {
                obstacle_3 = Instantiate(m_obstacle3Propotype);
                obstacle_3.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }
        }
    }

    void SpawnBonus()
    {
        if (!GameManagerCosmoDog.isPause)
        {
            int itemType = Random.Range(1, 4);

            if (itemType == 1)
            {
                bonus_1 = Instantiate(m_bonus1Propotype);
                bonus_1.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }

            if (itemType == 2)
            {
                bonus_2 = Instantiate(m_bonus2Propotype);
                bonus_2.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }

            if (itemType == 3)
            {
                bonus_3 = Instantiate(m_bonus3Propotype);
                bonus_3.transform.position = new Vector3(Random.Range(-2.5f, 2.5f), 6f, 0f);
            }
        }

    }
}
