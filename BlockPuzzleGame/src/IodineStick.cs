/*
 * Iodine tool that activates a touched cut only while that cut is in the Iodine stage.
 */
using UnityEngine;

public class IodineStick : Instrument2D
{
    protected override void Activate(GameObject other)
    {
       var dogCut = other.GetComponent<DogCut>();
       if (dogCut != null && dogCut.Status == DogCutStatus.Iodine)
            dogCut.Activate();
    }
}
