/*
 * Brushing tool in which contact with a MouthControler sets isInMouth. When in the mouth,
 * StartParticles hides the paste, counts one stroke on that mouth and plays bubbles for 0.3
 * seconds. Repeated calls cancel the pending stop, so the bubbles keep going while strokes keep
 * coming.
 */
using UnityEngine;

public class Toothbrush : Instrument2D
{
    public GameObject Paste;

    public GameObject UsedPaste;

    public ParticleSystem Bubles;

    private bool isInMouth;

    private MouthControler dogCut;

    protected override void Initialize()
    {
        base.Initialize();
        Bubles.Stop();
    }

    protected override void Activate(GameObject other)
    {
        dogCut = other.GetComponent<MouthControler>();
        if (dogCut != null)
            isInMouth = true;
    }

    protected override void Deactivate(GameObject other)
    {
        // Any contact replaces dogCut, whether or not the other object is a mouth.
        dogCut = other.GetComponent<MouthControler>();
        if (dogCut != null)
            isInMouth = false;
    }

    public void StartParticles()
    {
        if (!isInMouth)
            return;

        if (dogCut)
        {
            Paste.SetActive(false);
            dogCut.Activate();
        }

        // Cancelling first keeps an earlier scheduled stop from cutting off the new bubbles.
        CancelInvoke("StopParticles");
        Bubles.Play();
        Invoke("StopParticles", 0.3f);
    }

    public void StopParticles()
    {
        Bubles.Stop();
    }

}
