/*
 * Highlights a child of TutorialTarget without hooking any button, so any press or the back button
 * completes the step, and the info panel is moved down. Skipping marks ShopPanel and HumanFood
 * complete with is_skeep false.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class TutorialState11 : TutorialState
{
    public TutorialState11()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_11;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(true);
        tutorial.SetTouchAction(true, TutorialManager.FingerType.Touch);
        var curTarget = TutorialManager.TutorialTarget;
        // GetChild(1) is the second child, so TutorialTarget needs at least two children.
        var selectButton = curTarget.transform.GetChild(1);
        tutorial.SelectButton(selectButton);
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
