/*
 * Tool that clips long claws and drops the clipped parts on a plate. With nothing held, touching a
 * LongClaw closes the nippers and activates the claw, which passes its long part back through
 * AddClaw. With a part held, touching a PlateClaw puts the part there and reopens the nippers.
 * CatchClaw keeps the part between these steps, and the plate clears it through RemoveClaw.
 */
using UnityEngine;

public class NippersInstrument : Instrument2D
{
    public Animator NipperAnimator;

    public Transform ClawPin;

    public Transform CatchClaw { get; private set; }

    protected override void Activate(GameObject other)
    {
        if (CatchClaw)
        {
            var plate = other.GetComponent<PlateClaw>();
            if (plate)
            {
                plate.Put(this);
                NipperAnimator.SetBool("Close", false);
            }
        }
        else
        {
            var claw = other.GetComponent<ClawObject>();
            if (claw && claw.ClawType == ClawType.LongClaw)
            {
                NipperAnimator.SetBool("Close", true);
                NipperAnimator.Play("Close");
                // Passing this GameObject lets the claw find these nippers and hand over its long
                // part.
                claw.Activate(gameObject);
            }
        }
    }

    public void AddClaw(Transform claw)
    {
        CatchClaw = claw;
        claw.parent = ClawPin;
        claw.rotation = new Quaternion();
        // A local position of zero places the part exactly at ClawPin.
        claw.localPosition = new Vector3(0, 0, 0);
    }

    public void RemoveClaw()
    {
        CatchClaw = null;
    }
}
