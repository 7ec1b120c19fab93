/*
 * Plays the selfie animation with index 20 on Awake and again on every enable, so a re-enabled
 * animal restarts it.
 */
using UnityEngine;
using WelmeTix;

public class SelfieAnimalController : BaseAnimalController
{
    protected override void SetAnimator()
    {
        AnimalAnimator.SetInteger(AnimalBehaviourBase.IndexParamName, 20);
        AnimalAnimator.Play("Selfie");
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetAnimator();
    }
}
