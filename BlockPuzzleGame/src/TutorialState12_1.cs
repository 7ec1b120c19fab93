/*
 * Highlights TutorialTarget, whose TabButton completes the step on click, with a finger hint at
 * offset (120, −100). Skipping marks ShopPanel and HumanFood complete through the base
 * StateComplete, so is_skeep stays false.
 */
using UnityEngine;

public class TutorialState12_1 : TutorialState
{
    public TutorialState12_1()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_12_1;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(false);
        var target = TutorialManager.TutorialTarget;
        tutorial.SelectButton(target, target.GetComponent<TabButton>());
        tutorial.ShowFinger(target.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);
        tutorial.SetDownInfoPanel();
    }

    public override void SkipTutorial()
    {
        tutorial.DeselectButton();
        tutorial.SetTutorialComplete(TutorialGroupType.ShopPanel);
        tutorial.SetTutorialComplete(TutorialGroupType.HumanFood);
        base.StateComplete();
    }

    public override void StateComplete()
    {
        tutorial.DeselectButton();
        base.StateComplete();
    }
}
