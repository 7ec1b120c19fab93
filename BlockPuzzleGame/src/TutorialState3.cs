/*
 * Step T_3 highlights the MainHappines button. Completing it turns main UI clicks off, and
 * TutorialState4 keeps them off until its own wait ends. Skipping instead marks the MainButtons
 * group done, sets preset happiness values, completes the current experience level and turns
 * clicks back on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState3 : TutorialState
{
	private UnityEngine.UI.GraphicRaycaster hideObject;
	public TutorialState3() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_3;

		tutorial.SetActiveBackground(true);
		tutorial.SetActiveButton(false);

		GameObject buttonObject = GameObject.Find("/MainGameUI/DownPanel/MainHappines");
		tutorial.SelectButton(buttonObject.transform, buttonObject.GetComponent<Button>());
		tutorial.ShowFinger(buttonObject.transform.localPosition + new Vector3(120, -100), TutorialManager.FingerType.Touch);
	}

	public override void StateComplete()
	{
		tutorial.DeselectButton();
		// Clicks are turned off at completion, not at activation, so the highlighted button stays
		// usable during this step.
		hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
        if (hideObject)
        {
			hideObject.enabled = false;
		}
		
		base.StateComplete();
	}

	public override void SkipTutorial()
	{
		tutorial.SetTutorialComplete(TutorialGroupType.MainButtons);
		base.SkipTutorial();

		// These are the same four values TutorialState4 sets when skipped: Sleep 1, Toilet 0.5,
		// Play and Feed 0.25.
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Toilet, 0.5f);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Play, 0.25f);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, 0.25f);
		ExperienceManager.Instance.OpenCompleteCurrentLevel();
		// The field is only filled once StateComplete has run, so it may still need the lookup
		// here.
		if (!hideObject) {
			hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
		}
		if (hideObject)
        {
			hideObject.enabled = true;
		}

		hideObject = null;
    }
}
