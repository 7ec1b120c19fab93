/*
 * Tutorial step T_9 that highlights whatever object TutorialManager.TutorialTarget holds. The
 * button is found among its children, and the finger and down info panel are shown. Skipping marks
 * both the ShopPanel and HumanFood groups complete, and finishing only deselects the button.
 */
using UnityEngine;

public class TutorialState9 : TutorialState
{
    public TutorialState9() : base()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);

        this.TutorialType = TutorialStateType.T_9;

        this.tutorial.SetActiveBackground(true);
        this.tutorial.SetActiveButton(false);

        Transform buttonTransform = TutorialManager.TutorialTarget.transform;
        // The target itself need not be the button, since the first Button in its hierarchy is
        // used.
        this.tutorial.SelectButton(buttonTransform, buttonTransform.gameObject.GetComponentInChildren<UnityEngine.UI.Button>());
        this.tutorial.ShowFinger(buttonTransform.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);
        this.tutorial.SetDownInfoPanel();
    }

    public override void SkipTutorial()
    {
        this.tutorial.DeselectButton();
        this.tutorial.SetTutorialComplete(TutorialGroupType.ShopPanel);
        this.tutorial.SetTutorialComplete(TutorialGroupType.HumanFood);
        base.StateComplete();
    }

    public override void StateComplete()
    {
        this.tutorial.DeselectButton();
        base.StateComplete();
    }
}
