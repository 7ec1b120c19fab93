/*
 * Tweezers for the splinter game. While empty, touching a splinter Wound reports to GameControll
 * and attaches the splinter to the first child. While holding a splinter, touching a Plate drops
 * it there. Pressing plays the opening animation, and releasing closes the pincers only when
 * nothing is held.
 */
using UnityEngine;

public class TweezersInstrument : Instrument2D {

    Wound wound;

    Animator animator;

    protected override void Initialize() {

        base.Initialize();
        
        animator = GetComponent<Animator>();

    }

    protected override void OnMouseDown() 
    {
        base.OnMouseDown();

        if (animator != null)
        {
            animator.Play("PincersOpen");
        }
    }

    protected override void OnMouseUp() 
    {
        base.OnMouseUp();
        if (animator != null && !pullObject)
        {
            animator.Play("PincersClose");
        }
    }

    protected override void Activate(GameObject other) {
        
        wound = other.GetComponent<Wound>();

        // Objects that are not splinters, mud wounds included, fall through to the plate check.
        if (wound != null && wound.IsWound == Wound.Wounds.splinter)
        {
            if (!pullObject)
            {
                // WoundsInPaw(true) is reported when the splinter is picked up, before it reaches
                // the plate.
                GameControll.Instance.WoundsInPaw(true);
                Pull(other);
            }
        }
        else
        {
            Plate plate = other.GetComponent<Plate>();

            if (plate != null && pullObject)
            {
                plate.Put(pullObject);
                // Clearing the held object lets the next splinter be picked up and lets the
                // release close the pincers.
                pullObject = null;
            }
            
        }

    }

    public void Pull(GameObject pullObject) 
    {
        if (!this.pullObject)
        {
            // Child 0 is the grip point. The splinter copies its position and rotation and then
            // follows it as a child.
            pullObject.transform.parent = transform.GetChild(0).transform;
            pullObject.transform.position = transform.GetChild(0).position;
            pullObject.transform.rotation = transform.GetChild(0).rotation;
            this.pullObject = pullObject;
            if (GameControll.Instance != null) {
                GameControll.Instance.AnimGet();
            }
        }
    }

}
