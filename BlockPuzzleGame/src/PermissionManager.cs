/*
 * Runs the runtime permission requests for notifications, microphone, speech recognition, photos,
 * camera and location as one-shot asynchronous flows, each ending in a single bool callback. Each
 * public Check method stores the caller's callback in its own field and answers true at once if
 * PermissionChecker already reports the permission. Otherwise it shows an explanatory message
 * board, or goes straight to the OS request, subscribing to the matching PermissionChecker event
 * and unsubscribing inside the handler. Denials log an analytics event and usually show a second
 * board that offers the system settings. Whether microphone, photo and camera access were ever
 * asked is persisted through Profile.Instance.TutorialSettings.
 */
using UnityEngine;
using System;
using WelmeTix;

public class PermissionManager : Singleton<PermissionManager>
{
	/// <summary>
	/// Pending result handlers, one per permission kind. Each is set by its Check method and
	/// cleared just before it is invoked, so a second Check call before the first finishes replaces
	/// the earlier handler, which then never fires.
	/// </summary>
	private Action<bool> m_notificationPermissionsGainedCallback;

	private Action<bool> m_audioPermissionsGainedCallback;

	private Action<bool> m_speechPermissionsGainedCallback;

	private Action<bool> m_photoPermissionsGainedCallback;

	private Action<bool> m_cameraPermissionsGainedCallback;

	private Action<bool> m_locationPermissionsGainedCallback;
	
	
	
	/// <summary>
	/// Inverts the persisted asked flag: true means the microphone request has never been made.
	/// Assigning false records that it was asked.
	/// </summary>
	private bool IsMicroPermissionUndefined
	{
		get
		{
			return !Profile.Instance.TutorialSettings.IsAudioPermissionAsked;
		}
		set
		{
			Profile.Instance.TutorialSettings.IsAudioPermissionAsked=!value;
		}
	}
	/// <summary>
	/// Same inversion for the photo asked flag; the camera property below follows the same pattern.
	/// </summary>
	private bool IsPhotoPermissionUndefined
	{
		get
		{
			return !Profile.Instance.TutorialSettings.IsPhotoPermissionAsked;
		}
		set
		{
			Profile.Instance.TutorialSettings.IsPhotoPermissionAsked=!value;
		}
	}
	
	private bool IsCameraPermissionUndefined
	{
		get
		{
			return !Profile.Instance.TutorialSettings.IsCameraPermissionAsked;
		}
		set
		{
			Profile.Instance.TutorialSettings.IsCameraPermissionAsked=!value;
		}
	}
	
	
	
	/// <summary>
	/// Notification is the only flow whose undefined state arrives through an event. The handler is
	/// subscribed before the query so an event raised during the call is not missed, and
	/// OnNotificationPermissionUndefinedGained continues the flow.
	/// </summary>
	public void CheckNotification(Action<bool> callback)
	{
		m_notificationPermissionsGainedCallback=callback;
		
		if(PermissionChecker.Instance.IsNotificationPermission)
		{
			CallNotificationPermissionCallback(true);
			return;
		}
		
		PermissionChecker.Instance.EventNotificationPermissionUndefined+=OnNotificationPermissionUndefinedGained;
		PermissionChecker.Instance.IsNotificationPermissionUndefined();
	}
	
