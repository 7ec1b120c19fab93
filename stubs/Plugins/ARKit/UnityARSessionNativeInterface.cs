// Stand-in for the Unity ARKit plugin (UnityEngine.XR.iOS): user anchors are made at the game object's position
// and reported at once through ARUserAnchorAddedEvent; no camera frames are produced.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
	public delegate void ARFrameUpdate(UnityARCamera camera);
	public delegate void ARUserAnchorAdded(ARUserAnchor anchorData);

	public struct UnityARCamera
	{
		public Vector3[] pointCloudData;
	}

	public struct ARUserAnchor
	{
		public string identifierStr;
		public Vector3 position;
	}

	public class UnityARSessionNativeInterface
	{
		private static UnityARSessionNativeInterface s_session;

		/// <summary>Anchors currently placed, by id.</summary>
		public readonly Dictionary<string, ARUserAnchor> Anchors = new Dictionary<string, ARUserAnchor>();

		public static event ARFrameUpdate ARFrameUpdatedEvent;
		public static event ARUserAnchorAdded ARUserAnchorAddedEvent;

		public static UnityARSessionNativeInterface GetARSessionNativeInterface()
		{
			return s_session ?? (s_session = new UnityARSessionNativeInterface());
		}

		public ARUserAnchor AddUserAnchorFromGameObject(GameObject go)
		{
			ARUserAnchor anchor = new ARUserAnchor { identifierStr = Guid.NewGuid().ToString(), position = go.transform.position };
			Anchors[anchor.identifierStr] = anchor;
			if (ARUserAnchorAddedEvent != null)
			{
				ARUserAnchorAddedEvent(anchor);
			}
			return anchor;
		}

		public void RemoveUserAnchor(string anchorId)
		{
			if (anchorId != null)
			{
				Anchors.Remove(anchorId);
			}
		}

		public static void StopSession()
		{
			s_session = null;
		}
	}
}
