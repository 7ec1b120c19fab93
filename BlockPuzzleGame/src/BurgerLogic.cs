/*
 * A falling burger that moves down while play is unpaused. Once below y -2.58, a good burger
 * scores 10 and a bad one ends the game. Its destruction by any cause raises OnDestred, which the
 * tutorial listens to.
 */
using System;
using UnityEngine;

public class BurgerLogic : MonoBehaviour
{
    public Action<BurgerLogic> OnDestred;

    public SoundObject sound;

    public Vector3 direction = new Vector3(0f, -1f, 0f);

    private void Start()
    {
        sound = GameObject.Find("SoundContoller").GetComponent<SoundObject>();
    }

    private void Update()
    {
        if (BurgerCannonGameManager.isPause == false)
        {
            // Translate works in local space by default. At speedBurger 1.5 and 60 fps, the burger
            // moves 0.025 units per frame.
            transform.Translate(direction * BurgerCannonGameManager.speedBurger * Time.deltaTime);
            Vector3 transformPos = transform.position;

            if (transformPos.y < -2.58f && this.gameObject.tag == "goodBurger")
            {
                BurgerCannonGameManager.currentScore += 10;
                Destroy(this.gameObject);
            }

            if (transform.position.y < -2.58f && this.gameObject.tag == "badBurger")
            {
                BurgerCannonGameManager.isPause = true;
                BurgerCannonGameManager.isGameOver = true;
                Destroy(this.gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        OnDestred.SafeInvoke(this);
    }
}
