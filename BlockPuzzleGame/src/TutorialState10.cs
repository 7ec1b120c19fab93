/*
 * Highlights the UndressButton of the ShopClothView on TutorialTarget; clicking it or the back
 * button completes the step. Skipping marks ShopPanel and HumanFood complete and calls the base
 * StateComplete directly, so analytics reports is_skeep as false.
 */
using UnityEngine.UI;

public class TutorialState10 : TutorialState
{
    public TutorialState10()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_10;
        tutorial.SetActiveBackground(true);
        tutorial.SetActiveButton(true);
        var shopController = TutorialManager.TutorialTarget.GetComponent<ShopClothView>();
        var undressBtn = shopController.UndressButton;
        tutorial.SelectButton(new[] { new TutorialManager.TutorialButton(undressBtn.transform, undressBtn) });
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
