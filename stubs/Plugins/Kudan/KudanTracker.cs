// Stand-in for the Kudan AR SDK (Kudan.AR): the tracker picks markerless tracking at start and, while tracking,
// reports every frame whether the placement is found: only once ArbiTrack has been started (and until tracking
// stops); the floor pose is the point two metres in front of the rendering camera.
using UnityEngine;
using UnityEngine.Events;

namespace Kudan.AR
{
	public class Trackable
	{
		public bool isDetected;
	}

	[System.Serializable] public class TrackableEvent : UnityEvent<Trackable> { }

	public class TrackingMethodBase : MonoBehaviour { }

	public class TrackingMethodMarkerless : TrackingMethodBase
	{
		public TrackableEvent _updateMarkerEvent = new TrackableEvent();
	}

	public class TrackingMethodMarker : TrackingMethodBase
	{
		public TrackableEvent _foundMarkerEvent = new TrackableEvent();
		public TrackableEvent _lostMarkerEvent = new TrackableEvent();
	}

	public class KudanTracker : MonoBehaviour
	{
		private const float FloorDistance = 2f;

		public Camera _renderingCamera;

		private bool m_isTracking;
		private bool m_isArbiTracking;

		public TrackingMethodBase CurrentTrackingMethod { get; private set; }

		private void Start()
		{
			CurrentTrackingMethod = gameObject.AddComponent<TrackingMethodMarkerless>();
			m_isTracking = true;
		}

		private void Update()
		{
			TrackingMethodMarkerless markerless = CurrentTrackingMethod as TrackingMethodMarkerless;
			if (m_isTracking && markerless != null)
			{
				markerless._updateMarkerEvent.Invoke(new Trackable { isDetected = m_isArbiTracking });
			}
		}

		public void StartTracking() { m_isTracking = true; }

		public void StopTracking()
		{
			m_isTracking = false;
			m_isArbiTracking = false;
		}

		public void FloorPlaceGetPose(out Vector3 position, out Quaternion orientation)
		{
			Transform view = _renderingCamera != null ? _renderingCamera.transform : transform;
			position = view.position + view.forward * FloorDistance;
			orientation = Quaternion.identity;
		}

		public void ArbiTrackStart(Vector3 position, Quaternion orientation)
		{
			m_isArbiTracking = true;
		}

		public bool ArbiTrackIsTracking() { return m_isArbiTracking; }
	}
}
