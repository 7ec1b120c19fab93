/*
 * Map step with a dimmed background plus the back button, which completes it. Skipping marks the
 * Map group, whose only step is this one, complete through the base StateComplete, so is_skeep
 * stays false.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialState15_2 : TutorialState
{
    public TutorialState15_2()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_15_2;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(true);
    }

    public override void SkipTutorial()
    {
        tutorial.DeselectButton();
        tutorial.SetTutorialComplete(TutorialGroupType.Map);
        base.StateComplete();
    }

    public override void StateComplete()
    {
        tutorial.DeselectButton();
        base.StateComplete();
    }
}