	public void CheckAudio(Action<bool> callback)
	{
		m_audioPermissionsGainedCallback=callback;
		
		if(PermissionChecker.Instance.IsMicroPermission)
		{
			CallAudioPermissionCallback(true);
			return;
		}
		// Once the permission has been asked, the explanation board is skipped. If
		// PermissionChecker reports that re-asking works, the OS request is made again directly;
		// otherwise the denied board is shown.
		if(!IsMicroPermissionUndefined)
		{
			if(PermissionChecker.Instance.IsMicroReaskWork)
			{
				OnCheckMicroConfirmed();
			}
			else
			{
				OnMicroPermissionDenied();
			}
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionAudio,OnCheckMicroConfirmed);		
	}
	
	
	
	
	
	
	public void CheckSpeech(Action<bool> callback)
	{
		m_speechPermissionsGainedCallback=callback;
		
		if(PermissionChecker.Instance.IsSpeechRecognitionPermission)
		{
			CallSpeechPermissionCallback(true);
			return;
		}
		// Speech relies on PermissionChecker's own undefined state rather than a persisted asked
		// flag, so it has no re-ask branch.
		if(!PermissionChecker.Instance.IsSpeechRecognitionPermissionUndefined)
		{
			OnSpeechPermissionDenied();
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionSpeech,OnCheckSpeechConfirmed);		
	}
	
	
	public void CheckPhoto(Action<bool> callback)
	{
		m_photoPermissionsGainedCallback=callback;
		
		if(PermissionChecker.Instance.IsPhotoPermission)
		{
			CallPhotoPermissionCallback(true);
			return;
		}
		if(!IsPhotoPermissionUndefined)
		{
			if(PermissionChecker.Instance.IsPhotoReaskWork)
			{
				OnCheckPhotoConfirmed();
			}
			else
			{
				OnPhotoPermissionDenied();
			}
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionPhoto,OnCheckPhotoConfirmed);		
	}
	
	public void CheckLocation(Action<bool> callback)
	{
		m_locationPermissionsGainedCallback=callback;
		
		// A granted location permission still needs the device location settings checked, so the
		// flow continues in CheckLocationSettings instead of reporting success here.
		if(PermissionChecker.Instance.IsGeoLocationPermission)
		{
			CheckLocationSettings();
			return;
		}
		if(!PermissionChecker.Instance.IsGeoLocationPermissionUndefined)
		{
			OnLocationPermissionDenied();
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionLocation,OnCheckLocationConfirmed);		
	}
	
	public void CheckCamera(Action<bool> callback)
	{
		m_cameraPermissionsGainedCallback=callback;
		
		if(PermissionChecker.Instance.IsCameraPermission)
		{
			CallCameraPermissionCallback(true);
			return;
		}
		if(!IsCameraPermissionUndefined)
		{
			if(PermissionChecker.Instance.IsCameraReaskWork)
			{
				OnCheckCameraConfirmed();
			}
			else
			{
				OnCameraPermissionDenied();
			}
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionCamera,OnCheckCameraConfirmed);		
	}


