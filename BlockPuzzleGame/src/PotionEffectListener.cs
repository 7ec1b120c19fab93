/*
 * Forwards each call of OnPotionAnimationFinished to the subscribers of its finished event.
 */
using System;
using UnityEngine;

public class PotionEffectListener : MonoBehaviour
{
    public event Action EventPotionAnimationFinished;

    public void OnPotionAnimationFinished()
    {
        EventPotionAnimationFinished.SafeInvoke();
    }
}
