using UnityEngine;

/// <summary>
/// Passes each trigger entry on to a RedPoint or a mud Wound, if the object has one.
/// </summary>
public class WaddingInstrument : Instrument2D {

    protected override void Activate(GameObject other)
    {
        RedPoint redPoint = other.GetComponent<RedPoint>();

        if (redPoint != null)
        {
            redPoint.WipeOff();
        }

        Wound wound = other.GetComponent<Wound>();
        if (wound != null && wound.IsWound == Wound.Wounds.mud)
        {
            wound.WipeOff();
        }
    }

}
