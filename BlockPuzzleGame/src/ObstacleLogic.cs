using UnityEngine;

public class ObstacleLogic : MonoBehaviour
{
    public SoundObject sound;
    public Vector3 direction;
    public float speed;
    bool isDestroy = false;


    void Start()
    {
        sound = GameObject.Find("SoundManager").GetComponent<SoundObject>();
    }


    void OnTriggerEnter2D(Collider2D Obj)
    {
        if(isDestroy)
        {
            return;
        }

        // This matches on the "Player" tag, while a bonus looks for a PlayerController.
        if(Obj.tag == "Player")
        {
            isDestroy = true;
            Destroy(gameObject);
        }

    }

    void Update()
    {
        if (GameManagerCosmoDog.isPause == false)
        {
            // speed divides the shared speed and must be non-zero: with speedObstacle 4 and speed
            // 2, it moves 2 units/s.
            transform.Translate(direction * GameManagerCosmoDog.speedObstacle / speed * Time.deltaTime);
            // Leaving the screen here changes no progress, unlike a missed bonus.
            if (transform.position.y < -6.0f)
            {
                Destroy(gameObject);
            }
        }
    }

    
}
