/*
 * The towel counterpart of the soap tool. Entering a ShowerDog trigger takes the dog's towel
 * total, reports it through OnMakeAction, and completes at 1. The total grows only while the
 * shower game is on step 3.
 */
using UnityEngine;

public class TowelInstrument : Instrument2D
{
    protected override void Initialize()
    {

        base.Initialize();

    }

    protected override void OnMouseDown()
    {
        base.OnMouseDown();
        SendStartAction();
    }

    protected override void Activate(GameObject other)
    {
        ShowerDog shower = other.GetComponent<ShowerDog>();

        if (!shower)
        {
            return;
        }

        float opacity = shower.ToMakeTowel();
        
        if (OnMakeAction != null)
        {
            OnMakeAction(opacity);
        }
        
        if (opacity >= 1f)
        {
            SetComplete();
        }
    }
}
