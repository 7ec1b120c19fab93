/*
 * First UnboxDog step. It has no dimmed background or back button and shows a touch hint at
 * Vector2.zero, and any press completes it. Skipping marks both UnboxDog steps complete.
 */
using WelmeTix;
using UnityEngine;

public class TutorialState0_1 : TutorialState
{
    //state0
    public TutorialState0_1()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_0_1;
        tutorial.SetActiveBackground(false);
        tutorial.SetActiveButton(false);
        tutorial.SetTouchAction(true, TutorialManager.FingerType.Touch);
        tutorial.ShowFinger(Vector2.zero, TutorialManager.FingerType.Touch);
    }

    public override void SkipTutorial()
    {
        tutorial.SetTutorialComplete(TutorialGroupType.UnboxDog);
        base.SkipTutorial();
    }
}
