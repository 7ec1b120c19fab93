/*
 * A drag tool that puts a compress on the dog in the pill-healing scene. It arms only when the
 * controller reports CompressReady and the tool touches a HealingPillsDog. Released over the dog,
 * it calls SetCompress and then destroys itself. Presses are ignored while the controller is
 * locked.
 */
using UnityEngine;

public class ComptressInstrument : Instrument2D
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
        if (!HealingPillsController.runtime.CompressReady)
        {
            return;
        }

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
        if (HealingPillsController.runtime.IsLock)
        {
            // While the controller is locked, releasing the tool only sends it back to its start.
            base.OnMouseUp();
            return;
        }

        if (isActivate && healingPillsDog)
        {
            healingPillsDog.SetCompress();

            // The tool is destroyed instead of returned, so this instance applies a single
            // compress.
            Destroy(gameObject);
        }
        isActivate = false;
        healingPillsDog = null;
        base.OnMouseUp();
    }


}
