/*
 * Step T_21 shows the background with the tutorial's own button active and re-enables main UI
 * clicks. After completion, or when activation throws, it opens the UnpackingPanel window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState21 : TutorialState
{
	public TutorialState21() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		try
		{
			base.Activate(tutorialManager);
			UnlockRaycast();

			TutorialType = TutorialStateType.T_21;

			tutorial.SetActiveBackground(true);
			tutorial.SetActiveButton(true);
		}
		catch (Exception)
		{
			// On failure, clicks are restored and the next window is opened before the tutorial
			// ends, so the flow does not stall.
			UnlockRaycast();
			WindowController.runtime.ShowWindow(WindowName.UnpackingPanel);
			EndTutorial();
		}
	}

	private void UnlockRaycast()
	{
		UnityEngine.UI.GraphicRaycaster unityUIGR = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
		if (unityUIGR) {
			unityUIGR.enabled = true;
		}

	}

	public override void StateComplete()
	{
		tutorial.DeselectButton();
		base.StateComplete();
		// The window opens only after base.StateComplete has run.
		WindowController.runtime.ShowWindow(WindowName.UnpackingPanel);
	}
}
