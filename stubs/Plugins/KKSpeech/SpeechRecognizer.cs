// Stand-in for the KKSpeech speech-recognition plugin: always available and authorised; while recording, the text a
// test fed with SpeechRecognizer.FeedText is delivered by the listeners in the frame loop (partial, then final result).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace KKSpeech
{
	public enum AuthorizationStatus { Authorized, Denied, NotDetermined, Restricted }

	public static class SpeechRecognizer
	{
		private static readonly Queue<string> s_fed = new Queue<string>();
		private static bool s_isRecording;
		internal static readonly List<SpeechRecognizerListener> Listeners = new List<SpeechRecognizerListener>();

		/// <summary>Test-facing: the next recognised phrase (delivered while recording).</summary>
		public static void FeedText(string text) { s_fed.Enqueue(text); }

		public static bool ExistsOnDevice() { return true; }
		public static AuthorizationStatus GetAuthorizationStatus() { return AuthorizationStatus.Authorized; }
		public static bool IsRecording() { return s_isRecording; }

		public static void RequestAccess()
		{
			// Access is granted at once in this stub, with no OS dialog, and each listener hears
			// Authorized synchronously.
			foreach (SpeechRecognizerListener listener in Listeners.ToArray())
			{
				listener.onAuthorizationStatusFetched.Invoke(AuthorizationStatus.Authorized);
			}
		}

		/// <summary>
		/// The flag is ignored. Each fed phrase comes as a partial result, then recording stops and
		/// the same text comes as the final result.
		/// </summary>
		public static void StartRecording(bool shouldCollectPartialResults) { s_isRecording = true; }
		public static void StopIfRecording() { s_isRecording = false; }

		internal static bool TryTakeFed(out string text)
		{
			text = null;
			if (!s_isRecording || s_fed.Count == 0)
			{
				return false;
			}
			text = s_fed.Dequeue();
			return true;
		}
	}

	public class SpeechRecognizerListener : MonoBehaviour
	{
		[Serializable] public class AuthorizationCallback : UnityEvent<AuthorizationStatus> { }
		[Serializable] public class AvailabilityCallback : UnityEvent<bool> { }
		[Serializable] public class TextCallback : UnityEvent<string> { }

		public AuthorizationCallback onAuthorizationStatusFetched = new AuthorizationCallback();
		public AvailabilityCallback onAvailabilityChanged = new AvailabilityCallback();
		public TextCallback onErrorDuringRecording = new TextCallback();
		public TextCallback onErrorOnStartRecording = new TextCallback();
		public TextCallback onFinalResults = new TextCallback();
		public TextCallback onPartialResults = new TextCallback();
		public UnityEvent onEndOfSpeech = new UnityEvent();

		private void Awake() { SpeechRecognizer.Listeners.Add(this); }
		private void OnDestroy() { SpeechRecognizer.Listeners.Remove(this); }

		private void Update()
		{
			string text;
			if (SpeechRecognizer.TryTakeFed(out text))
			{
				onPartialResults.Invoke(text);
				SpeechRecognizer.StopIfRecording();
				onFinalResults.Invoke(text);
			}
		}
	}
}
