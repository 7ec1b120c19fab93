/*
 * Implements the AR controller interface for a static room camera with no real tracking. Enabling
 * or disabling AR switches the camera root and the room root together and records the flag that
 * IsTrackingNow also returns. StartTracking places the player at once by activating the player
 * animal and raising the placed event. The component registers itself with MainManager in Awake
 * and removes that registration and its animal-set subscription in OnDestroy.
 */
using System;
using WelmeTix;
using UnityEngine;

public class FakeKudanController : MonoBehaviour, IARController
{
	#region fields

	event Action m_fixFinished;
	public event Action EventFixFinished { add { m_fixFinished += value; } remove { m_fixFinished -= value; } }

	event Action m_trackingObjectPlaced;
	public event Action EventTrackingObjectPlaced { add { m_trackingObjectPlaced += value; } remove { m_trackingObjectPlaced -= value; } }

	event Action m_trackingObjectLost;
	public event Action EventTrackingObjectLost { add { m_trackingObjectLost += value; } remove { m_trackingObjectLost -= value; } }

	[SerializeField] private Camera m_camera;
	[SerializeField] private GameObject m_cameraRoot;
	[SerializeField] private ARRoomCameraController m_roomCameraController;
	[SerializeField] private GameObject m_roomRoot;
	[SerializeField] private Transform m_trackRoot;
	[SerializeField] RoomDesignApplyer m_roomApplyer;

	/// <summary>
	/// Starts as true whatever the roots' active state in the scene; only the IsAREnabled setter
	/// keeps the flag and both roots in step.
	/// </summary>
	bool m_isKudanEnabled = true;

	public Camera ARCamera { get { return m_camera; } }
	public IGameCameraController CameraController { get { return m_roomCameraController; } }
	public Transform TrackRoot { get { return m_trackRoot; } }

	public bool IsScale { get { return false; } }
	public bool IsPortraitOrientation { get { return true; } }
	public bool IsNeedRotate { get { return false; } }
	public bool IsCameraStatic { get { return true; } }
	public bool IsTrackingNow { get { return IsAREnabled; } }

	public bool IsAREnabled {
		get { return m_isKudanEnabled; }
		// There is no early return here, so setting the same value again reapplies it to both
		// roots.
		set {
			m_cameraRoot.SetActive(value);
			m_roomRoot.SetActive(value);
			m_isKudanEnabled = value;
		}
	}
	public Vector3 ModelScale { get { return Vector3.one; } }

	/// <summary>
	/// No search or anchor is involved, so the placed event follows each call immediately.
	/// </summary>
	public void StartTracking()
	{
		MainManager.Instance.AnimalManager.SetPlayerActive(true);
		m_trackingObjectPlaced.SafeInvoke();
	}
	#endregion

	#region life cycle

	protected void Awake()
	{
		MainManager.Instance.ARController = this;
		MainManager.Instance.AnimalManager.EventPlayerAnimalSet += OnAnimalSet;
	}

	protected void OnDestroy()
	{
		MainManager.Instance.AnimalManager.EventPlayerAnimalSet -= OnAnimalSet;
		MainManager.Instance.ARController = null;
	}

	protected void Reset()
	{
		m_camera = null;
		m_cameraRoot = null;
		m_roomCameraController = null;
		m_roomRoot = null;
		m_trackRoot = null;
		m_roomApplyer = null;
	}
	#endregion

	void OnAnimalSet()
	{
	}
}
