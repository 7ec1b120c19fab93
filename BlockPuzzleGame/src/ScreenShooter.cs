/*
 * Takes a screenshot through UniShare when its button is clicked, unless a video is being recorded
 * or a tutorial is showing, and then credits daily photo quests. The capture runs in a coroutine
 * that waits for the end of the frame, plays the screenshot sound, captures, and then applies the
 * quests. Quest credit therefore follows the capture in the same step.
 */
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
		if (VideoMaker.IsRecording || TutorialManager.IsTutorialShowNow) {
			return;
		}
		StartCoroutine(TakeScreenshot());
	}

	private IEnumerator TakeScreenshot() {
		// Waiting for the end of the frame lets the capture run after the frame has been drawn.
		yield return new WaitForEndOfFrame();
		m_soundObject.PlaySound(AudioSoundType.SoundEffects2DType.Menu.Screenshot);
		m_uniShare.TakeScreenshot();
		ApplyPhotoQuest();
	}

	/// <summary>
	/// The shot counts for the daily photo quest of its place (room, AR room or selfie) and of what the
	/// pet is doing; only the current quest's type is taken.
	/// </summary>
	private void ApplyPhotoQuest() {
		var quests = WelmeTix.Singleton<DailyQuestManager>.Instance;
		switch (LoadManager.CurrentScene) {
			case SceneNames.MainGame: quests.ApplyQuestAction(QuestType.PhotoInMyRoom); break;
			case SceneNames.ARRoom: quests.ApplyQuestAction(QuestType.PhotoinAr); break;
			case SceneNames.Selfie: quests.ApplyQuestAction(QuestType.PhotoSelfie); break;
		}
		var animal = MainManager.Instance.PlayerAnimal;
		// The Unity bool check on animal also treats a destroyed animal as missing. Without a
		// behaviour, no behaviour quest is applied, though the scene quest has already counted.
		if (!animal || animal.CurrentBehaviour == null) {
			return;
		}
		switch (animal.CurrentBehaviour.BehaviourType) {
			case AnimalBehaviourType.Food:
			case AnimalBehaviourType.HappinesFeed: quests.ApplyQuestAction(QuestType.PhotoWhenEat); break;
			case AnimalBehaviourType.HappinesSleep: quests.ApplyQuestAction(QuestType.PhotoWhenSleep); break;
			case AnimalBehaviourType.ScratchTummy: quests.ApplyQuestAction(QuestType.PhotoWhenStratch); break;
			// A play shot counts twice: once for PhotoWhenPlay and once for the toy. The cast
			// expects the HappinesPlay behaviour to be an AnimalBehaviourPlay, and a toy type
			// other than the three listed adds nothing more.
			case AnimalBehaviourType.HappinesPlay:
				quests.ApplyQuestAction(QuestType.PhotoWhenPlay);
				switch (((AnimalBehaviourPlay)animal.CurrentBehaviour).GetToyType()) {
					case ToyType.Ball: quests.ApplyQuestAction(QuestType.PhotoWhenPlayBall); break;
					case ToyType.Bone: quests.ApplyQuestAction(QuestType.PhotoWhenPlayBone); break;
					case ToyType.Frisbee: quests.ApplyQuestAction(QuestType.PhotoWhenPlayFrisbee); break;
				}
				break;
		}
	}
	#endregion
}
