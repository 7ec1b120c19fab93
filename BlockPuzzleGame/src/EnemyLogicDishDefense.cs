/*
 * A falling enemy. Each frame while the game is not paused, it moves along direction at speedEnemy
 * × localSpeed. Each tap takes one hit point. At zero it fires OnDestroy, adds countCoins to the
 * score and to level progress, stops, and is destroyed 0.3 s later. Passing below y = -2.42 pauses
 * the game and ends it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EnemyLogicDishDefense : MonoBehaviour
{
    public Action<EnemyLogicDishDefense> OnDestroy;
    public SoundObject sound;

    public int countHp;
    public int countCoins;
    public float localSpeed;

    public Vector3 direction = new Vector3(0, -1, 0);
    public Animator anim;
    public GameObject DesSplash;

    void Start()
    {
        sound = GameObject.Find("SoundContoller").GetComponent<SoundObject>();
        anim = GetComponent<Animator>();
        if (DesSplash) DesSplash.SetActive(false);
    }

    private void OnMouseDown()
    {
        // While the tutorial runs, taps are ignored until the finger is shown.
        if (DishDefenseTutorialManager.IsActivate && !DishDefenseTutorialManager.isTutorReady)
            return;

        // The pause, speed and UI-selection checks apply only outside the tutorial, because the
        // tutorial pauses the game while pointing at this enemy.
        if (!DishDefenseTutorialManager.IsActivate)
        if (GameManagerDishDefense.isPause || localSpeed == 0 ||
            EventSystem.current.currentSelectedGameObject != null)
            return;

        if (countHp > 0)
        {
            countHp -= 1;
            if (DesSplash)
            {
                DesSplash.SetActive(true);
                Invoke("HideSplash", 0.5f);
            }

            sound.PlaySound((int)EnumsDishDefense.SoundType.HitEnemy);
        }

        // Checked after the decrement, so a tap on an enemy with countHp 1 drops it to 0 and
        // destroys it on that same tap.
        if (countHp == 0)
        {
            OnDestroy.SafeInvoke(this);
            anim.SetBool("canDis", true);

            GameManagerDishDefense.currentScore += countCoins;
            GameManagerDishDefense.instance.MinigamesLevels.AddProgress();

            sound.PlaySound((int)EnumsDishDefense.SoundType.DestroyEnemy);
            // Zero speed stops the movement in Update and, outside the tutorial, blocks further
            // taps during the 0.3 s before destruction.
            localSpeed = 0f;
            Destroy(gameObject, 0.3f);
        }
    }

    private void HideSplash()
    {
        if (DesSplash) DesSplash.SetActive(false);
        
    }

    void Update()
    {
        if (!GameManagerDishDefense.isPause)
        {
            transform.Translate(direction * GameManagerDishDefense.speedEnemy * localSpeed * Time.deltaTime);

            // Reaching this height means the enemy got past the player.
            if (transform.position.y < -2.42f)
            {
                GameManagerDishDefense.isPause = true;
                GameManagerDishDefense.isGameOver = true;
                sound.PlaySound((int)EnumsDishDefense.SoundType.GameOver);
                Destroy(gameObject);
            }
        }
    }
}
