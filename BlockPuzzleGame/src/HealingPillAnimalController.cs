/*
 * Pill scene controller: it builds a skinned but undressed model without a shadow plane, scales it
 * by age, and puts the animator into the pill idle state on Awake and again on every enable.
 */
using WelmeTix;
using UnityEngine.UI;
using UnityEngine;

public class HealingPillAnimalController : BaseAnimalController
{
    protected override void SetAnimator()
    {
        // Ages other than Teenager and Adult keep their scale unchanged, since this Initialize
        // sets none.
        if (MainManager.Instance.AnimalInfo.AnimalAge == AnimalAge.Teenager)
            transform.localScale = new Vector3(0.28f, 0.28f, 0.28f);
        else if (MainManager.Instance.AnimalInfo.AnimalAge == AnimalAge.Adult)
            transform.localScale = new Vector3(0.23f, 0.23f, 0.23f);
        StartNewBehaviour(AnimalBehaviourType.HealingPills);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetAnimator();
    }

    /// <summary>
    /// Ignores the requested behaviour and always reports success.
    /// </summary>
    public override bool StartNewBehaviour(AnimalBehaviourType behaviourName)
    {
        AnimalAnimator.SetInteger(AnimalBehaviourBase.IndexParamName, 24);
        AnimalAnimator.Play("Pill_Idle");
        return true;
    }

    protected override void Initialize()
    {
        Animal = this.CreateAnimalIdentifier();

        DressingController.SkinUpCurrent(Animal);
    
        Animal.SetAvtiveShadowPlane(false);
    }
}
