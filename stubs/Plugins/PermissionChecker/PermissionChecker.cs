// Stand-in for the native OS-permission plugin: every permission is granted unless a test adds its name to
// PermissionChecker.Denied ("Camera", "Micro", "Photo", "SpeechRecognition", "Notification", "GeoLocation",
// "LocationSettings") or to PermissionChecker.Undecided (not granted until asked); each Ask* raises its event with the
// answer on the next frame, as the OS dialog answers later.
using System;
using System.Collections;
using System.Collections.Generic;

public class PermissionChecker : SingletonGameObject<PermissionChecker>
{
	/// <summary>Test-facing: names of the permissions the user refuses.</summary>
	public static readonly HashSet<string> Denied = new HashSet<string>();

	/// <summary>Test-facing: names of the permissions the user has not been asked for yet (asking settles them).</summary>
	public static readonly HashSet<string> Undecided = new HashSet<string>();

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

	private static bool Granted(string name) { return !Denied.Contains(name) && !Undecided.Contains(name); }

	public bool IsCameraPermission { get { return Granted("Camera"); } }
	public bool IsCameraReaskWork { get { return false; } }
	public bool IsMicroPermission { get { return Granted("Micro"); } }
	public bool IsMicroReaskWork { get { return false; } }
	public bool IsPhotoPermission { get { return Granted("Photo"); } }
	public bool IsPhotoReaskWork { get { return false; } }
	public bool IsSpeechRecognitionPermission { get { return Granted("SpeechRecognition"); } }
	public bool IsSpeechRecognitionPermissionUndefined { get { return Undecided.Contains("SpeechRecognition"); } }
	public bool IsGeoLocationPermission { get { return Granted("GeoLocation"); } }
	public bool IsGeoLocationPermissionUndefined { get { return Undecided.Contains("GeoLocation"); } }
	public bool IsNotificationPermission { get { return Granted("Notification"); } }

	public void AskCameraPermission() { Ask("Camera", () => EventCameraPermissionGained); }
	public void AskMicroPermission() { Ask("Micro", () => EventMicroPermissionGained); }
	public void AskPhotoPermission() { Ask("Photo", () => EventPhotoPermissionGained); }
	public void AskSpeechRecognitionPermission() { Ask("SpeechRecognition", () => EventSpeechRecognitionPermissionGained); }
	public void AskNotificationPermissions() { Ask("Notification", () => EventNotificationPermissionGained); }
	public void AskGeoLocationPermission() { Ask("GeoLocation", () => EventLocationPermissionGained); }
	public void CheckLocationSettings() { Raise(EventLocationSettingsGained, Granted("LocationSettings")); }
	public void IsNotificationPermissionUndefined() { Raise(EventNotificationPermissionUndefined, Undecided.Contains("Notification")); }
	public void GoToSettings() { GoToSettingsCount++; }

	private void Ask(string name, Func<Action<bool>> handler)
	{
		Undecided.Remove(name);
		StartCoroutine(Answer(() => Raise(handler(), Granted(name))));
	}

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
