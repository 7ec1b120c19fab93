/*
 * A water cup for the pill game. It arms only after a pill has been given, and touching the dog
 * then opens its mouth. Released over the dog, it reports WaterComplete, moves to a fixed local
 * spot and plays the pour clip. About 1.1 seconds later, EndUse sends it back, closes the mouth
 * and plays the raise clip.
 */
using UnityEngine;

public class WaterCupInstrument : Instrument2D
{

    [SerializeField] private Animator CubAnimator;
    
    private bool isActivate = false;

    private HealingPillsDog healingPillsDog;



    protected override void OnMouseDown()
    {
        if (HealingPillsController.runtime.IsLock)
        {
            return;
        }
        base.OnMouseDown();
    }

    protected override void Activate(GameObject other)
    {
        // Needs a pending pill, which is the opposite of the pill tool's check.
        if (!HealingPillsController.runtime.PillsActive || !HealingPillsController.runtime.PillsReady)
        {
            return;
        }

        healingPillsDog = other.GetComponent<HealingPillsDog>();

        if (healingPillsDog)
        {
            isActivate = true;
            healingPillsDog.OpenMouth();
        }

    }

    protected override void Deactivate(GameObject other)
    {
        isActivate = false;
        if (healingPillsDog)
        {
            healingPillsDog.CloseMouth();
            healingPillsDog = null;
        }
    }

    protected override void OnMouseUp()
    {
        if (isActivate && healingPillsDog)
        {
            isActivate = false;
            HealingPillsController.runtime.WaterComplete();
            transform.localPosition = new Vector3(-2, 0.5f, 0);
            CubAnimator.Play("WaterDown");
            // The method is called by its name string, so renaming EndUse breaks this call without
            // a compile error.
            Invoke("EndUse", 1.1f);
        }
        else
        {
            base.OnMouseUp();
        }
    }

    private void EndUse()
    {
        // Calls the base release directly, skipping this class's override, so the cup returns and
        // OnDeactivate fires.
        base.OnMouseUp();

        if (healingPillsDog)
        {
            healingPillsDog.CloseMouth();
            
        }
        healingPillsDog = null;
        CubAnimator.Play("WaterUp");
    }
}
