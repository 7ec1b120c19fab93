using UnityEngine;

public class RingController : MonoBehaviour {


    /// <summary>
    /// Public but hidden from the Inspector; Unity still serializes them.
    /// </summary>
    [HideInInspector]
    public RingType ringType;
    [HideInInspector]
    public int colorIndex;
    [HideInInspector]
    public bool destroyed;

}
