/*
 * Tool that passes its contacts to a DogMicrob, starting the microbe's fade on entry and stopping
 * it on exit. Vapor is hidden at Initialize and is shown or hidden only through the two vapor
 * methods.
 */
using UnityEngine;

public class ClearTube : Instrument2D
{

    public GameObject Vapor;

    protected override void Initialize()
    {
        // The base setup runs before Vapor is hidden, so the shared instrument setup is kept.
        base.Initialize();
        Vapor.gameObject.SetActive(false);
    }

    protected override void Activate(GameObject other)
    {
        var dogCut = other.GetComponent<DogMicrob>();

        if (dogCut != null)
            dogCut.Activate();

    }

    protected override void Deactivate(GameObject other)
    {
        var dogCut = other.GetComponent<DogMicrob>();
        if (dogCut != null)
            dogCut.Deactivate();
    }

    public void ActivateVapor()
    {
        Vapor.gameObject.SetActive(true);
    }

    public void DeactivateVapor()
    {
        Vapor.gameObject.SetActive(false);
    }
}
