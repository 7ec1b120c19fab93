/*
 * Controls the minigames screen. The vertical scroll bar appears while the list scrolls and hides
 * 0.2 seconds after the last movement. The back button and HideWindow load the main scene.
 * SelectMiniGame is shared with SceneButton to block a second scene load.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGamesUI : MonoBehaviour
{
    public ScrollRect ScrollView;
    public GameObject VerticalScroll;
    public Image VerticalScrollImage;
    public static bool SelectMiniGame;

	// Use this for initialization
	protected void Start ()
    {
        // Static, so it is reset here on each visit to the screen.
        SelectMiniGame = false;
	    HideVerticalScroll();
	    ScrollView.onValueChanged.AddListener(ScrollValueChanged);

        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
	}

    protected void OnDestroy()
    {
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(
            OnEscapeButtonPressed);
    }

	private void ScrollValueChanged(Vector2 arg0)
	{
		// Restarting the delay on each scroll event keeps the bar visible while scrolling
		// continues.
		CancelInvoke("HideVerticalScroll");
		VerticalScroll.SetActive(true);
		VerticalScrollImage.enabled = true;
		Invoke("HideVerticalScroll", 0.2f);
	}

	public void HideVerticalScroll()
	{
		VerticalScroll.SetActive(false);
		VerticalScrollImage.enabled = false;
	}

	public void HideWindow()
	{
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 15f);
	}

    private void OnEscapeButtonPressed()
    {
        HideWindow();
    }
}
