using System;
using UnityEngine;

/// <summary>
/// The bool events carry the authorization result and device availability respectively.
/// </summary>
public interface ISpeechRecognizerController
{
	event Action<bool> EventAuthorizationStatusFetched;
	event Action<bool> EventAvailabilityChanged;
	event Action<string> EventErrorOccured;
	event Action<string> EventFinalResult;
	event Action<string> EventPartialResult;
	event Action EventEndOfSpeech;

	bool IsExistsOnDevice { get; }
	bool IsAuthed { get; }
	bool IsRecording { get; }

	/// <summary>
	/// Ask for Speech Recognizer permisions
	/// </summary>
	void RequestAccess();

	/// <summary>
	/// Listen speach and call corresponding events
	/// </summary>
	void StartRecording();

	/// <summary>
	/// Stop listen speech
	/// </summary>
	void StopRecording();
}
