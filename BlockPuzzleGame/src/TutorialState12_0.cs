/*
 * Highlights TutorialTarget and uses its TabButton as the button whose click completes the step.
 * The finger hint is offset 120 right and 100 down from the target.
 */
using UnityEngine;

public class TutorialState12_0 : TutorialState
{
    public TutorialState12_0()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_12_0;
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

    /// <summary>
    /// Turns the tab on before restoring the element. The skip path bypasses this override, leaving
    /// the tab as it was, and marks ShopPanel and HumanFood complete.
    /// </summary>
    public override void StateComplete()
    {
        TutorialManager.TutorialTarget.GetComponent<TabButton>().IsOn = true;
        tutorial.DeselectButton();
        base.StateComplete();
    }
}
