/*
 * Last ShopPanel step. It highlights TutorialTarget and completes when the Button on that object
 * is clicked, with the hint at offset (150, −250). Skipping marks ShopPanel and HumanFood complete
 * through the base StateComplete, so is_skeep stays false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialState12_4 : TutorialState
{
    public TutorialState12_4()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_12_4;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(false);
        var target = TutorialManager.TutorialTarget;
        tutorial.SelectButton(target, target.gameObject.GetComponent<Button>());
        tutorial.ShowFinger(target.transform.localPosition + new Vector3(150f, -250f), TutorialManager.FingerType.Touch);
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
