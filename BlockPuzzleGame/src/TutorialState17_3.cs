/*
 * Waits for the player to scale the dog image. It shows a Scale finger and completes on the first
 * OnScaleChanged event from the DogImageController on TutorialManager.TutorialTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState17_3 : TutorialState
{
	DogImageController dogImageController;
	public TutorialState17_3() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_17_3;

		tutorial.SetActiveBackground(false);
		tutorial.SetActiveButton(false);

		tutorial.ShowFinger(Vector2.zero, TutorialManager.FingerType.Scale);

		dogImageController = TutorialManager.TutorialTarget.GetComponent<DogImageController>();
		// StateComplete is the handler itself and unsubscribes on its first run, so further
		// scaling does nothing here.
		dogImageController.OnScaleChanged += StateComplete;
	}

	public override void SkipTutorial()
	{
		dogImageController.OnScaleChanged -= StateComplete;
		tutorial.DeselectButton();
		// Skipping marks the whole Selfie group done and then finishes through base.StateComplete
		// rather than base.SkipTutorial.
		tutorial.SetTutorialComplete(TutorialGroupType.Selfie);

		base.StateComplete();
	}

	public override void StateComplete()
	{
		dogImageController.OnScaleChanged -= StateComplete;
		tutorial.DeselectButton();
		base.StateComplete();
	}
}
