/*
 * Waits for the player to move the dog image. It shows a Reposition finger and completes on the
 * first OnPositionChanged event from the DogImageController on TutorialManager.TutorialTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState17_1 : TutorialState
{
	DogImageController dogImageController;
	public TutorialState17_1() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_17_1;

		tutorial.SetActiveBackground(false);
		tutorial.SetActiveButton(false);

		tutorial.ShowFinger(Vector2.zero, TutorialManager.FingerType.Reposition);

		dogImageController = TutorialManager.TutorialTarget.GetComponent<DogImageController>();
		// StateComplete is the handler itself and unsubscribes on its first run, so later moves do
		// not complete the state again.
		dogImageController.OnPositionChanged += StateComplete;
	}

	public override void SkipTutorial()
	{
		dogImageController.OnPositionChanged -= StateComplete;
		tutorial.DeselectButton();
		// Skipping marks the whole Selfie group done and then finishes through base.StateComplete
		// rather than base.SkipTutorial.
		tutorial.SetTutorialComplete(TutorialGroupType.Selfie);

		base.StateComplete();
	}

	public override void StateComplete()
	{
		dogImageController.OnPositionChanged -= StateComplete;
		tutorial.DeselectButton();
		base.StateComplete();
	}
}
