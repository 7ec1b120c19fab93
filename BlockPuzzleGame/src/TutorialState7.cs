/*
 * Tutorial step T_7 that points the player at the Sleep button of the happiness panel. Unlike the
 * toilet and play steps it keeps the panel's raycast blocking and waits for no animal behaviour.
 * StateComplete restores the UI at once, clears the animal's current behaviour, completes the
 * current experience level and sets Sleep to full. SkipTutorial also marks the button group done
 * and sets all four happiness values. Both paths hide the panel, re-enable the main raycaster and
 * clear the fields before handing over to base.StateComplete.
 */
using UnityEngine;

public class TutorialState7 : TutorialState
{
    UnityEngine.UI.GraphicRaycaster hideObject = null;
    PanelAnimationUI HappinesPanel = null;

    public TutorialState7() : base()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);

        this.TutorialType = TutorialStateType.T_7;

        this.tutorial.SetActiveBackground(true);
        this.tutorial.SetActiveButton(false);

        // Pinned open here and hidden again on both exit paths.
        this.HappinesPanel = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel").GetComponent<PanelAnimationUI>();
        this.HappinesPanel.ShowAndFixed();

        // Switched off for the step and back on before handing over to the base class.
        this.hideObject = GameObject.Find("/MainGameUI").GetComponent<UnityEngine.UI.GraphicRaycaster>();
        this.hideObject.enabled = false;

        GameObject TutorialButton = GameObject.Find("/MainGameUI/DownPanel/HappinesPanel/Sleep");
        TutorialButton.SetActive(true);
        this.tutorial.SelectButton(TutorialButton.transform, TutorialButton.GetComponent<UnityEngine.UI.Button>());
        // This finger offset differs from the one used for the Toilet and Play buttons.
        this.tutorial.ShowFinger(TutorialButton.transform.localPosition + new Vector3(70f, -150f), TutorialManager.FingerType.Touch);

        WelmeTix.SingletonManual<MainManager>.Instance.ARController.CameraController.ForcePlaceDog();
    }

    public override void SkipTutorial()
    {
        this.tutorial.DeselectButton();
        this.tutorial.SetTutorialComplete(TutorialGroupType.MainButtons);

        WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1.0f);
        WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Toilet, 0.5f);
        WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Play, 0.25f);
        WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, 0.25f);

        WelmeTix.Singleton<ExperienceManager>.Instance.OpenCompleteCurrentLevel();

        this.HappinesPanel.Hide();
        this.HappinesPanel = null;
        this.hideObject.enabled = true;
        this.hideObject = null;
        base.StateComplete();
    }

    public override void StateComplete()
    {
        this.tutorial.DeselectButton();
        this.HappinesPanel.Hide();
        this.HappinesPanel = null;
        this.hideObject.enabled = true;
        this.hideObject = null;

        // Clears whatever behaviour the animal was running before the level completes.
        WelmeTix.SingletonManual<MainManager>.Instance.PlayerAnimal.CurrentBehaviour = null;
        WelmeTix.Singleton<ExperienceManager>.Instance.OpenCompleteCurrentLevel();

        // Only Sleep is set here, while skipping also sets Toilet, Play and Feed.
        WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1.0f);
        base.StateComplete();
    }
}
