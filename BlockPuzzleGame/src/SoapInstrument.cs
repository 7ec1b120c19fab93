/*
 * A soap tool dragged onto the dog. Each time it enters a ShowerDog trigger, it asks the dog for
 * the new soap total, reports that total through OnMakeAction, and completes once it reaches 1.
 */
using UnityEngine;

public class SoapInstrument : Instrument2D {
	
    protected override void Initialize()
    {
        
        base.Initialize();
    }

    protected override void OnMouseDown()
    {
        base.OnMouseDown();
        // The start is reported after the base press has recorded the drag offset.
        SendStartAction();
    }

    protected override void Activate(GameObject other)
    {
        ShowerDog shower = other.GetComponent<ShowerDog>();
        if (!shower)
        {
            return;
        }

        float opacity = shower.ToMakeSoap();
        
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
