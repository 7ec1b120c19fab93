/*
 * Shows the player's scratch progress on a slider that appears only while the value is noticeably
 * above zero. It subscribes to the AnimalManager event in Awake and unsubscribes in OnDestroy. On
 * each enable it hides the slider until a new value arrives.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class ScratchTummyIndicator : MonoBehaviour {
	#region Fields
	[SerializeField]
	private Slider m_slider;
	#endregion

	#region Methods
	protected void Awake() {
		AnimalManager animalManager = SingletonManual<MainManager>.Instance.AnimalManager;
		animalManager.EventPlayerScratchValueChanged += OnFillValueChanged;
	}
	protected void OnEnable() {
		m_slider.gameObject.SetActive(false);
	}
	protected void OnDestroy() {
		AnimalManager animalManager = SingletonManual<MainManager>.Instance.AnimalManager;
		animalManager.EventPlayerScratchValueChanged -= OnFillValueChanged;
	}
	protected void Reset() {
		m_slider = null;
	}

	private void OnFillValueChanged(float newValue) {
		newValue = Mathf.Clamp01(newValue);
		m_slider.value = newValue;
		// Values are clamped first, so 1.4 shows a full slider, while 0.005 or any negative value
		// hides it.
		if (newValue < 0.01f) {
			m_slider.gameObject.SetActive(false);
		}
		else if (!m_slider.gameObject.activeSelf) {
			m_slider.gameObject.SetActive(true);
		}
	}
	#endregion
}
