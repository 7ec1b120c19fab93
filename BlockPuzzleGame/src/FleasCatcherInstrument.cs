/*
 * Tool that catches fleas and carries them to a bottle. Touching a viewed flea plays its catch
 * animation and, if nothing is held, grips it. Touching a Bottle while holding a flea resets the
 * flea and hands it to Bottle.Put, which counts it off.
 */
using UnityEngine;

public class FleasCatcherInstrument : Instrument2D
{
    protected override void Activate(GameObject other)
    {
        var wound = other.GetComponent<Fleas>();
        if (wound != null && wound.GetFleasType == Fleas.FleasType.viewed)
        {
            // Catch plays even when a flea is already held; only the grip is skipped.
            wound.Catch();
            if (!pullObject)
            {
                Pull(other.gameObject);
            }
               
        } else
        {
            var bottle = other.GetComponent<Bottle>();
            if (bottle != null && pullObject)
            {
                // The held flea is set back to activate before it goes into the bottle.
                pullObject.GetComponent<Fleas>().LoseViewed();
                bottle.Put(pullObject);
                pullObject = null;
            }
        }
    }

    protected override void Deactivate(GameObject other)
    {
        var wound = other.GetComponent<Fleas>();
        if (wound != null)
            wound.LoseViewed();
    }

    public void Pull(GameObject pullObject)
    {
        if (!this.pullObject)
        {
            // The tool's first child is the grip point, and the flea takes on its position and
            // rotation.
            pullObject.transform.parent = transform.GetChild(0).transform;
            pullObject.transform.position = transform.GetChild(0).position;
            pullObject.transform.rotation = transform.GetChild(0).rotation;
            this.pullObject = pullObject;

            if (FleasGameControll.Instance != null)
            {
                FleasGameControll.Instance.AnimGet();
            }
        }
    }
}
