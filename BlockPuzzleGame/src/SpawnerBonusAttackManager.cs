/*
 * Spawns the bonus attack pickups. While unlocked and while GameManagerBonusAttack.isPause is
 * false, Update keeps five Invoke timers armed. Bonuses 1 to 4 and a bomb then appear at a random
 * x between -2.45 and 2.45 at y -5.5. Each spawn also gives a configured child object a random one
 * of 21 bubble sprites. The tutorial methods place a single bonus or bomb at a fixed x and return
 * it to the caller.
 */
using UnityEngine;

public class SpawnerBonusAttackManager : MonoBehaviour
{
    [HideInInspector]
    public bool isLock;

    [SerializeField]
    private GameObject bonus_1;

    [SerializeField]
    private GameObject bonus_2;

    [SerializeField]
    private GameObject bonus_3;

    [SerializeField]
    private GameObject bonus_4;

    [SerializeField]
    private GameObject bomb_1;

    /// <summary>
    /// Objects whose SpriteRenderer receives the random bubble sprite. RandomBubbleSprite changes
    /// these referenced objects, not the clones created in the spawn methods.
    /// </summary>
    [SerializeField]
    private GameObject children_bonus_1;

    [SerializeField]
    private GameObject children_bonus_2;

    [SerializeField]
    private GameObject children_bonus_3;

    [SerializeField]
    private GameObject children_bonus_4;

    [SerializeField]
    private GameObject children_bomb_1;

    /// <summary>
    /// Twenty-one bubble sprites, chosen by number in RandomBubbleSprite.
    /// </summary>
    [SerializeField]
    private Sprite bubble_sprite_1;

    [SerializeField]
    private Sprite bubble_sprite_2;

    [SerializeField]
    private Sprite bubble_sprite_3;

    [SerializeField]
    private Sprite bubble_sprite_4;

    [SerializeField]
    private Sprite bubble_sprite_5;

    [SerializeField]
    private Sprite bubble_sprite_6;

    [SerializeField]
    private Sprite bubble_sprite_7;

    [SerializeField]
    private Sprite bubble_sprite_8;

    [SerializeField]
    private Sprite bubble_sprite_9;

    [SerializeField]
    private Sprite bubble_sprite_10;

    [SerializeField]
    private Sprite bubble_sprite_11;

    [SerializeField]
    private Sprite bubble_sprite_12;

    [SerializeField]
    private Sprite bubble_sprite_13;

    [SerializeField]
    private Sprite bubble_sprite_14;

    [SerializeField]
    private Sprite bubble_sprite_15;

    [SerializeField]
    private Sprite bubble_sprite_16;

    [SerializeField]
    private Sprite bubble_sprite_17;

    [SerializeField]
    private Sprite bubble_sprite_18;

    [SerializeField]
    private Sprite bubble_sprite_19;

    [SerializeField]
    private Sprite bubble_sprite_20;

    [SerializeField]
    private Sprite bubble_sprite_21;

    private void Update()
    {
        if (isLock) return;

        if (GameManagerBonusAttack.isPause == false)
        {
            // IsInvoking keeps one pending call per type. A new call is scheduled only on the
            // first frame after the last one fired, so bonus 1 appears about once per second plus
            // a frame.
            if (IsInvoking("SpawnBonus1") == false)
            {
                Invoke("SpawnBonus1", 1f);
            }

            if (IsInvoking("SpawnBonus2") == false)
            {
                Invoke("SpawnBonus2", 2.2f);
            }

            if (IsInvoking("SpawnBonus3") == false)
            {
                Invoke("SpawnBonus3", 3.4f);
            }

            if (IsInvoking("SpawnBonus4") == false)
            {
                Invoke("SpawnBonus4", 4.6f);
            }

            // With the longest delay, 5.8 s, the bomb is the least frequent spawn.
            if (IsInvoking("SpawnBomb") == false)
            {
                Invoke("SpawnBomb", 5.8f);
            }
        }
    }