	/// <summary>
	/// Lets callers learn in advance whether requesting camera access again can still reach the OS.
	/// </summary>
	public bool IsCanReaskCameraPermission()
	{
		return PermissionChecker.Instance.IsCameraReaskWork;
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Detaches the handlers from the checker on teardown. The null check covers a checker that no
	/// longer exists.
	/// </summary>
	protected override void DeInit()
	{
		base.DeInit();
		
		PermissionChecker checker=PermissionChecker.TryInstance;
		if(checker!=null)
		{
			checker.EventCameraPermissionGained-=OnCameraPermissionGained;
			checker.EventPhotoPermissionGained-=OnPhotoPermissionGained;
			checker.EventSpeechRecognitionPermissionGained-=OnSpeechPermissionGained;
			checker.EventMicroPermissionGained-=OnMicroPermissionGained;
			checker.EventNotificationPermissionUndefined-=OnNotificationPermissionUndefinedGained;
		}
	}
	
	
	

	
	
	
	
	
	/// <summary>
	/// Also serves as the retry path from the settings-denied board. Each call subscribes once, and
	/// OnLocationSettingsGained unsubscribes before acting on the result.
	/// </summary>
	private void CheckLocationSettings()
	{
		PermissionChecker.Instance.EventLocationSettingsGained+=OnLocationSettingsGained;
		PermissionChecker.Instance.CheckLocationSettings();
		
	}
	
	
	
	
	
	
	
	
	/// <summary>
	/// A grant re-arms the denial-board flag, so a later notification denial shows
	/// PermissionNotificationDenied again even if it was dismissed with the flag cleared earlier.
	/// </summary>
	private void CallNotificationPermissionCallback(bool value)
	{
		if(value==true)
		{
			Profile.Instance.TutorialSettings.IsNeedShowNotificationPermissionDenial=true;
		}
		
		// The field is cleared before invoking, so a handler that starts a new CheckNotification
		// keeps its freshly stored callback instead of having it wiped afterwards.
		Action<bool> callback=m_notificationPermissionsGainedCallback;
		m_notificationPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}

	private void CallAudioPermissionCallback(bool value)
	{
		Action<bool> callback=m_audioPermissionsGainedCallback;
		m_audioPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}
	
	private void CallSpeechPermissionCallback(bool value)
	{
		Action<bool> callback=m_speechPermissionsGainedCallback;
		m_speechPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}
	
	private void CallPhotoPermissionCallback(bool value)
	{
		if(value==true)
		{
			Profile.Instance.TutorialSettings.IsNeedShowPhotoPermissionDenial=true;
		}
		
		Action<bool> callback=m_photoPermissionsGainedCallback;
		m_photoPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}
	
	private void CallCameraPermissionCallback(bool value)
	{
		if(value==true)
		{
			Profile.Instance.TutorialSettings.IsNeedShowCameraPermissionDenial=true;
		}
		
		Action<bool> callback=m_cameraPermissionsGainedCallback;
		m_cameraPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}
	
	private void CallLocationPermissionCallback(bool value)
	{
		Action<bool> callback=m_locationPermissionsGainedCallback;
		m_locationPermissionsGainedCallback=null;
		callback.SafeInvoke(value);
	}
	
	
	
	
	
	/// <summary>
	/// The asked flag is written after the request starts. From then on CheckAudio bypasses the
	/// AcceptPermissionAudio board.
	/// </summary>
	private void OnCheckMicroConfirmed()
	{
		PermissionChecker.Instance.EventMicroPermissionGained+=OnMicroPermissionGained;
		PermissionChecker.Instance.AskMicroPermission();
		IsMicroPermissionUndefined=false;
	}
	private void OnMicroPermissionGained(bool isGranted)
	{
		PermissionChecker.Instance.EventMicroPermissionGained-=OnMicroPermissionGained;
		
		if(isGranted)
		{
			CallAudioPermissionCallback(true);
		}
		else
		{
			// Every refusal path logs a "Permisson" custom event with the permission name and
			// false before showing the denial handling.
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "MicroPermission", false, AnalyticsType.Localytics);
			
			OnMicroPermissionDenied();
		}
	}
	private void OnMicroPermissionDenied()
	{
		// Confirming this board reports false. The settings button goes through
		// OnOpenMicroSettings, which drops the pending callback, so in that branch the caller
		// receives no result.
		MessageBoardManager.Instance.Show(MessageBoardType.PermissionAudioDenied,OnMicroPermissionDeniedConfirmed,OnOpenMicroSettings);
	}
	private void OnMicroPermissionDeniedConfirmed()
	{
		CallAudioPermissionCallback(false);
	}
	
	
	
