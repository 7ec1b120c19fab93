/*
 * Step T_22 points at the ARSwitcher button in the up panel while main UI clicks are off.
 * StateComplete turns the clicks back on, and skipping takes the same path. The text key depends
 * on the loaded scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState22 : TutorialState
{
	UnityEngine.UI.GraphicRaycaster hideObject;
	public TutorialState22() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		try
		{
			base.Activate(tutorialManager);
			GameObject mainUi = GameObject.Find("/MainGameUI");
			hideObject = mainUi.GetComponent<UnityEngine.UI.GraphicRaycaster>();
            if (!hideObject) {
                StateComplete();
            }
			hideObject.enabled = false;

			TutorialType = TutorialStateType.T_22;

			tutorial.SetActiveBackground(true);
			tutorial.SetActiveButton(false);

			GameObject buttonObject = GameObject.Find("/MainGameUI/UpPanel/ARSwitcher");
			tutorial.SelectButton(buttonObject.transform, buttonObject.GetComponent<Button>());
			tutorial.ShowFinger(buttonObject.transform.localPosition + new Vector3(120, -100), TutorialManager.FingerType.Touch);
		}
		catch (Exception)
		{
			EndTutorial();
		}
	}

    public override string GetTutorialTextKey()
    {
		// In the MainGame scene the base key is used; in any other scene the key is the name of
		// T_22_1.
		if (LoadManager.CurrentScene == SceneNames.MainGame)
		{
			return base.GetTutorialTextKey();
		}

		return TutorialStateType.T_22_1.ToString();
    }

    public override void SkipTutorial()
    {
		// Skipping restores the raycaster and deselects exactly as a normal completion does.
		StateComplete();
    }

    public override void StateComplete()
	{
		tutorial.DeselectButton();
		// The guard lets this run even if Activate never stored a raycaster. Clearing the field
		// leaves a second call with nothing to re-enable.
		if (hideObject)
		{
			hideObject.enabled = true;
		}
		hideObject = null;
		base.StateComplete();
	}
}