    private void RandomBubbleSprite(GameObject bonusNumber)
    {
        // The int overload excludes the upper bound, so the result is 1 to 21 and every case below
        // is reachable.
        int RandomSprite = Random.Range(1, 22);

        // For example, RandomSprite 7 assigns bubble_sprite_7. The object needs a SpriteRenderer,
        // otherwise GetComponent finds none and the assignment fails.
        switch (RandomSprite)
        {
            case 1:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_1;
                break;
            case 2:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_2;
                break;
            case 3:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_3;
                break;
            case 4:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_4;
                break;
            case 5:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_5;
                break;
            case 6:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_6;
                break;
            case 7:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_7;
                break;
            case 8:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_8;
                break;
            case 9:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_9;
                break;
            case 10:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_10;
                break;
            case 11:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_11;
                break;
            case 12:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_12;
                break;
            case 13:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_13;
                break;
            case 14:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_14;
                break;
            case 15:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_15;
                break;
            case 16:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_16;
                break;
            case 17:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_17;
                break;
            case 18:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_18;
                break;
            case 19:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_19;
                break;
            case 20:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_20;
                break;
            case 21:
                bonusNumber.GetComponent<SpriteRenderer>().sprite = bubble_sprite_21;
                break;
        }
    }

    /// <summary>
    /// Spawns bonus 1 at a fixed x of 1.8 and returns the clone so the caller can track it.
    /// </summary>
    public GameObject SpawnTutorialBonus()
    {
        var spawnBonus = Instantiate<GameObject>(bonus_1);
        spawnBonus.transform.position = new Vector3(1.8f, -5.5f, 0f);
        RandomBubbleSprite(children_bonus_1);
        return spawnBonus;
    }

    /// <summary>
    /// Like SpawnTutorialBonus, but spawns the bomb at x -1.8.
    /// </summary>
    public GameObject SpawnTutorialBomb()
    {
        var spawnBomb = Instantiate<GameObject>(bomb_1);
        spawnBomb.transform.position = new Vector3(-1.8f, -5.5f, 0f);
        RandomBubbleSprite(children_bomb_1);
        return spawnBomb;
    }

    private void SpawnBonus1()
    {
        // Checked again because a pause can start during the delay. A skipped call is not retried,
        // and Update only re-arms it once the pause ends.
        if (GameManagerBonusAttack.isPause == false)
        {
            GameObject spawnBonus = Instantiate<GameObject>(bonus_1);
            // The float overload of Random.Range includes both ends, so x lies anywhere from -2.45
            // to 2.45.
            spawnBonus.transform.position = new Vector3(Random.Range(-2.45f, 2.45f), -5.5f, 0f);
            RandomBubbleSprite(children_bonus_1);
        }
    }

    /// <summary>
    /// Bonuses 2 to 4 repeat the SpawnBonus1 pattern with their own prefab and child object.
    /// </summary>
    private void SpawnBonus2()
    {
        if (GameManagerBonusAttack.isPause == false)
        {
            GameObject spawnBonus = Instantiate<GameObject>(bonus_2);
            spawnBonus.transform.position = new Vector3(Random.Range(-2.45f, 2.45f), -5.5f, 0f);
            RandomBubbleSprite(children_bonus_2);
        }
    }

    private void SpawnBonus3()
    {
        if (GameManagerBonusAttack.isPause == false)
        {
            GameObject spawnBonus = Instantiate<GameObject>(bonus_3);
            spawnBonus.transform.position = new Vector3(Random.Range(-2.45f, 2.45f), -5.5f, 0f);
            RandomBubbleSprite(children_bonus_3);
        }
    }

    private void SpawnBonus4()
    {
        if (GameManagerBonusAttack.isPause == false)
        {
            GameObject spawnBonus = Instantiate<GameObject>(bonus_4);
            spawnBonus.transform.position = new Vector3(Random.Range(-2.45f, 2.45f), -5.5f, 0f);
            RandomBubbleSprite(children_bonus_4);
        }
    }

    /// <summary>
    /// The bomb uses the same position range and sprite pick as the bonuses.
    /// </summary>
    private void SpawnBomb()
    {
        if (GameManagerBonusAttack.isPause == false)
        {
            GameObject spawnBonus = Instantiate<GameObject>(bomb_1);
            spawnBonus.transform.position = new Vector3(Random.Range(-2.45f, 2.45f), -5.5f, 0f);
            RandomBubbleSprite(children_bomb_1);
        }
    }
}
