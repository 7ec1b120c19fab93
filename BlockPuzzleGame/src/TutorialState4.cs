/*
 * Step T_4 opens the happiness panel, highlights its Feed button and turns main UI clicks off. On
 * completion it needs the dog placed in AR. If that fails, it hides the panels and restores
 * everything at once. Otherwise it starts the HappinesFeed behaviour and waits. OnTackingEnded,
 * run when tracking is lost or that behaviour ends, removes both handlers, turns clicks back on
 * and pins the happiness panel open again. Skipping sets the same preset happiness values as
 * TutorialState3.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using WelmeTix;

public class TutorialState4 : TutorialState
{
	/// <summary>
	/// Pinned open in Activate and released by SkipTutorial or OnTackingEnded.
	/// </summary>
	PanelAnimationUI HappinesPanel;
	UnityEngine.UI.GraphicRaycaster hideObject;
	public TutorialState4() : base()
	{

	}

	public override void Activate(TutorialManager tutorialManager)
	{
		base.Activate(tutorialManager);
		TutorialType = TutorialStateType.T_4;

		tutorial.SetActiveBackground(true);
		tutorial.SetActiveButton(false);

		HappinesPanel = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel").GetComponent<PanelAnimationUI>();
		HappinesPanel.ShowAndFixed();
		HappinesPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

		GameObject buttonObject = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel/Feed");
		tutorial.SelectButton(buttonObject.transform, buttonObject.GetComponent<Button>());
		tutorial.ShowFinger(buttonObject.transform.localPosition + new Vector3(120, -100), TutorialManager.FingerType.Touch);

		hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
		hideObject.enabled = false;

		MainManager.Instance.ARController.CameraController.ForcePlaceDog();
	}

	public override void SkipTutorial()
	{
		HappinesPanel.Hide();
		tutorial.DeselectButton();
		tutorial.SetTutorialComplete(TutorialGroupType.MainButtons);

		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Toilet, 0.5f);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Play, 0.25f);
		MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, 0.25f);
		ExperienceManager.Instance.OpenCompleteCurrentLevel();
		
		// Both fields are released here, so the skip path must not be followed by OnTackingEnded.
		HappinesPanel = null;
		hideObject.enabled = true;
		hideObject = null;

		base.StateComplete();
	}

	public override void StateComplete()
	{ 
		tutorial.DeselectButton();
		// Clicks stay off while the feed behaviour plays, and OnTackingEnded turns them back on.
		hideObject.enabled = false;
		base.StateComplete();

		if (!MainManager.Instance.ARController.IsTrackingNow)
        {
			// ForcePlaceDog is tried only when tracking is not running. A false result ends the
			// step here without starting the feed behaviour.
			if (!MainManager.Instance.ARController.CameraController.ForcePlaceDog())
			{
				GameObject.Find("/MainGameUI/DownPanel/FoodPanel").GetComponent<PanelAnimationUI>().Hide();
				HappinesPanel.Hide();
				hideObject.enabled = true;
				OnTackingEnded();
				return;
			}
        }

		// The handler is added after the early-return path, so that path leaves no handler
		// attached.
		MainManager.Instance.ARController.EventTrackingObjectLost += OnTackingEnded;

		HappinesPanel.Hide();
		GameObject.Find("/MainGameUI/DownPanel/FoodPanel").GetComponent<PanelAnimationUI>().Hide();
		// The handler is the private EndTutorial below, which reacts only when the HappinesFeed
		// behaviour ends.
		MainManager.Instance.PlayerAnimal.EventBehaviourEnded += EndTutorial;

		MainManager.Instance.PlayerAnimal.StartNewBehaviour( AnimalBehaviourType.HappinesFeed);
	}

	private void OnTackingEnded()
	{
		// Both handlers are removed, so whichever event fires first ends the wait and the other no
		// longer reaches this state.
		MainManager.Instance.ARController.EventTrackingObjectLost -= OnTackingEnded;
		MainManager.Instance.PlayerAnimal.EventBehaviourEnded -= EndTutorial;
		hideObject.enabled = true;
		hideObject = null;
		HappinesPanel.ShowAndFixed();
		HappinesPanel = null;
	}

	private void EndTutorial(AnimalBehaviourType animalBehaviourType)
    {
		// The end of any other behaviour leaves the wait in place.
		if (animalBehaviourType != AnimalBehaviourType.HappinesFeed) return;
		OnTackingEnded();
    }
}
