using System;
using WelmeTix;
using UnityEngine;

public class EnemyLogicBonusAttack : MonoBehaviour {

    /// <summary>
    /// This is invoked on a tap only. Objects passing y 4.5 are destroyed without invoking it.
    /// </summary>
    public Action<EnemyLogicBonusAttack> OnDestroy;
    public SoundObject sound;
    public Vector3 direction = new Vector3(0, -1, 0);
    public Animator anim;
    public Animator animBomb;
    public int countCoins;
    public float localSpeed;

    private bool isDestroy;
    private void Start()
    {
        sound = GameObject.Find("SoundContoller").GetComponent<SoundObject>();
        anim = GetComponentInChildren<Animator>();
        animBomb = GetComponentInChildren<Animator>();
    }

    private void OnMouseDown()
    {
        // During the tutorial, taps are ignored until isTutorReady is set. A tapped object can
        // never count twice.
        if(isDestroy || !BonusAttackTutorialManager.isTutorReady && BonusAttackTutorialManager.IsActivate)
            return;

        // Bombs cannot be tapped while the tutorial is active.
        if (BonusAttackTutorialManager.IsActivate && tag == "Bomb")
        {
            return;
        }

        // The tutorial pauses the game, so tutorial taps bypass the pause check.
        if (!GameManagerBonusAttack.isPause || BonusAttackTutorialManager.IsActivate)
        {
            GameManagerBonusAttack.currentScore += countCoins;
            
            GameManagerBonusAttack.instance.MinigamesLevels.AddProgress();
            
            isDestroy = true;
            ActionExtentions.SafeInvoke(OnDestroy, this);
            
            anim.SetBool("canExp", true);
            
            Destroy(this.gameObject, 0.125f);

            sound.PlaySound(2);

            if (this.tag == "Bomb")
            {
                animBomb.SetBool("canBombExpl", true);
                sound.PlaySound(1);
                Destroy(this.gameObject, 0.2f);
                // A bomb tap ends the round; setting game over and pause together stops all
                // movement.
                GameManagerBonusAttack.isGameOver = true;
                GameManagerBonusAttack.isPause = true;
            }
        }
    }

    private void Update()
    {
        if (!GameManagerBonusAttack.isPause)
        {
            transform.Translate(direction * GameManagerBonusAttack.speedEnemy * localSpeed * Time.deltaTime);
            // A bubble escaping past the top costs level progress; an escaping bomb costs nothing.
            if (transform.position.y > 4.5f)
            {
                if (this.tag != "Bomb")
                    GameManagerBonusAttack.instance.MinigamesLevels.RemoveProgress();
                
                Destroy(this.gameObject);
            }
        }
            
    }

    
}
