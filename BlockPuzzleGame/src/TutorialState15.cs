/*
 * Re-enables the main UI raycaster, opens and holds the EntertainmentPanel, and highlights its
 * Agility entry, whose click completes the step. Any setup exception, such as a null result from
 * GameObject.Find, ends the step through EndTutorial, closing the manager without setting the flag
 * or sending analytics.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class TutorialState15 : TutorialState
{
    private PanelAnimationUI Menu;

    public TutorialState15()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        try
        {
            base.Activate(tutorialManager);
            GameObject.Find("/MainGameUI").GetComponent<GraphicRaycaster>().enabled = true;
            TutorialType = TutorialStateType.T_15;
            tutorial.SetActiveBackground(true);
            tutorial.SetActiveButton(false);
            Menu = GameObject.Find("/MainGameUI/LeftPanel/EntertainmentPanel").GetComponent<PanelAnimationUI>();
            Menu.ShowAndFixed();
            // Stops clicks on the panel's remaining children. Agility is moved out of the panel by
            // SelectButton on the next lines.
            Menu.GetComponent<CanvasGroup>().blocksRaycasts = false;
            var target = GameObject.Find("/MainGameUI/LeftPanel/EntertainmentPanel/Agility");
            tutorial.SelectButton(target.transform, target.GetComponent<Button>());
            tutorial.ShowFinger(target.transform.localPosition + new Vector3(120f, -100f), TutorialManager.FingerType.Touch);
        }
        catch (Exception)
        {
            EndTutorial();
        }
    }

    /// <summary>
    /// Also reached from the base SkipTutorial, since this step does not override it.
    /// </summary>
    public override void StateComplete()
    {
        Menu.Hide();
        Menu = null;
        tutorial.DeselectButton();
        base.StateComplete();
    }
}
