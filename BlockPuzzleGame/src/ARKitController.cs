/*
 * Finds a placement point for the game scene in an ARKit session and raises tracking events for
 * the rest of the game. StartTracking throws away any earlier search and anchor, then starts a
 * coroutine. On each frame whose point cloud changed, the coroutine picks the cloud point inside
 * the distance range and view cone whose distance is closest to the optimal one. Once a point has
 * been found and the first second has passed, an anchor is created there. If no point turns up
 * before the search time ends, an anchor is created one unit in front of the camera instead.
 * OnFrameUpdated and the coroutine share the cloud array and the changed-frame flag.
 */
#define DEBUG_AR_KIT_CONTROLLER
using System;
using System.Collections;
using System.Diagnostics;
using WelmeTix;
using UnityEngine;
using UnityEngine.XR.iOS;
using Debug = UnityEngine.Debug;

public class ARKitController : MonoBehaviour, IARController
{
	#region fields

	/// <summary>
	/// Seconds the search must run before a found point is used, so later frames can still replace
	/// the first candidate with a closer fit.
	/// </summary>
	private const float TrackSearchOptimalTime = 1f;

	event Action m_fixFinished;
	public event Action EventFixFinished { add { m_fixFinished += value; } remove { m_fixFinished -= value; } }

	event Action m_trackingObjectPlaced;
	public event Action EventTrackingObjectPlaced { add { m_trackingObjectPlaced += value; } remove { m_trackingObjectPlaced -= value; } }

	event Action m_trackingObjectLost;
	public event Action EventTrackingObjectLost { add { m_trackingObjectLost += value; } remove { m_trackingObjectLost -= value; } }

	event Action m_trackingStarted;
	public event Action EventTrackingStarted { add { m_trackingStarted += value; } remove { m_trackingStarted -= value; } }

	event Action m_trackingFinished;
	public event Action EventTrackingFinished { add { m_trackingFinished += value; } remove { m_trackingFinished -= value; } }

	[SerializeField] private GameObject m_arkitRoot;
	[SerializeField] private Camera m_arkitCamera;
	[SerializeField] private GameCameraController m_cameraController;
	[SerializeField] private Transform m_dummyRoot;

	/// <summary>
	/// Seconds before the search gives up and falls back to a point in front of the camera.
	/// </summary>
	[SerializeField] private float m_trackSearchTime = 5f;
	/// <summary>
	/// Cloud points nearer than m_minDistance or farther than m_maxDistance from the camera are
	/// skipped; among the rest, the one whose distance is closest to m_optimalDistance wins.
	/// </summary>
	[SerializeField] private float m_minDistance = 0.1f;
	[SerializeField] private float m_maxDistance = 1.5f;
	[SerializeField] private float m_optimalDistance = 0.8f;
	/// <summary>
	/// Largest angle, in degrees, between the camera's forward axis and the direction to a point
	/// for that point to be accepted.
	/// </summary>
	[SerializeField] private float m_maxAngle = 10f;
	/// <summary>
	/// One instance reused for every yield of the search coroutine.
	/// </summary>
	readonly WaitForEndOfFrame m_endOfFrame = new WaitForEndOfFrame();

	public static bool IsARKitDebugging { get { return false; } }
	public static bool IsARKitSupported { get { return false; } }

	GameObject m_anchor;
	/// <summary>
	/// Non-null only while a search coroutine runs; IsSearchingTrack and StopTracking rely on it.
	/// </summary>
	IEnumerator m_trackingEnum;
	/// <summary>
	/// Latest point cloud from the session, plus a flag set when it differs from the previous one;
	/// OnFrameUpdated writes both, and the search coroutine clears the flag after scanning.
	/// </summary>
	Vector3[] m_cloudPoints;
	bool m_isFrameChanged;
	#endregion

	#region interface

	public Camera ARCamera { get { return m_arkitCamera; } }
	public IGameCameraController CameraController { get { return m_cameraController; } }

	/// <summary>
	/// Falls back to m_dummyRoot while no anchor exists, such as before the first search ends or
	/// after StopTracking.
	/// </summary>
	public Transform TrackRoot {
		get {
			if (m_anchor != null) return m_anchor.transform;
			return m_dummyRoot;
		}
	}

