/*
 * Sends the player back to the previous scene through LoadManager when the button is clicked or
 * the Android back button is pressed. Both listeners are added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameHomeButton : MonoBehaviour 
{
	[SerializeField] private Button m_button;
	
	// Unity lifecycle

	protected void Awake()
	{
		m_button.onClick.AddListener(OnButtonClicked);
		AndroidBackButtonListener.Instance.AddListener(OnEscapeButtonPressed);
	}

	protected void OnDestroy()
	{
		AndroidBackButtonListener.Instance.PopListener(OnEscapeButtonPressed);
		m_button.onClick.RemoveListener(OnButtonClicked);
    }

	protected void Reset()
	{
		m_button = null;
	}
	
	// Handlers
	
	private void OnButtonClicked()
	{
        LoadManager.LoadLevelFromLoader(LoadManager.PreviousScene,30f);

    }

	private void OnEscapeButtonPressed()
	{
		OnButtonClicked();
	}
}
