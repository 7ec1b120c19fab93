/*
 * Wiping tool for cuts in the Wipe stage, where both entering and leaving a cut count as one wipe
 * on it. After every 10 of its own wipes, the tool calls the inherited MouseUp and restarts its
 * count.
 */
using UnityEngine;

public class Napkin : Instrument2D
{
    private int WipeActions = 10;

    protected override void Activate(GameObject other)
    {
        var dogCut = other.GetComponent<DogCut>();
        if (dogCut != null && dogCut.Status == DogCutStatus.Wipe)
        {
            dogCut.Activate();
            ActivateNapkin();

        }
    }

    protected override void Deactivate(GameObject other)
    {
        var dogCut = other.GetComponent<DogCut>();
        // Because the exit also counts, one pass over a cut uses up two of the cut's ten wipes.
        if (dogCut != null && dogCut.Status == DogCutStatus.Wipe)
        {
            dogCut.Activate();
            ActivateNapkin();
        }
    }

    private void ActivateNapkin()
    {
        // This counter is separate from the cut's own, so it can run across several cuts.
        WipeActions--;
        if(WipeActions <= 0)
        {
            MouseUp();
            WipeActions = 10;
        }
    }
}
