/*
 * Teaches the slide gesture. It turns on slide touch input, shows a slide finger near the bottom
 * at (0, -500) and force-places the dog in AR. Main UI clicks stay off until StateComplete turns
 * them back on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState2 : TutorialState
{
	private UnityEngine.UI.GraphicRaycaster hideObject;
	public TutorialState2() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_2;

		tutorial.SetActiveBackground(false);
		tutorial.SetActiveButton(false);

		tutorial.SetTouchAction(true, TutorialManager.FingerType.Slide);
		tutorial.ShowFinger(new Vector2(0, -500), TutorialManager.FingerType.Slide);

		hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
		// This field is what StateComplete later turns back on.
		hideObject.enabled = false;

		MainManager.Instance.ARController.CameraController.ForcePlaceDog();
    }

    public override void StateComplete()
    {
		hideObject.enabled = true;
		base.StateComplete();
    }

    public override void SkipTutorial()
    {
		// Skipping marks the UseDogAR group complete before the base skip runs.
		tutorial.SetTutorialComplete(TutorialGroupType.UseDogAR);
		base.SkipTutorial();
    }
}
