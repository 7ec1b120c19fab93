/*
 * Shower step T_20_1. Under an invisible background it points at (50, 750) and completes when the
 * shower game reports a ShowerInstrument action. The listener is only added if
 * ShowerGameController.runtime exists, so without it the step waits until skipped. Both exits
 * remove the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState20_1 : TutorialState
{
	public TutorialState20_1() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_20_1;

		tutorial.SetActiveBackground(true);
		tutorial.SetUnvisibleBackground(true);
		tutorial.SetActiveButton(false);
		tutorial.SetActiveInfo(false);

		if (ShowerGameController.runtime)
		{
			ShowerGameController.runtime.OnInstumentAction.AddListener(OnInstrumentActived);
		}

		tutorial.ShowFinger(new Vector3(50, 750), TutorialManager.FingerType.Touch);
	}

	private void OnInstrumentActived(Instrument2D arg0)
	{
		// The cast gives null for any other instrument, so only a ShowerInstrument finishes this
		// step.
		if (arg0 as ShowerInstrument != null)
		{
			StateComplete();
		}
	}

	public override void StateComplete()
	{
		if (ShowerGameController.runtime)
		{
			ShowerGameController.runtime.OnInstumentAction.RemoveListener(OnInstrumentActived);
		}

		tutorial.DeselectButton();
		base.StateComplete();
	}

	public override void SkipTutorial()
	{
		if (ShowerGameController.runtime)
		{
			ShowerGameController.runtime.OnInstumentAction.RemoveListener(OnInstrumentActived);
		}

		tutorial.SetTutorialComplete(TutorialGroupType.Shower);
		// Besides completing the Shower group, skipping flags T_20_2 and T_20_5 as done in the
		// profile.
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_2] = true;
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_5] = true;
		base.SkipTutorial();
	}
}
