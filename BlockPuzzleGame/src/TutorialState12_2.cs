/*
 * Highlights TutorialTarget and completes when the first Button found on it or its children is
 * clicked. The hint is at offset (120, −100) and the info panel stays in place. Skipping marks
 * ShopPanel and HumanFood complete with is_skeep false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialState12_2 : TutorialState
{
    public TutorialState12_2()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_12_2;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(false);
        var target = TutorialManager.TutorialTarget.transform;

        tutorial.SelectButton(target, target.gameObject.GetComponentInChildren<Button>());
        tutorial.ShowFinger(target.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);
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
