/*
 * A fired bullet removes itself once above y 7. When it touches a good burger it ends the game.
 * When it touches a bad burger it plays sound 2, adds 10 points and one level progress step.
 * Either way it destroys itself and the burger.
 */
using UnityEngine;

public class BulletLogic : MonoBehaviour
{
    public SoundObject sound;

    private void Start()
    {
        sound = GameObject.Find("SoundContoller").GetComponent<SoundObject>();
    }

    private void Update()
    {
        if (transform.position.y > 7f)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D Obj)
    {
        if (Obj.tag == "goodBurger")
        {
            BurgerCannonGameManager.isGameOver = true;
            BurgerCannonGameManager.isPause = true;
            Destroy(this.gameObject);
            Destroy(Obj.gameObject);
        }

        if (Obj.tag == "badBurger")
        {
            sound.PlaySound(2);
            BurgerCannonGameManager.currentScore += 10;
            BurgerCannonGameManager.instance.MinigamesLevels.AddProgress();
            Destroy(this.gameObject);
            Destroy(Obj.gameObject);
        }
    }
}
