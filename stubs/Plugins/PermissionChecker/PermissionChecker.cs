// Stand-in for the native OS-permission plugin: every permission is granted unless a test adds its name to
// PermissionChecker.Denied ("Camera", "Micro", "Photo", "SpeechRecognition", "Notification", "GeoLocation",
// "LocationSettings"); each Ask* raises its event with the answer on the next frame, as the OS dialog answers later.
using System;
using System.Collections;
using System.Collections.Generic;

public class PermissionChecker : SingletonGameObject<PermissionChecker>
{
	/// <summary>Test-facing: names of the permissions the user refuses.</summary>
	public static readonly HashSet<string> Denied = new HashSet<string>();

	/// <summary>How many times the game sent the user to the OS settings.</summary>
	public static int GoToSettingsCount;

	public event Action<bool> EventCameraPermissionGained;
	public event Action<bool> EventMicroPermissionGained;
	public event Action<bool> EventPhotoPermissionGained;
	public event Action<bool> EventSpeechRecognitionPermissionGained;
	public event Action<bool> EventNotificationPermissionGained;
	public event Action<bool> EventNotificationPermissionUndefined;
	public event Action<bool> EventLocationPermissionGained;
	public event Action<bool> EventLocationSettingsGained;

	private static bool Granted(string name) { return !Denied.Contains(name); }

	public bool IsCameraPermission { get { return Granted("Camera"); } }
	public bool IsCameraReaskWork { get { return false; } }
	public bool IsMicroPermission { get { return Granted("Micro"); } }
	public bool IsMicroReaskWork { get { return false; } }
	public bool IsPhotoPermission { get { return Granted("Photo"); } }
	public bool IsPhotoReaskWork { get { return false; } }
	public bool IsSpeechRecognitionPermission { get { return Granted("SpeechRecognition"); } }
	public bool IsSpeechRecognitionPermissionUndefined { get { return false; } }
	public bool IsGeoLocationPermission { get { return Granted("GeoLocation"); } }
	public bool IsGeoLocationPermissionUndefined { get { return false; } }
	public bool IsNotificationPermission { get { return Granted("Notification"); } }

	public void AskCameraPermission() { StartCoroutine(Answer(() => Raise(EventCameraPermissionGained, Granted("Camera")))); }
	public void AskMicroPermission() { StartCoroutine(Answer(() => Raise(EventMicroPermissionGained, Granted("Micro")))); }
	public void AskPhotoPermission() { StartCoroutine(Answer(() => Raise(EventPhotoPermissionGained, Granted("Photo")))); }
	public void AskSpeechRecognitionPermission() { StartCoroutine(Answer(() => Raise(EventSpeechRecognitionPermissionGained, Granted("SpeechRecognition")))); }
	public void AskNotificationPermissions() { StartCoroutine(Answer(() => Raise(EventNotificationPermissionGained, Granted("Notification")))); }
	public void AskGeoLocationPermission() { StartCoroutine(Answer(() => Raise(EventLocationPermissionGained, Granted("GeoLocation")))); }
	public void CheckLocationSettings() { Raise(EventLocationSettingsGained, Granted("LocationSettings")); }
	public void IsNotificationPermissionUndefined() { Raise(EventNotificationPermissionUndefined, false); }
	public void GoToSettings() { GoToSettingsCount++; }

	private static IEnumerator Answer(Action answer)
	{
		yield return null;
		answer();
	}

	private static void Raise(Action<bool> handler, bool value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}
}
