/*
 * A drop target for pulled objects. Start plays the plate's slide-down clip. Put makes an object a
 * child of the plate, matches its z to the plate, turns off its 2D box collider, and notifies
 * FleasGameControll if one exists.
 */
using UnityEngine;

public class Plate : MonoBehaviour {

    Animator animator;
    bool isPut = false;

    void Start() {
        animator = GetComponent<Animator>();
        if (animator != null && isPut == false)
        {
            animator.Play("MovePlateDown");
        }
    }

    public void Put(GameObject obj)
    {
        obj.transform.parent = gameObject.transform;
        obj.transform.position = new Vector3(obj.transform.position.x,obj.transform.position.y, transform.position.z);
        obj.transform.rotation = new Quaternion(transform.rotation.x, obj.transform.rotation.y, obj.transform.rotation.z, obj.transform.rotation.w);
        // Turning off the collider stops the placed object from causing more trigger events.
        obj.GetComponent<BoxCollider2D>().enabled = false;
        if (FleasGameControll.Instance != null) {
            FleasGameControll.Instance.FleasOnDog(true);
        }
    }
	
}
