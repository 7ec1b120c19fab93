/*
 * Drives a microphone button that runs speech recognition and reports lowercased results through
 * its events. A click first passes an audio permission check, then a speech permission check, then
 * the optional AdditionalValidator, then an internet check, and finally the recognizer's
 * authorization before StartRecording. When authorization is missing, access is requested and the
 * flow resumes from OnAuthedStatusChanged. Controller callbacks and the UIMicroSpin timeout end a
 * session through DisableRecognition, and m_isRecognizeAny decides whether that end counts as a
 * failure. Awake must run before any public member that touches the controller.
 */
using System;
using System.Diagnostics;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class AnimalSpeechRecognizer : MonoBehaviour {
	#region Events
	public event Action EventRecognitionStarted;
	public event Action<string> EventPartRecognized, EventWordRecognized;
	public event Action EventWordRecognizeFailed;
	public event Action EventCancelRecognizer;
	#endregion

	#region Fields
	[SerializeField]
	private Button m_microButton;

	[SerializeField]
	private Image m_microIcon;

	[SerializeField]
	private UIMicroSpin m_spin;

	[SerializeField]
	private KKSpeech.SpeechRecognizerListener m_speachListener;

	private ISpeechRecognizerController m_controller;

	// флаг процесса отложенного запуска записи звука, так же нужен для перезапуска процесса после получения нового AuthorizationStatus
	private bool m_isTryingToRecord;

	/// <summary>
	/// Set once any partial or final result arrives in the current session and cleared by
	/// StartRecording. If it is still false when a session ends, EventWordRecognizeFailed is
	/// raised.
	/// </summary>
	private bool m_isRecognizeAny;

	// was interactable by code. Not fot checking real interactable
	private bool m_isInteractable;
	#endregion

	#region Properties
	// access to pass as arguments
	public Button Button {
		get { return m_microButton; }
	}
	/// <summary>
	/// Only this setter writes m_isInteractable. CheckAuthed and the authorization and availability
	/// callbacks change the button directly, so the getter can differ from the button's real state.
	/// </summary>
	public bool IsInteractable {
		get { return m_isInteractable; }
		set {
			m_isInteractable = value;
			m_microButton.interactable = value;
		}
	}
	public bool SpeachIsInteractable {
		get { return IsInteractable && m_controller.IsAuthed; }
	}

	public Func<bool> AdditionalValidator {
		get;
		set;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Does nothing when no session is recording, so a second stop raises no second failure. A
	/// session that produced partial results stops without a failure event.
	/// </summary>
	public void StopRecognizing() {
		if (!m_controller.IsRecording) {
			return;
		}
		DisableRecognition();
		if (!m_isRecognizeAny) {
			EventWordRecognizeFailed.SafeInvoke();
		}
	}

	protected void Awake() {
		m_controller = new SpeechRecognizerController(m_speachListener);
		m_controller.EventAvailabilityChanged += OnAvailabilityChanged;
		m_controller.EventAuthorizationStatusFetched += OnAuthedStatusChanged;
		m_controller.EventPartialResult += OnPartialResult;
		m_controller.EventFinalResult += OnFinalResult;
		m_controller.EventEndOfSpeech += OnEndOfSpeech;
		m_controller.EventErrorOccured += OnErrorOccured;

		m_microButton.onClick.AddListener(OnMicroButtonClicked);
		m_spin.EventFilled += OnSpinFilled;
		m_spin.EventTimeOut += OnTimeOut;
	}
	protected void OnDestroy() {
		m_spin.EventTimeOut -= OnTimeOut;
		m_spin.EventFilled -= OnSpinFilled;

		m_microButton.onClick.RemoveListener(OnMicroButtonClicked);

		m_controller.EventErrorOccured -= OnErrorOccured;
		m_controller.EventEndOfSpeech -= OnEndOfSpeech;
		m_controller.EventFinalResult -= OnFinalResult;
		m_controller.EventPartialResult -= OnPartialResult;
		m_controller.EventAuthorizationStatusFetched -= OnAuthedStatusChanged;
		m_controller.EventAvailabilityChanged -= OnAvailabilityChanged;
		m_controller = null;
	}
	protected void Reset() {
		m_speachListener = null;
		m_microButton = null;
		m_microIcon = null;
		m_spin = null;
	}

	[Conditional("DEBUG_ANIMAL_SPEACH_RECOGNIZER")]
	private void Log(string msg) {
	}

	// start recording know speech
	private bool CheckAuthed() {
		// When not authorized, it returns false and parks the request: the button stays disabled
		// until OnAuthedStatusChanged re-enables it and, if m_isTryingToRecord is still set,
		// restarts the flow.
		if (!m_controller.IsAuthed) {
			m_isTryingToRecord = true;
			m_microButton.interactable = false;
			m_controller.RequestAccess();
			return false;
		}
		return true;
	}
	private void StartRecording() {
		EventRecognitionStarted.SafeInvoke();
		// Cleared before recording starts so that results from an earlier session cannot suppress
		// this session's failure event.
		m_isRecognizeAny = false;
		m_controller.StartRecording();
		m_spin.IsEnable = true;
	}
	private void StopRecording() {
		if (m_controller.IsRecording) {
			StopRecognizing();
		}
		m_isTryingToRecord = false;
	}
	/// <summary>
	/// Every end of a session raises EventCancelRecognizer, including one that ends with a
	/// successful final result.
	/// </summary>
	private void DisableRecognition() {
		m_microIcon.color = Color.white;
		m_controller.StopRecording();
		m_spin.IsEnable = false;
		EventCancelRecognizer.SafeInvoke();
	}
	#endregion

	#region Game events
	private void OnMicroButtonClicked() {
		// остановить запись, если уже идет запись
		if (m_controller.IsRecording) {
			StopRecognizing();
			return;
		}
		PermissionManager permissionManager = Singleton<PermissionManager>.Instance;
		permissionManager.CheckAudio(OnAudioPermissionChecked);
	}

	private void OnAudioPermissionChecked(bool isGranted) {
		if (!isGranted) {
			// alert was shown by permission manager
			return;
		}
		PermissionManager permissionManager = Singleton<PermissionManager>.Instance;
		permissionManager.CheckSpeech(OnSpeechPermissionChecked);
	}
	private void OnSpeechPermissionChecked(bool isGranted) {
		if (!isGranted) {
			// alert was shown by permission manager
			return;
		}
		if (AdditionalValidator != null) {
			bool answer = AdditionalValidator();
			if (!answer) {
				return;
			}
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.InternetNotReachable, (System.Action)null, null);
			return;
		}
		
		OnValidationComplete();
	}

	/// <summary>
	/// Permissions and validation complete through callbacks, so IsRecording is checked again here.
	/// If a session is already active it is stopped instead of a second one being started.
	/// </summary>
	private void OnValidationComplete() {
		if (!CheckAuthed()) {
			return;
		}
		if (m_controller.IsRecording) {
			StopRecording();
		}
		else {
			StartRecording();
		}
	}

	private void OnAuthedStatusChanged(bool isAuthed) {
		m_microIcon.color = Color.white;
		m_microButton.interactable = true;
		// продолжить работу после обработки события изменения статуса доступа к записи
		if (isAuthed && m_isTryingToRecord) {
			OnValidationComplete();
			m_isTryingToRecord = false;
		}
	}
	private void OnAvailabilityChanged(bool isAvailable) {
		m_microIcon.color = Color.white;
		m_microButton.interactable = true;
	}

	/// <summary>
	/// Partial results mark the session as recognized but do not stop it.
	/// </summary>
	private void OnPartialResult(string result) {
		m_isRecognizeAny = true;
		result = result.ToLower();
		EventPartRecognized.SafeInvoke(result);
	}
	private void OnFinalResult(string result) {
		// Recording is stopped and EventCancelRecognizer raised before listeners receive
		// EventWordRecognized.
		DisableRecognition();
		m_isRecognizeAny = true;
		result = result.ToLower();
		EventWordRecognized.SafeInvoke(result);
	}

	private void OnEndOfSpeech() {
		// After any partial result, the end of speech is ignored. The session continues until a
		// final result, an error or the spin timeout.
		if (m_isRecognizeAny) {
			return;
		}
		DisableRecognition();
		EventWordRecognizeFailed.SafeInvoke();
	}
	private void OnErrorOccured(string error) {
		DisableRecognition();
		EventWordRecognizeFailed.SafeInvoke();
	}

	// animation filled
	private void OnSpinFilled() {
		m_spin.SwitchState();
	}

	// 3 letters no recognized
	private void OnTimeOut() {
		// Through StopRecording, a timeout with no partial result raises EventWordRecognizeFailed
		// and also clears m_isTryingToRecord.
		StopRecording();
	}
	#endregion
}
