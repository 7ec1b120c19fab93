/*
 * Turns the KKSpeech SpeechRecognizerListener's Unity events into plain C# events and forwards
 * commands and state queries to the static SpeechRecognizer. It keeps no state of its own:
 * IsAuthed, IsRecording and IsExistsOnDevice are read from the recognizer on every access.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using KKSpeech;
using Debug = UnityEngine.Debug;

public class SpeechRecognizerController : ISpeechRecognizerController {
	#region Events
	public event Action<bool> EventAuthorizationStatusFetched, EventAvailabilityChanged;
	public event Action<string> EventErrorOccured, EventFinalResult, EventPartialResult;
	public event Action EventEndOfSpeech;
	#endregion

	#region Constructor
	public SpeechRecognizerController(SpeechRecognizerListener listener) {
		listener.onAuthorizationStatusFetched.AddListener(OnAuthorizationStatusFetched);
		listener.onAvailabilityChanged.AddListener(OnAvailabilityChange);
		listener.onErrorDuringRecording.AddListener(OnError);
		// Errors during recording and errors on start both arrive as the same EventErrorOccured,
		// so subscribers cannot tell them apart.
		listener.onErrorOnStartRecording.AddListener(OnError);
		listener.onFinalResults.AddListener(OnFinalResult);
		listener.onPartialResults.AddListener(OnPartialResult);
		listener.onEndOfSpeech.AddListener(OnEndOfSpeech);
	}
	#endregion
	
	#region Properties
	public bool IsExistsOnDevice {
		get { return SpeechRecognizer.ExistsOnDevice(); }
	}
	/// <summary>
	/// The status is compared against Authorized on each read, so a grant made after RequestAccess
	/// shows up without any cached flag.
	/// </summary>
	public bool IsAuthed {
		get { return SpeechRecognizer.GetAuthorizationStatus() == AuthorizationStatus.Authorized; }
	}

	public bool IsRecording {
		get { return SpeechRecognizer.IsRecording(); }
	}
	#endregion
	
	#region Methods
	public void RequestAccess() {
		SpeechRecognizer.RequestAccess();
	}

	public void StartRecording() {
		SpeechRecognizer.StartRecording(true);
	}
	public void StopRecording() {
		SpeechRecognizer.StopIfRecording();
	}

	[System.Diagnostics.Conditional("DEBUG_SPEACH_RECOGNIZER_CONTROLLER")]
	private void Log(string msg) {
	}
	#endregion

	#region Game events
	/// <summary>
	/// Any status other than Authorized is reported as false.
	/// </summary>
	private void OnAuthorizationStatusFetched(AuthorizationStatus status) {
		switch (status) {
			case AuthorizationStatus.Authorized:
				EventAuthorizationStatusFetched.SafeInvoke(true);
				break;
			default:
				EventAuthorizationStatusFetched.SafeInvoke(false);
				break;
		}
	}
	private void OnAvailabilityChange(bool available) {
		EventAvailabilityChanged.SafeInvoke(available);
	}

	private void OnError(string error) {
		EventErrorOccured.SafeInvoke(error);
	}
	private void OnFinalResult(string result) {
		EventFinalResult.SafeInvoke(result);
	}
	private void OnPartialResult(string result) {
		EventPartialResult.SafeInvoke(result);
	}
	private void OnEndOfSpeech() {
		EventEndOfSpeech.SafeInvoke();
	}
	#endregion
}