	private void OnCheckSpeechConfirmed()
	{
		PermissionChecker.Instance.EventSpeechRecognitionPermissionGained+=OnSpeechPermissionGained;
		PermissionChecker.Instance.AskSpeechRecognitionPermission();
	}
	private void OnSpeechPermissionGained(bool isGranted)
	{
		PermissionChecker.Instance.EventSpeechRecognitionPermissionGained-=OnSpeechPermissionGained;
		
		if(isGranted)
		{
			CallSpeechPermissionCallback(true);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "SpeechPermission", false, AnalyticsType.Localytics);
			
			OnSpeechPermissionDenied();
		}
	}
	private void OnSpeechPermissionDenied()
	{
		MessageBoardManager.Instance.Show(MessageBoardType.PermissionSpeechDenied,OnSpeechPermittionDeniedConfirmed,OnOpenSpeechSettings);
	}
	private void OnSpeechPermittionDeniedConfirmed()
	{
		CallSpeechPermissionCallback(false);
	}
	
	
	private void OnCheckPhotoConfirmed()
	{
		PermissionChecker.Instance.EventPhotoPermissionGained+=OnPhotoPermissionGained;
		PermissionChecker.Instance.AskPhotoPermission();
		IsPhotoPermissionUndefined=false;
	}
	private void OnPhotoPermissionGained(bool isGranted)
	{
		PermissionChecker.Instance.EventPhotoPermissionGained-=OnPhotoPermissionGained;
		
		if(isGranted)
		{
			CallPhotoPermissionCallback(true);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "Photo", false, AnalyticsType.Localytics);
			
			OnPhotoPermissionDenied();
		}
	}
	private void OnPhotoPermissionDenied()
	{
		// The photo denial board appears only while IsNeedShowPhotoPermissionDenial is set;
		// otherwise false is reported without any board.
		if(Profile.Instance.TutorialSettings.IsNeedShowPhotoPermissionDenial)
		{
			MessageBoardManager.Instance.Show(MessageBoardType.PermissionPhotoDenied,OnPhotoPermissionDeniedConfirmed,OnOpenPhotoSettings);
		}
		else
		{
			CallPhotoPermissionCallback(false);
		}
	}
	/// <summary>
	/// When isChecked is true the flag is cleared, so later photo denials skip the board until a
	/// grant sets it again in CallPhotoPermissionCallback.
	/// </summary>
	private void OnPhotoPermissionDeniedConfirmed(bool isChecked)
	{
		if(isChecked)
		{
			Profile.Instance.TutorialSettings.IsNeedShowPhotoPermissionDenial=false;
		}
		
		CallPhotoPermissionCallback(false);
	}
	
	
	
	private void OnNotificationPermissionUndefinedGained(bool isUndefined)
	{
		PermissionChecker.Instance.EventNotificationPermissionUndefined-=OnNotificationPermissionUndefinedGained;
		
		// A false result from the undefined query means the user has already answered. This path
		// therefore goes straight to the denial handling without the explanation board.
		if(!isUndefined)
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "Notification", false, AnalyticsType.Localytics);
			
			OnNotificationPermissionDenied();
			return;
		}
		
		MessageBoardManager.Instance.Show(MessageBoardType.AcceptPermissionNotification,OnCheckNotificationConfirmed);
	}
	
	
	
	private void OnCheckNotificationConfirmed()
	{
		PermissionChecker.Instance.EventNotificationPermissionGained+=OnNotificationPermissionGained;
		PermissionChecker.Instance.AskNotificationPermissions();
	}
	private void OnNotificationPermissionGained(bool isGranted)
	{
		PermissionChecker.Instance.EventNotificationPermissionGained-=OnNotificationPermissionGained;
		
		if(isGranted)
		{
			CallNotificationPermissionCallback(true);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "Notification", false, AnalyticsType.Localytics);
			
			OnNotificationPermissionDenied();
		}
	}
	private void OnNotificationPermissionDenied()
	{
		// Same gating as photos: the notification flag is re-armed on every grant and cleared when
		// the denial board is confirmed with isChecked true.
		if(Profile.Instance.TutorialSettings.IsNeedShowNotificationPermissionDenial)
		{
			MessageBoardManager.Instance.Show(MessageBoardType.PermissionNotificationDenied,OnNotificationPermittionDeniedConfirmed,OnOpenNotificationSettings);
		}
		else
		{
			CallNotificationPermissionCallback(false);
		}
	}
	private void OnNotificationPermittionDeniedConfirmed(bool isChecked)
	{
		if(isChecked)
		{
			Profile.Instance.TutorialSettings.IsNeedShowNotificationPermissionDenial=false;
		}
		
		CallNotificationPermissionCallback(false);
	}

	private void OnCheckLocationConfirmed()
	{
		PermissionChecker.Instance.EventLocationPermissionGained+=OnLocationPermissionGained;
		PermissionChecker.Instance.AskGeoLocationPermission();
	}
	private void OnLocationPermissionGained(bool isGranted)
	{
		PermissionChecker.Instance.EventLocationPermissionGained-=OnLocationPermissionGained;
		
		if(isGranted)
		{
			CheckLocationSettings();
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "Location", false, AnalyticsType.Localytics);
			
			OnLocationPermissionDenied();
		}
	}
	/// <summary>
	/// Raised after CheckLocationSettings. Only a positive result here completes the location flow
	/// with true.
	/// </summary>
	private void OnLocationSettingsGained(bool isGranted)
	{
		PermissionChecker.Instance.EventLocationSettingsGained-=OnLocationSettingsGained;
		
		if(isGranted)
		{
			CallLocationPermissionCallback(true);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "LocationSettings", false, AnalyticsType.Localytics);
			
			OnLocationSettingsDenied();
		}
	}
	private void OnLocationPermissionDenied()
	{
		MessageBoardManager.Instance.Show(MessageBoardType.PermissionLocationDenied,OnLocationPermittionDeniedConfirmed,OnOpenLocationSettings);
	}
	private void OnLocationSettingsDenied()
	{
		// The retry handler re-runs the settings check rather than the permission request, because
		// this board is reached only after permission was granted.
		MessageBoardManager.Instance.Show(MessageBoardType.LocationSettingsDenied,OnLocationSettingsDeniedConfirmed,OnRetryLocationSettings);
	}
	private void OnLocationPermittionDeniedConfirmed()
	{
		MessageBoardManager.Instance.TryCloseMessage();
		// Reports the live permission state instead of false. If access was granted while the
		// board was up, for example through the settings button, the caller receives true.
		CallLocationPermissionCallback(PermissionChecker.Instance.IsGeoLocationPermission);
	}
	private void OnLocationSettingsDeniedConfirmed()
	{
		CallLocationPermissionCallback(false);
	}
	private void OnRetryLocationSettings()
	{
		CheckLocationSettings();
	}
	
	
	private void OnCheckCameraConfirmed()
	{
		PermissionChecker.Instance.EventCameraPermissionGained+=OnCameraPermissionGained;
		PermissionChecker.Instance.AskCameraPermission();
		IsCameraPermissionUndefined=false;
	}
	private void OnCameraPermissionGained(bool isGranted)
	{
		// Unsubscribes through TryInstance, unlike the other handlers, which use Instance.
		PermissionChecker.TryInstance.EventCameraPermissionGained-=OnCameraPermissionGained;

		if(isGranted)
		{
			CallCameraPermissionCallback(true);
		}
		else
		{
			Singleton<AnalyticsManager>.Instance.CustomEvent("Permisson", "Camera", false, AnalyticsType.Localytics);
			
			OnCameraPermissionDenied();
		}
	}
	private void OnCameraPermissionDenied()
	{
		// Camera denial shows no board; the caller gets false directly. The re-ask check in
		// CheckCamera is the only other handling of a refused camera.
		CallCameraPermissionCallback(false);
	}
	
	
	
	/// <summary>
	/// Clearing the callback first means a caller that sent the user to the system settings is
	/// never notified for this microphone request.
	/// </summary>
	private void OnOpenMicroSettings()
	{
		m_audioPermissionsGainedCallback=null;
		
		OnOpenSettings();
	}
	
	/// <summary>
	/// Speech behaves like the microphone here: the pending callback is dropped before leaving for
	/// the settings.
	/// </summary>
	private void OnOpenSpeechSettings()
	{
		m_speechPermissionsGainedCallback=null;
		
		OnOpenSettings();
	}
	
	/// <summary>
	/// Unlike the microphone and speech paths, this keeps the pending photo callback stored, and
	/// the location and notification settings handlers below do the same.
	/// </summary>
	private void OnOpenPhotoSettings()
	{		
		OnOpenSettings();
	}
	
	private void OnOpenLocationSettings()
	{
		OnOpenSettings();
	}
	
	private void OnOpenNotificationSettings()
	{
		OnOpenSettings();
	}
	
	/// <summary>
	/// The single route to the system settings, shared by every denied board's second action.
	/// </summary>
	private void OnOpenSettings()
	{
		PermissionChecker.Instance.GoToSettings();
	}
}
