/*
 * Takes the claw part held by a NippersInstrument and reparents it to the plate. It moves the part
 * to the plate's depth, tilts it randomly, shrinks it to 0.2 scale and clears the nippers' hold.
 */
using System;
using UnityEngine;

public class PlateClaw : MonoBehaviour
{
    public void Put(NippersInstrument instrument)
    {
        // Needs a held part; NippersInstrument calls this only while CatchClaw is set.
        var claw = instrument.CatchClaw;
        claw.parent = transform;
        // Only z changes, so the part keeps its x and y and sits at the plate's depth.
        claw.position = new Vector3(claw.transform.position.x, claw.transform.position.y, transform.position.z);
        claw.rotation = new Quaternion(transform.rotation.x + UnityEngine.Random.Range(15, 25), claw.rotation.y - UnityEngine.Random.Range(0, 65), claw.rotation.z, claw.rotation.w);
        claw.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        instrument.RemoveClaw();
    }
}
