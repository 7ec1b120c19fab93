using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShooter : MonoBehaviour {
	#region Fields
	[SerializeField]
	private UniShare m_uniShare;

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private SoundObject m_soundObject;
	#endregion

	#region Methods
	protected void Awake() {
		m_button.onClick.AddListener(OnButtonClicked);
	}
	protected void OnDestroy() {
		m_button.onClick.RemoveListener(OnButtonClicked);
	}
	protected void Reset() {
		m_uniShare = null;
		m_button = null;
		m_soundObject = null;
	}

	private void OnButtonClicked() {
		// Ignored while a video records or a tutorial shows, so the shot neither lands in a
		// recording nor captures the tutorial overlay.
		if (VideoMaker.IsRecording || TutorialManager.IsTutorialShowNow) {
			return;
		}
		StartCoroutine(TakeScreenshot());
	}

	private IEnumerator TakeScreenshot() {
		// Waits for the end of the frame so the screenshot holds the fully rendered frame, and the
		// sound plays just before the capture.
		yield return new WaitForEndOfFrame();
		m_soundObject.PlaySound(AudioSoundType.SoundEffects2DType.Menu.Screenshot);
		m_uniShare.TakeScreenshot();
	}
	#endregion
}
