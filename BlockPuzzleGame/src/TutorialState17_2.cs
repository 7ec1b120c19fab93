/*
 * Waits for the player to rotate the dog image. It shows a Rotate finger and completes on the
 * first OnRotateChanged event from the DogImageController on TutorialManager.TutorialTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState17_2 : TutorialState
{
	DogImageController dogImageController;
	public TutorialState17_2() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_17_2;

		tutorial.SetActiveBackground(false);
		tutorial.SetActiveButton(false);

		tutorial.ShowFinger(Vector2.zero, TutorialManager.FingerType.Rotate);

		dogImageController = TutorialManager.TutorialTarget.GetComponent<DogImageController>();
		// StateComplete is the handler itself and unsubscribes on its first run, so further
		// rotations do nothing here.
		dogImageController.OnRotateChanged += StateComplete;
	}

	public override void SkipTutorial()
	{
		dogImageController.OnRotateChanged -= StateComplete;
		tutorial.DeselectButton();
		// Skipping marks the whole Selfie group done and then finishes through base.StateComplete
		// rather than base.SkipTutorial.
		tutorial.SetTutorialComplete(TutorialGroupType.Selfie);

		base.StateComplete();
	}

	public override void StateComplete()
	{
		dogImageController.OnRotateChanged -= StateComplete;
		tutorial.DeselectButton();
		base.StateComplete();
	}
}
