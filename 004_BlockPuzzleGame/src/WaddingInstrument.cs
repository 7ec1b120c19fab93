using UnityEngine;

/// <summary>
/// Passes each trigger entry on to a RedPoint, if the object has one.
/// </summary>
public class WaddingInstrument : Instrument2D {

    protected override void Activate(GameObject other)
    {
        RedPoint redPoint = other.GetComponent<RedPoint>();

        if (redPoint != null)
        {
            redPoint.WipeOff();
        }
    }

}
