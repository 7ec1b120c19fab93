/*
 * First HumanFood step. It highlights the Button on TutorialTarget with a hint at (120, −100) and
 * calls ForcePlaceDog on the AR camera controller. Clicking the button completes it, and skipping
 * marks only HumanFood complete, with is_skeep false.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class TutorialState13 : TutorialState
{
    public TutorialState13()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_13;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(false);
        var target = TutorialManager.TutorialTarget.transform;
        tutorial.SelectButton(target, target.gameObject.GetComponent<Button>());
        tutorial.ShowFinger(target.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);
        SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog();
    }

    public override void SkipTutorial()
    {
        tutorial.DeselectButton();
        tutorial.SetTutorialComplete(TutorialGroupType.HumanFood);
        base.StateComplete();
    }

    public override void StateComplete()
    {
        tutorial.DeselectButton();
        base.StateComplete();
    }
}