	public bool IsScale { get { return false; } }
	public bool IsPortraitOrientation { get { return true; } }
	public bool IsNeedRotate { get { return true; } }
	public bool IsCameraStatic { get { return false; } }
	public bool IsTrackingNow { get; private set; }

	public bool IsAREnabled {
		get { return m_arkitRoot.activeSelf; }
		set {
			// Setting the current value does nothing; otherwise enabling restarts the search, and
			// disabling cancels it and destroys the anchor.
			if (m_arkitRoot.activeSelf == value) {
				return;
			}
			m_arkitRoot.SetActive(value);
			if (value) {
				StartTracking();
			}
			else {
				StopTracking();
			}
		}
	}

	public Vector3 ModelScale { get { return new Vector3(0.4f, 0.4f, 0.4f); } }

	public float TrackSearchTime { get { return m_trackSearchTime; } }
	bool IsSearchingTrack { get { return m_trackingEnum != null; } }

	public void StartTracking()
	{
		// Cancels any running search and destroys the previous anchor, so at most one search
		// coroutine and one anchor exist at a time.
		StopTracking();
		m_trackingStarted.SafeInvoke();
		m_trackingEnum = StartTrackingEnum();
		StartCoroutine(m_trackingEnum);
	}
	#endregion

	#region life cycle

	protected void Awake()
	{
		MainManager.Instance.ARController = this;
	}

	protected void Start()
	{
		// Session events are subscribed here and removed in OnDestroy; the fix-finished event is
		// raised at once, with no waiting step before it.
		UnityARSessionNativeInterface.ARFrameUpdatedEvent += OnFrameUpdated;
		UnityARSessionNativeInterface.ARUserAnchorAddedEvent += OnUserAnchorAdded;
		m_fixFinished.SafeInvoke();
	}

	protected void OnDestroy()
	{
		UnityARSessionNativeInterface.ARUserAnchorAddedEvent -= OnUserAnchorAdded;
		UnityARSessionNativeInterface.ARFrameUpdatedEvent -= OnFrameUpdated;
		MainManager.Instance.ARController = null;
	}

	protected void Reset()
	{
		m_arkitRoot = null;
		m_arkitCamera = null;
		m_cameraController = null;
		m_dummyRoot = null;

		m_trackSearchTime = 5f;
		m_minDistance = 0.1f;
		m_maxDistance = 1.5f;
		m_optimalDistance = 0.8f;
		m_maxAngle = 10f;
	}
	#endregion

	#region utility

	/// <summary>
	/// The define at the top of this file keeps calls to this method compiled in; without it the
	/// compiler drops them.
	/// </summary>
	[Conditional("DEBUG_AR_KIT_CONTROLLER")]
	[DebuggerStepThrough]
	void Log(string msg, params object[] args)
	{
		var logMessage = string.Format(msg, args);
	}

