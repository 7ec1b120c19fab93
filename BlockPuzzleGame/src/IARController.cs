/*
 * Contract for an AR controller that exposes the AR camera, its camera controller, the tracking
 * root, scale and orientation flags and the model scale. It raises events when fixing finishes and
 * when the tracked object is placed or lost, and starts tracking on request.
 */
using System;
using UnityEngine;

public interface IARController
{
	event Action EventFixFinished;
	event Action EventTrackingObjectPlaced;
	event Action EventTrackingObjectLost;

	Camera ARCamera { get; }
	IGameCameraController CameraController { get; }
	Transform TrackRoot { get; }
	bool IsScale { get; }
	bool IsPortraitOrientation { get; }
	bool IsNeedRotate { get; }
	bool IsCameraStatic { get; }
	bool IsTrackingNow { get; }
	bool IsAREnabled { get; set; }
	Vector3 ModelScale { get; }
	void StartTracking();
}
