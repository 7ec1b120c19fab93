/*
 * Step T_23 highlights the MainHappines button and sets the pet to Idle. On completion it opens
 * DailyRewardPanel, either queued behind the open window, which is then closed, or directly when
 * no window is open. If the button is not in the scene, the step completes at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState23 : TutorialState
{
	public TutorialState23() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);

		TutorialType = TutorialStateType.T_23;

		tutorial.SetActiveBackground(true);
		tutorial.SetActiveButton(false);

		GameObject buttonObject = GameObject.Find("/MainGameUI/DownPanel/MainHappines");
        if (!buttonObject)
        {
			StateComplete();
			// The return keeps Activate from touching the missing button after it has already
			// completed.
			return;
        }

		tutorial.SelectButton(buttonObject.transform, buttonObject.GetComponent<Button>());
		tutorial.ShowFinger(buttonObject.transform.localPosition + new Vector3(120, -100), TutorialManager.FingerType.Touch);
		MainManager.Instance.PlayerAnimal.ForceStartNewBehaviour(AnimalBehaviourType.Idle);
	}

	public override void StateComplete()
	{
		tutorial.DeselectButton();
		base.StateComplete();

		if (WindowController.runtime.CurrentWindow != null)
        {
			WindowController.runtime.ShowNextWindow(WindowName.DailyRewardPanel);
			WindowController.runtime.CloseCurrentWindow();
		}
		else
        {
			WindowController.runtime.ShowWindow(WindowName.DailyRewardPanel);
		}
	}

    public override string GetTutorialTextKey()
    {
		// A fixed key is returned instead of the base key.
		return "T_23";
    }

}
