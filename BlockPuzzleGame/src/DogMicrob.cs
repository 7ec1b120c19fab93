/*
 * A microbe that fades while a tool is held on it. Activate and Deactivate toggle a flag, and
 * while the flag is set Update spends elapsed time from a 0.2-second budget and scales the sprite
 * alpha to match. When the budget falls to 0.02, it plays the removal sound, hides itself and
 * raises OnComplete. Start also begins a randomly delayed Virus animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class DogMicrob : MonoBehaviour
{
    public Action<DogMicrob> OnComplete;

    private float ActionsCount;

    private SpriteRenderer Sprite;

    private bool isActivate;

    public void Awake()
    {
        // The total contact time needed, 0.2 seconds.
        ActionsCount = 0.2f;
        Sprite = gameObject.GetComponent<SpriteRenderer>();
    }

    public void Start()
    {
        StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1.5f));
        var animator = gameObject.GetComponent<Animator>();
        if(animator)
        {
            animator.Play("Virus");
        }
    }

    public void Activate()
    {
       // Inactive microbes ignore contact, so a cleared one cannot be restarted.
       if (!gameObject.activeSelf)
           return;

       isActivate = true;
    }

    public void Deactivate()
    {
        if (!gameObject.activeSelf)
            return;

        isActivate = false;
    }

    void Update()
    {
        if (!isActivate)
            return;

        ActionsCount -= Time.deltaTime;
        // Alpha is the fraction of time left, e.g. 0.1 seconds left gives 0.5.
        Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, ActionsCount /0.2f);
        if(ActionsCount <= 0.02f)
        {
            // Needs DentistGameController.instance, which that controller assigns in its Start.
            DentistGameController.instance.PlaySound();
            isActivate = false;
            gameObject.SetActive(false);
            OnComplete.SafeInvoke(this);
        }
    }
}
