/*
 * Receives a caught flea. Put parents the flea to the bottle, drops it at a random spot near
 * Target and turns off its collider. It then plays the bottle's Open animation and reports one
 * flea removed from the dog.
 */
using System;
using UnityEngine;

public class Bottle : MonoBehaviour {

    public Transform Target;

    private Animator animator;

    void Start()
	{
		animator = GetComponent<Animator> ();
	}

    public void Put(GameObject obj)
    {
        obj.transform.parent = gameObject.transform;
        // Offsets are x in -0.4..0.4, y in 0..0.4 and a fixed +0.13 on z, so stored fleas scatter
        // around Target instead of stacking.
        obj.transform.position = new Vector3(Target.position.x + UnityEngine.Random.Range(-0.4f, 0.4f), Target.position.y + UnityEngine.Random.Range(0f, 0.4f), Target.position.z + 0.13f);
        obj.transform.rotation = new Quaternion(transform.rotation.x, obj.transform.rotation.y, obj.transform.rotation.z, obj.transform.rotation.w);
        // Every flea put here must carry a CircleCollider2D, since the result of GetComponent is
        // used without a check.
        obj.GetComponent<CircleCollider2D>().enabled = false;

        animator.Play ("Open");
        // Passing true subtracts one from the flea count, which can end the game.
        if (FleasGameControll.Instance != null) {
            FleasGameControll.Instance.FleasOnDog(true);
        }
    }

}
