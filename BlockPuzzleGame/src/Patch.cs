/*
 * Single-use patch that, on touching a cut in the Patch stage, completes the cut and destroys
 * itself.
 */
using UnityEngine;

public class Patch : Instrument2D
{
    protected override void Activate(GameObject other)
    {
        var dogCut = other.GetComponent<DogCut>();
        if (dogCut != null && dogCut.Status == DogCutStatus.Patch)
        {
            dogCut.Activate();
            Destroy(gameObject);
        }
    }
}
