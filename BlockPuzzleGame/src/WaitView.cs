/*
 * Raises EventTimeout every m_timeout seconds while enabled and restarts the countdown on each
 * enable. While enabled it also registers an empty back-button handler, so the Android back press
 * is trapped.
 */
using System;
using UnityEngine;

public class WaitView : MonoBehaviour {
	#region Events
	public event Action EventTimeout;
	#endregion
	
	#region Fields
	[SerializeField]
	private float m_timeout = 10f;

	private float m_timeleft;
	#endregion
	
	#region Methods
	protected void OnEnable() {
		m_timeleft = m_timeout;
		SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
	}
	protected void OnDisable() {
		SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
	}

	protected void Update() {
		m_timeleft -= Time.deltaTime;
		if (m_timeleft < 0) {
			EventTimeout.SafeInvoke();
			// Reset to the full timeout, dropping the overshoot. With 10 s and a frame ending at
			// -0.02 s, the next event comes about 10 s later.
			m_timeleft = m_timeout;
		}
	}
	protected void Reset() {
		m_timeout = 10f;
	}
	#endregion

	#region Game event
	// trap back button on android
	private void OnEscapeButtonPressed() {
	}
	#endregion
}
