/*
 * Runs tutorial step T_17. It opens the photo panel, keeps it open and points the finger at its
 * Selfie button. Any scene lookup that throws ends the whole tutorial instead of leaving the step
 * half set up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState17 : TutorialState
{
	PanelAnimationUI Menu;
	public TutorialState17() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		try
		{
			base.Activate(tutorialManager);
			GameObject mainUi = GameObject.Find("/MainGameUI");
			// Turns main UI clicks back on, since TutorialState3 and TutorialState4 switch them
			// off.
			mainUi.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;

			TutorialType = TutorialStateType.T_17;

			tutorial.SetActiveBackground(true);
			tutorial.SetActiveButton(false);

			Menu = GameObject.Find("/MainGameUI/RightPanel/PhotoPanel").GetComponent<PanelAnimationUI>();
			Menu.ShowAndFixed();
			// The panel stays pinned open, but its CanvasGroup no longer blocks raycasts.
			Menu.GetComponent<CanvasGroup>().blocksRaycasts = false;


			GameObject buttonObject = GameObject.Find("/MainGameUI/RightPanel/PhotoPanel/Selfie");
			tutorial.SelectButton(buttonObject.transform, buttonObject.GetComponent<Button>());
			tutorial.ShowFinger(buttonObject.transform.localPosition + new Vector3(120, -100), TutorialManager.FingerType.Touch);
		}
		catch (Exception)
		{
			EndTutorial();
		}
	}

	public override void StateComplete()
	{
		// Menu is only assigned by an Activate that reached the lookup, and it is released here
		// after hiding.
		Menu.Hide();
		Menu = null;
		tutorial.DeselectButton();
		base.StateComplete();
	}
}
