/*
 * Wraps a UnityEvent that carries an AnimalEventType, plus a component that owns one; each
 * parameterless method raises it with a fixed event type, and its listeners are cleared on
 * destroy.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class AnimalEvent : UnityEvent<AnimalEventType>
{
    
}

public class AnimalEventListener : MonoBehaviour
{
    public AnimalEvent Listener { get; private set; }

    private void Awake()
    {
        this.Listener = new AnimalEvent();
    }

    public void HideFoodStep1()
    {
        this.Listener.Invoke(AnimalEventType.HideFoodStep1);
    }

    public void HideFoodStep2()
    {
        this.Listener.Invoke(AnimalEventType.HideFoodStep2);
    }

    private void OnDestroy()
    {
        // Listener is still null if Awake never ran.
        if(this.Listener != null)
            this.Listener.RemoveAllListeners();
    }
}
