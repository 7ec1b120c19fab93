/*
 * Shower scene controller: on Awake a skinned, undressed model starts in ShowerIdle with Complete
 * cleared, and SetComplete later sets the Complete flag on the animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using WelmeTix;

public class ShowerAnimalController : BaseAnimalController
{
    protected override void SetAnimator()
    {
        AnimalAnimator.SetInteger(AnimalBehaviourBase.IndexParamName, 23);
        AnimalAnimator.Play("ShowerIdle");
        AnimalAnimator.SetBool("Complete", false);
    }

    protected override void Initialize()
    {
        Animal = this.CreateAnimalIdentifier();
        DressingController.SkinUpCurrent(Animal);
    }

    public void SetComplete()
    {
        AnimalAnimator.SetBool("Complete", true);
    }
}
