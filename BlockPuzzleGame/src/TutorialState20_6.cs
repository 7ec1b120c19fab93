/*
 * Shower step T_20_6. Under an invisible background it points at (208, -1050) and completes when
 * the shower game reports a TowelInstrument action. Unlike the earlier shower steps, its normal
 * completion also closes the Shower group, so finishing and skipping leave the same saved flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState20_6 : TutorialState
{
	public TutorialState20_6() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_20_6;

		tutorial.SetActiveBackground(true);
		tutorial.SetUnvisibleBackground(true);
		tutorial.SetActiveButton(false);
		tutorial.SetActiveInfo(false);

		if (ShowerGameController.runtime)
		{
			ShowerGameController.runtime.OnInstumentAction.AddListener(OnInstrumentActived);
		}

		tutorial.ShowFinger(new Vector3(208, -1050), TutorialManager.FingerType.Touch);
	}

	private void OnInstrumentActived(Instrument2D arg0)
	{
		// The cast gives null for any other instrument, so only a TowelInstrument finishes this
		// step.
		if (arg0 as TowelInstrument != null)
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
		// Completing this step marks the Shower group done and flags T_20_2 and T_20_5, exactly as
		// SkipTutorial does.
		tutorial.SetTutorialComplete(TutorialGroupType.Shower);
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_2] = true;
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_5] = true;
		base.StateComplete();
	}

	public override void SkipTutorial()
	{
		if (ShowerGameController.runtime)
		{
			ShowerGameController.runtime.OnInstumentAction.RemoveListener(OnInstrumentActived);
		}

		tutorial.SetTutorialComplete(TutorialGroupType.Shower);
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_2] = true;
		Profile.Instance.TutorialSettings[TutorialStateType.T_20_5] = true;
		base.SkipTutorial();
	}
}
