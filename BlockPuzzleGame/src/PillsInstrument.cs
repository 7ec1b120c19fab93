/*
 * The pill tool for the healing scene. When PillsReady is set and no pill is waiting for water,
 * touching the dog opens its mouth. Releasing over the dog closes the mouth, reports PillComplete
 * and destroys the tool. Leaving the dog also closes the mouth, and presses during a locked bar
 * animation are ignored.
 */
using UnityEngine;

public class PillsInstrument : Instrument2D
{
	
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
        // PillsActive means a pill was given and water is still due, so a second pill is refused
        // until WaterComplete clears the flag.
        if (HealingPillsController.runtime.PillsActive || !HealingPillsController.runtime.PillsReady)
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
        if (HealingPillsController.runtime.IsLock)
        {
            // While the controller is locked, releasing the tool only sends it back.
            base.OnMouseUp();
            return;
        }

        if (isActivate && healingPillsDog)
        {
            healingPillsDog.CloseMouth();
            healingPillsDog = null;
            HealingPillsController.runtime.PillComplete();
            // The tool is destroyed instead of returned, so this instance serves a single pill
            // step.
            Destroy(gameObject);
        } else
        { 
            base.OnMouseUp();
        }
    }




}
