/*
 * Lens tool that marks a touched flea as viewed while it stays in contact and resets that flea to
 * its idle state when the lens leaves it.
 */
using UnityEngine;

public class ArmLensInstrument : Instrument2D
{

    protected override void Activate(GameObject other)
    {
        var wound = other.GetComponent<Fleas>();
        if (wound != null)
            wound.Viewed();
    }

    protected override void Deactivate(GameObject other)
    {
        var wound = other.GetComponent<Fleas>();
        if (wound != null)
            wound.LoseViewed();
    }
}
