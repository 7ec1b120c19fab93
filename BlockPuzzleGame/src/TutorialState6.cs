/*
 * Tutorial step T_6 that points the player at the Play button of the happiness panel, built like
 * the toilet step but without null checks on its scene lookups. StateComplete hides the happiness
 * panel and the PlayPanel, then either restores input at once when tracking is off and placing the
 * dog fails, or runs the frisbee play animation and waits for the play behaviour to end or
 * tracking to be lost. OnTackingEnded re-enables the main raycaster, shows the happiness panel
 * again and clears both fields. SkipTutorial marks the button group done and sets the happiness
 * values directly.
 */
using UnityEngine;
using WelmeTix;

public class TutorialState6 : TutorialState
{
    /// <summary>
    /// Happiness panel found in Activate and cleared by OnTackingEnded or SkipTutorial, so it is
    /// null outside an active step.
    /// </summary>
    PanelAnimationUI HappinesPanel = null;

    UnityEngine.UI.GraphicRaycaster hideObject = null;

    public TutorialState6() : base()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);

        this.TutorialType = TutorialStateType.T_6;

        this.tutorial.SetActiveBackground(true);
        this.tutorial.SetActiveButton(false);

        this.HappinesPanel = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel").GetComponent<PanelAnimationUI>();
        this.HappinesPanel.ShowAndFixed();
        // Keeps the pinned panel from blocking raycasts.
        this.HappinesPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        this.hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
        this.hideObject.enabled = false;

        GameObject TutorialButton = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel/Play");
        TutorialButton.SetActive(true);
        this.tutorial.SelectButton(TutorialButton.transform, TutorialButton.GetComponent<UnityEngine.UI.Button>());
        // The finger is drawn at an offset from the Play button's local position.
        this.tutorial.ShowFinger(TutorialButton.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);

        SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog();
    }

    public override void SkipTutorial()
    {
        this.HappinesPanel.Hide();
        this.tutorial.DeselectButton();
        this.tutorial.SetTutorialComplete(TutorialGroupType.MainButtons);

        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1.0f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Toilet, 0.5f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Play, 0.25f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, 0.25f);

        ExperienceManager.Instance.OpenCompleteCurrentLevel();

        this.HappinesPanel = null;
        this.hideObject.enabled = true;
        this.hideObject = null;
        base.StateComplete();
    }

    /// <summary>
    /// The main raycaster stays disabled while the play animation runs.
    /// </summary>
    public override void StateComplete()
    {
        this.tutorial.DeselectButton();
        this.hideObject.enabled = false;
        base.StateComplete();

        // The placement call runs only when tracking is off, and both must fail before the early
        // exit.
        if (!SingletonManual<MainManager>.Instance.ARController.IsTrackingNow && !SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog())
        {
            // fast hide panels
            GameObject.Find("/MainGameUI/DownPanel/PlayPanel").GetComponent<PanelAnimationUI>().Hide();
            this.HappinesPanel.Hide();

            this.hideObject.enabled = true;
            OnTackingEnded();
            return;
        }

        // tutorial animal behaviour
        SingletonManual<MainManager>.Instance.ARController.EventTrackingObjectLost += this.OnTackingEnded;

        // wait hide panel
        this.HappinesPanel.Hide();
        GameObject.Find("/MainGameUI/DownPanel/PlayPanel").GetComponent<PanelAnimationUI>().Hide();

        // Subscribed before the animation starts so its end is not missed.
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += this.EndTutorial;

        // Runs the play animation with a frisbee directly on the player's play behaviour object,
        // not through StartNewBehaviour as the toilet step does.
        AnimalBehaviourPlay playBehaviour = SingletonManual<MainManager>.Instance.AnimalManager.GetPlayerBehaviour<AnimalBehaviourPlay>(AnimalBehaviourType.HappinesPlay);
        playBehaviour.RunPlayAnimation(ToyType.Frisbee);
    }

    /// <summary>
    /// Shared cleanup for lost tracking and for the end of play. It assumes both fields are still
    /// set and sets them to null afterward.
    /// </summary>
    void OnTackingEnded()
    {
        SingletonManual<MainManager>.Instance.ARController.EventTrackingObjectLost -= this.OnTackingEnded;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= this.EndTutorial;
        this.hideObject.enabled = true;
        this.hideObject = null;
        this.HappinesPanel.ShowAndFixed();
        this.HappinesPanel = null;
    }

    /// <summary>
    /// Only the end of HappinesPlay finishes this step.
    /// </summary>
    void EndTutorial(AnimalBehaviourType animalBehaviourType)
    {
        if (animalBehaviourType != AnimalBehaviourType.HappinesPlay)
        {
            return;
        }
        OnTackingEnded();
    }
}
