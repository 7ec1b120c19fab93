/*
 * Connects a Kudan tracker to the game's AR controller interface. Start runs an orientation
 * sequence and waits until the tracker reports a tracking method, then listens either to
 * markerless updates or to marker found and lost events. Marker events are turned into Trackable
 * values that carry only a detected flag, so both modes pass through OnTrackMarkerUpdated. That
 * method raises the placed or lost event only when IsTrackingNow changes. StartTracking begins
 * arbitrary tracking at the tracker's current floor pose.
 */
using System;
using System.Collections;
using Kudan.AR;
using WelmeTix;
using UnityEngine;

public class KudanController : MonoBehaviour, IARController
{
	#region fields

	event Action m_fixFinished;
	public event Action EventFixFinished { add { m_fixFinished += value; } remove { m_fixFinished -= value; } }

	event Action m_trackingObjectPlaced;
	public event Action EventTrackingObjectPlaced { add { m_trackingObjectPlaced += value; } remove { m_trackingObjectPlaced -= value; } }

	event Action m_trackingObjectLost;
	public event Action EventTrackingObjectLost { add { m_trackingObjectLost += value; } remove { m_trackingObjectLost -= value; } }

	[SerializeField] private GameObject m_kudanRoot;
	[SerializeField] private KudanTracker m_kudanTracker;
	[SerializeField] private Camera m_kudanCamera;
	[SerializeField] private GameCameraController m_cameraController;
	[SerializeField] private Transform m_markerRoot;
	[SerializeField] private Transform m_markerlessRoot;
	[SerializeField] private GameObject m_backRenderer;

	public Camera ARCamera { get { return m_kudanCamera; } }
	public IGameCameraController CameraController { get { return m_cameraController; } }
	public Transform TrackRoot { get { return m_markerlessRoot; } }

	public bool IsScale { get { return true; } }
	public bool IsPortraitOrientation { get { return false; } }
	public bool IsNeedRotate { get { return true; } }
	public bool IsCameraStatic { get { return true; } }
	public bool IsTrackingNow { get; private set; }

	public bool IsAREnabled {
		get { return m_kudanRoot.activeSelf; }
		set {
			// Setting the current value is ignored. Otherwise IsTrackingNow is reset so the next
			// detection raises the placed event again, and the tracker is started or stopped
			// before the root's active state changes.
			if (m_kudanRoot.activeSelf == value) {
				return;
			}
			if (value) {
				IsTrackingNow = false;
				m_kudanTracker.StartTracking();
			}
			else {
				IsTrackingNow = false;
				m_kudanTracker.StopTracking();
			}
			m_kudanRoot.SetActive(value);
		}
	}

	public Vector3 ModelScale { get { return Vector3.one; } }

	public void StartTracking()
	{
		Vector3 trackPos;
		Quaternion trackRot;
		// The pose comes from the floor placement query and is passed straight to arbitrary
		// tracking.
		m_kudanTracker.FloorPlaceGetPose(out trackPos, out trackRot);
		m_kudanTracker.ArbiTrackStart(trackPos, trackRot);
	}
	#endregion

	#region life cycle

	protected void Awake()
	{
		MainManager.Instance.ARController = this;
		// The background renderer stays hidden until FixKudanRotation finishes.
		m_backRenderer.SetActive(false);
	}

	protected IEnumerator Start()
	{
		StartCoroutine(FixKudanRotation());
		// Polls once per frame until the tracker has chosen a tracking method, because listeners
		// can only be attached to that method.
		while (m_kudanTracker.CurrentTrackingMethod == null) {
			yield return new WaitForEndOfFrame();
		}
		var markerless = m_kudanTracker.CurrentTrackingMethod as TrackingMethodMarkerless;
		if (markerless != null) {
			markerless._updateMarkerEvent.AddListener(OnTrackMarkerUpdated);
		}
		else {
			// Any method that is not markerless is cast to marker tracking.
			var markerController = (TrackingMethodMarker)m_kudanTracker.CurrentTrackingMethod;
			markerController._foundMarkerEvent.AddListener(OnFoundMarkerEvent);
			markerController._lostMarkerEvent.AddListener(OnLostMarkerEvent);
		}
	}

	protected void OnDestroy()
	{
		if (m_kudanTracker != null) {
			// Listeners are removed from whichever method type Start attached them to.
			var markerless = m_kudanTracker.CurrentTrackingMethod as TrackingMethodMarkerless;
			if (markerless != null) {
				markerless._updateMarkerEvent.RemoveListener(OnTrackMarkerUpdated);
			}
			else {
				var markerController = (TrackingMethodMarker)m_kudanTracker.CurrentTrackingMethod;
				// A null CurrentTrackingMethod casts to null here, so nothing is removed.
				if (markerController != null) {
					markerController._foundMarkerEvent.RemoveListener(OnFoundMarkerEvent);
					markerController._lostMarkerEvent.RemoveListener(OnLostMarkerEvent);
				}
			}
		}
		MainManager.Instance.ARController = null;
	}

	protected void Reset()
	{
		m_kudanRoot = null;
		m_kudanTracker = null;
		m_kudanCamera = null;
		m_cameraController = null;
		m_markerRoot = null;
		m_markerlessRoot = null;
		m_backRenderer = null;
	}
	#endregion

	#region utility

	/// <summary>
	/// Forces landscape and waits until the screen leaves portrait, then waits five frames, forces
	/// portrait and waits until the screen leaves landscape. After that, the Kudan root is switched
	/// off for a frame and back on, the background renderer is shown and the fix-finished event is
	/// raised.
	/// </summary>
	IEnumerator FixKudanRotation()
	{
		// The background renderer is kept hidden at each step of the sequence.
		m_backRenderer.SetActive(false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Screen.orientation = ScreenOrientation.LandscapeLeft;
		m_backRenderer.SetActive(false);

		do {
			yield return new WaitForEndOfFrame();
		} while (Screen.orientation == ScreenOrientation.Portrait);
		m_backRenderer.SetActive(false);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Screen.orientation = ScreenOrientation.Portrait;
		m_backRenderer.SetActive(false);

		do {
			yield return new WaitForEndOfFrame();
		} while (Screen.orientation == ScreenOrientation.LandscapeLeft);
		yield return new WaitForEndOfFrame();

		// Deactivating and then reactivating the root runs its components' disable and enable
		// cycle once the orientation is back to portrait.
		m_kudanRoot.SetActive(false);
		yield return new WaitForEndOfFrame();

		m_kudanRoot.SetActive(true);
		m_backRenderer.SetActive(true);
		m_fixFinished.SafeInvoke();
	}

	void OnFoundMarkerEvent(Trackable trackable)
	{
		// The new Trackable carries only the detected flag; no other marker data is passed on.
		var markerless = new Trackable();
		markerless.isDetected = true;
		OnTrackMarkerUpdated(markerless);
	}

	void OnLostMarkerEvent(Trackable trackable)
	{
		var markerless = new Trackable();
		markerless.isDetected = false;
		OnTrackMarkerUpdated(markerless);
	}

	void OnTrackMarkerUpdated(Trackable trackable)
	{
		// Placed fires only on the change from not tracking to tracking, and lost only on the
		// reverse; repeated updates with the same flag raise nothing. For example, the sequence
		// detected, detected, lost raises placed once and lost once.
		if (trackable.isDetected && IsTrackingNow == false) {
			IsTrackingNow = true;
			m_trackingObjectPlaced.SafeInvoke();
		}
		else if (trackable.isDetected == false && IsTrackingNow) {
			IsTrackingNow = false;
			m_trackingObjectLost.SafeInvoke();
		}
	}
	#endregion
}
