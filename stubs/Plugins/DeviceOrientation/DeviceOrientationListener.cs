// Stand-in for the device-orientation listener helper: a hidden object, created when the first handler subscribes,
// polls Input.deviceOrientation every frame and raises OnOrientationChange only when it changes.
using System;
using UnityEngine;

public class DeviceOrientationListener : MonoBehaviour
{
	private static Action<DeviceOrientation> s_handlers;
	private static DeviceOrientationListener s_poller;
	private DeviceOrientation m_last;

	public static event Action<DeviceOrientation> OnOrientationChange
	{
		add
		{
			s_handlers += value;
			if (s_poller == null)
			{
				GameObject go = new GameObject("DeviceOrientationListener");
				DontDestroyOnLoad(go);
				s_poller = go.AddComponent<DeviceOrientationListener>();
			}
		}
		remove { s_handlers -= value; }
	}

	private void Awake() { m_last = Input.deviceOrientation; }

	private void Update()
	{
		DeviceOrientation current = Input.deviceOrientation;
		if (current == m_last)
		{
			return;
		}
		m_last = current;
		if (s_handlers != null)
		{
			s_handlers(current);
		}
	}
}
