/*
 * Tutorial step T_5 that points the player at the Toilet button of the happiness panel. Activate
 * looks up the panel, the main UI raycaster and the button by scene path, and runs the
 * OnTackingEnded cleanup and returns if one of them is null. StateComplete then either restores
 * the UI at once or starts the toilet behaviour and waits for it to end or for tracking to be
 * lost. OnTackingEnded is the shared cleanup for all those exits. SkipTutorial marks the button
 * group done and sets the happiness values without playing the behaviour.
 */
using UnityEngine;
using WelmeTix;

public class TutorialState5 : TutorialState
{
    // toilet
    PanelAnimationUI HappinesPanel = null;

    /// <summary>
    /// Raycaster of the main UI, switched off while the step runs and switched back on by the
    /// cleanup paths.
    /// </summary>
    UnityEngine.UI.GraphicRaycaster hideObject = null;

    public TutorialState5() : base()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);

        this.TutorialType = TutorialStateType.T_5;

        this.tutorial.SetActiveBackground(true);
        this.tutorial.SetActiveButton(false);

        this.HappinesPanel = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel").GetComponent<PanelAnimationUI>();
        if (this.HappinesPanel == null)
        {
            OnTackingEnded();
            return;
        }

        this.HappinesPanel.ShowAndFixed();
        // Stops the pinned panel from blocking raycasts while it is held open.
        this.HappinesPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        this.hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
        if (this.hideObject == null)
        {
            OnTackingEnded();
            return;
        }
        this.hideObject.enabled = false;

        GameObject TutorialButton = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel/Toilet");
        if (TutorialButton == null)
        {
            OnTackingEnded();
            return;
        }
        TutorialButton.SetActive(true);
        this.tutorial.SelectButton(TutorialButton.transform, TutorialButton.GetComponent<UnityEngine.UI.Button>());
        this.tutorial.ShowFinger(TutorialButton.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);

        SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog();
    }

    /// <summary>
    /// Calls base.StateComplete rather than this class's override, so skipping never starts the
    /// toilet behaviour or its subscriptions. Each field is null-checked because Activate may have
    /// stopped early.
    /// </summary>
    public override void SkipTutorial()
    {
        if (this.HappinesPanel != null)
        {
            this.HappinesPanel.Hide();
        }
        this.tutorial.DeselectButton();
        this.tutorial.SetTutorialComplete(TutorialGroupType.MainButtons);

        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1.0f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Toilet, 0.5f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Play, 0.25f);
        SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, 0.25f);

        ExperienceManager.Instance.OpenCompleteCurrentLevel();

        this.HappinesPanel = null;
        if (this.hideObject != null)
        {
            this.hideObject.enabled = true;
        }
        this.hideObject = null;
        base.StateComplete();
    }

    /// <summary>
    /// Leaves the main raycaster off while the animal behaviour plays. It is re-enabled only
    /// through OnTackingEnded.
    /// </summary>
    public override void StateComplete()
    {
        this.tutorial.DeselectButton();
		if (this.hideObject != null)
		{
			this.hideObject.enabled = false;
		}
		base.StateComplete();

        // ForcePlaceDog is tried only when tracking is off. If that placement also fails, the
        // panel is hidden, input is restored and the step ends without the behaviour.
        if (!SingletonManual<MainManager>.Instance.ARController.IsTrackingNow && !SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog())
        {
            this.HappinesPanel.Hide();
            this.hideObject.enabled = true;
            OnTackingEnded();
            return;
        }

        // tutorial animal behaviour
        SingletonManual<MainManager>.Instance.ARController.EventTrackingObjectLost += this.OnTackingEnded;

        // The panel was pinned open in Activate and is hidden before the animal acts.
        if (this.HappinesPanel != null)
        {
            this.HappinesPanel.Hide();
        }
        // Subscribed before the behaviour starts, so its end event reaches EndTutorial.
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += this.EndTutorial;
        SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.HappinesToilet);
    }

    /// <summary>
    /// Cleanup reached from a lost tracking object, the end of the toilet behaviour, or a failed
    /// lookup in Activate. It detaches both handlers, restores the raycaster, shows the panel again
    /// and clears the fields.
    /// </summary>
    void OnTackingEnded()
    {
        SingletonManual<MainManager>.Instance.ARController.EventTrackingObjectLost -= this.OnTackingEnded;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= this.EndTutorial;
        if (this.hideObject != null)
        {
            this.hideObject.enabled = true;
        }
        this.hideObject = null;
        if (this.HappinesPanel != null)
        {
            this.HappinesPanel.ShowAndFixed();
        }
        this.HappinesPanel = null;
    }

    /// <summary>
    /// EventBehaviourEnded fires for any behaviour, and only the toilet behaviour ends this step.
    /// </summary>
    void EndTutorial(AnimalBehaviourType animalBehaviourType)
    {
        if (animalBehaviourType != AnimalBehaviourType.HappinesToilet)
        {
            return;
        }
        OnTackingEnded();
    }
}
