using UnityEngine;

/// <summary>
/// Falls while unpaused; a missed bonus costs level progress and a caught one adds score and
/// progress.
/// </summary>
public class BonusLogic : MonoBehaviour
{
    public SoundObject sound;

    Animator bonusAnim;
    public int countScore;

    public Vector3 direction;

    bool isDestroy = false;

    void Start()
    {
        sound = GameObject.Find("SoundManager").GetComponent<SoundObject>();
    }

    
    void Update()
    {
        if (GameManagerCosmoDog.isPause == false)
        {
            transform.Translate(direction * GameManagerCosmoDog.speedBonus * Time.deltaTime);
            // isDestroy stops a caught bonus, which keeps moving during its 0.5 s burst, from also
            // counting as missed.
            if (transform.position.y < -6.0f && !isDestroy)
            {
                GameManagerCosmoDog.instance.MinigamesLevels.RemoveProgress();
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D Obj)
    {
        // The object lives 0.5 s after a catch, so without this guard it could score twice.
        if (isDestroy)
        {
            return;
        }

        PlayerController controller = Obj.GetComponent<PlayerController>();
        if (controller != null && !controller.isDestroy)
        {
            isDestroy = true;

            sound.PlaySound(1);
            gameObject.transform.localScale += new Vector3(0.5f, 0.5f, 0);
            GetComponent<Animator>().SetBool("canBonusBoom", true);
            Destroy(gameObject, 0.5f);

            GameManagerCosmoDog.currentScore += countScore;
            GameManagerCosmoDog.instance.MinigamesLevels.AddProgress();
        }
    }
}
