/*
 * Calls Activate(null) on the other object's ClawObject when that claw's type is NeedBuffing. The
 * same call runs in both Activate and Deactivate, so entering and leaving each trigger it once.
 */
using UnityEngine;

/// <summary>
/// Улучшает блок
/// </summary>
public class BuffingBlockInstrument : Instrument2D
{
    protected override void Activate(GameObject other)
    {
        ClawObject claw = other.GetComponent<ClawObject>();
        // The implicit bool test of a Unity object skips objects with no ClawObject.
        if (claw && claw.ClawType == ClawType.NeedBuffing)
        {
            claw.Activate(null);
        }
    }

    protected override void Deactivate(GameObject other)
    {
        ClawObject claw = other.GetComponent<ClawObject>();
        if (claw && claw.ClawType == ClawType.NeedBuffing)
        {
            claw.Activate(null);
        }
    }
}
