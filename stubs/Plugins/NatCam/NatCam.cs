// Stand-in for the NatCam camera SDK (NatCamU.Core): starting the camera succeeds at once and calls OnStart; the
// preview is a blank Texture2D; Release stops it.
using UnityEngine;

namespace NatCamU.Core
{
	[System.Flags]
	public enum FocusMode { Off = 0, TapToFocus = 1, AutoFocus = 2 }
	public enum Orientation { Rotation_0 = 0, Rotation_90 = 1, Rotation_180 = 2, Rotation_270 = 3 }
	public enum ScaleMode { None = 0, FixedWidthVariableHeight = 1, FixedHeightVariableWidth = 2, Fill = 3 }

	public class DeviceCamera
	{
		public FocusMode FocusMode { get; set; }
		public Vector2 FocusPoint { get; private set; }

		/// <summary>
		/// SetFocus only records the point, and no device focuses.
		/// </summary>
		public void SetFocus(Vector2 viewportPoint) { FocusPoint = viewportPoint; }

		public static implicit operator bool(DeviceCamera camera) { return camera != null; }
	}

	public static class NatCam
	{
		public static DeviceCamera Camera { get; private set; }
		public static Texture Preview { get; private set; }

		internal static void Play()
		{
			Camera = new DeviceCamera();
			Preview = new Texture2D(Screen.width, Screen.height);
		}

		public static void Release()
		{
			Camera = null;
			Preview = null;
		}
	}

	public abstract class NatCamBehaviour : MonoBehaviour
	{
		public virtual void Start()
		{
			NatCam.Play();
			OnStart();
		}

		public virtual void OnStart() { }
	}
}

namespace NatCamU.Core.UI
{
	public class NatCamPreview : MonoBehaviour
	{
		public Texture Texture { get; private set; }

		public void Apply(Texture texture, Orientation orientation = Orientation.Rotation_0, ScaleMode scaleMode = ScaleMode.Fill)
		{
			// Orientation and scale mode are ignored in this stub, and only the texture is kept.
			Texture = texture;
		}
	}
}