	IEnumerator StartTrackingEnum()
	{
		// The start value lies far outside m_maxDistance, so its score is worse than that of any
		// in-range point and the first accepted point replaces it.
		Vector3 bestPoint = new Vector3(1000f, 1000f, 1000f);
		float bestDistance = 0f;
		float bestDelta = 0f;
		float bestAngle = 0f;

		float maxTime = Time.time + m_trackSearchTime;
		float optimalTime = Time.time + TrackSearchOptimalTime;
		bool anyPointFound = false;

		while (Time.time < maxTime) {
			yield return m_endOfFrame;
			if (m_isFrameChanged) {
				var camTransform = ARCamera.transform;
				var camPos = camTransform.position;

				// The current best is re-scored from this frame's camera position, so a point
				// chosen earlier must still beat newly seen points after the camera moves.
				bestDistance = (bestPoint - camPos).magnitude;
				bestDelta = Mathf.Abs(bestDistance - m_optimalDistance);

				foreach (var point in m_cloudPoints) {
					// Расстояние до точки
					var delta = point - camPos;
					var distance = delta.magnitude;
					if (distance < m_minDistance) continue;
					if (distance > m_maxDistance) continue;

					// Отклонение от наиболее подходящей точки
					var pointDelta = Mathf.Abs(distance - m_optimalDistance);
					// A point that scores equal to the best still passes, so the later of two tied
					// points in the array wins.
					if (pointDelta > bestDelta) continue;

					// Проверка точки в фокусе камеры
					var fwdDelta = point - camPos;
					var angle = Vector3.Angle(camTransform.forward, fwdDelta);
					if (angle > m_maxAngle) continue;

					bestPoint = point;
					bestDistance = distance;
					bestDelta = pointDelta;
					bestAngle = angle;
					anyPointFound = true;
				}

				m_isFrameChanged = false;
			}

			// With the defaults, a point found at 0.3 s is held until Time.time passes the 1 s
			// mark, and the anchor then goes to the best point so far; with no point by 5 s the
			// loop ends.
			if (anyPointFound) {
				if (Time.time > optimalTime) {
					var newAnchor = new GameObject("ARKitCloudAnchor");
					newAnchor.transform.SetParent(m_arkitRoot.transform);
					newAnchor.transform.position = bestPoint;
					m_anchor = newAnchor;

					// The placed event is raised directly here; the fallback path below depends on
					// OnUserAnchorAdded for it instead.
					OnAnchorAdded();
					FinishTracking();

					yield break;
				}
			}
		}
		// Reached only when the search time ran out with no acceptable point.
		CreateUserAnchor();
		FinishTracking();
	}

	void StopTracking()
	{
		// IsTrackingNow is cleared only when there was an anchor to destroy.
		if (m_trackingEnum != null) {
			StopCoroutine(m_trackingEnum);
			m_trackingEnum = null;
		}
		if (m_anchor != null) {
			Destroy(m_anchor);
			m_anchor = null;
			IsTrackingNow = false;
		}
	}

	void FinishTracking()
	{
		// Clearing m_trackingEnum makes OnFrameUpdated ignore further frames; clearing the cloud
		// makes the next search treat its first frame as changed.
		m_trackingEnum = null;
		m_cloudPoints = null;
		m_isFrameChanged = false;

		m_trackingFinished.SafeInvoke();
	}

	void CreateUserAnchor()
	{
		var camPos = m_arkitCamera.transform.position;
		// The fallback point lies one unit along the camera's forward axis.
		var worldPos = camPos + 1f * m_arkitCamera.transform.forward;
		var newAnchor = new GameObject("ARKitUserAnchor");

		newAnchor.transform.SetParent(m_arkitRoot.transform);
		newAnchor.transform.position = worldPos;
		newAnchor.AddComponent<UnityARUserAnchorComponent>();
		m_anchor = newAnchor;
	}

	void OnFrameUpdated(UnityARCamera arCamera)
	{
		// Frames that arrive outside a search are ignored, and the cached cloud is left as it was.
		if (!IsSearchingTrack) {
			return;
		}
		// A frame counts as changed when there is no previous cloud, when the point count differs,
		// or when any point moved; for example, 120 points followed by 121 points is a change
		// without comparing any elements.
		if (m_cloudPoints == null) {
			m_isFrameChanged = true;
		}
		else if (m_cloudPoints.Length != arCamera.pointCloudData.Length) {
			m_isFrameChanged = true;
		}
		else {
			for (int index = 0; index < m_cloudPoints.Length; index++) {
				var newPoint = arCamera.pointCloudData[index];
				var oldPoint = m_cloudPoints[index];
				if (newPoint != oldPoint) {
					m_isFrameChanged = true;
					break;
				}
			}
		}
		// Stored after the comparison so the next frame is compared against this one.
		m_cloudPoints = arCamera.pointCloudData;
	}

	void OnUserAnchorAdded(ARUserAnchor userAnchor)
	{
		OnAnchorAdded();
	}

	/// <summary>
	/// Shared by the direct placement path and the session's user-anchor event: it activates the
	/// player animal, marks tracking as on and raises the placed event.
	/// </summary>
	void OnAnchorAdded()
	{
		MainManager.Instance.AnimalManager.SetPlayerActive(true);
		IsTrackingNow = true;
		m_trackingObjectPlaced.SafeInvoke();
	}

	#endregion
}
