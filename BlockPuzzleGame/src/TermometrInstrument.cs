/*
 * A thermometer tool. Touching any HealingPillsDog arms it. Released over the dog, it shows the
 * thermometer, starts the bar drain through SetTermometr, and destroys itself; released anywhere
 * else, it just returns to its start. It checks the controller's lock only when pressed.
 */
using UnityEngine;

public class TermometrInstrument : Instrument2D {
	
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
        healingPillsDog = other.GetComponent<HealingPillsDog>();

        if (healingPillsDog)
        {
            isActivate = true;
        }

    }

    protected override void Deactivate(GameObject other)
    {
        isActivate = false;
        healingPillsDog = null;
    }

    protected override void OnMouseUp()
    {
        if (isActivate && healingPillsDog)
        {
            healingPillsDog.SetTermometr();

            Destroy(gameObject);
        }
        isActivate = false;
        healingPillsDog = null;
        base.OnMouseUp();
    }


}
