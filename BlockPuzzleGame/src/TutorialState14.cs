/// <summary>
/// Second HumanFood step, with no dimmed background and only the back button, which completes it.
/// Skipping marks HumanFood complete; DeselectButton has nothing to restore since no button was
/// selected.
/// </summary>
public class TutorialState14 : TutorialState
{
    public TutorialState14()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_14;
        tutorial.SetActiveBackground(false);
        tutorial.SetActiveButton(true);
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
