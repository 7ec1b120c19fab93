/*
 * Adds 2D trigger hooks and progress events to Instrument. Entering a 2D trigger calls Activate
 * and leaving one calls Deactivate. Subclasses report the start, the progress through
 * OnMakeAction, and completion through the events declared here.
 */
using UnityEngine;

[System.Serializable]
public class InstumentEvent : UnityEngine.Events.UnityEvent<Instrument2D>
{

}

public class Instrument2D : Instrument
{
    /// <summary>
    /// A plain delegate, not a UnityEvent. SoapInstrument and TowelInstrument pass the dog's
    /// running total to it.
    /// </summary>
    public System.Action<float> OnMakeAction;

    public InstumentEvent OnStartAction;

    public InstumentEvent OnComplete;

    public virtual void StartInstrument() {
        
    }

    protected override void Initialize()
    {
        base.Initialize();
        // Replaced with a new event when Initialize runs, so any listeners it held before then are
        // dropped.
        OnComplete = new InstumentEvent();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Deactivate(other.gameObject);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Activate(other.gameObject);
    }

    protected void SendStartAction()
    {
        if (OnStartAction != null)
        {
            OnStartAction.Invoke(this);
        }
    }

    protected virtual void SetComplete()
    {
        if (OnComplete != null)
        {
            OnComplete.Invoke(this);
        }
    }
}
