using NatCamU.Core.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NatCamU.Core.UI {
    /// <summary>
    /// Add this component to allow NatCam's camera to be focused by tapping on the screen.
    /// Recommended reading:
    ///     Unity EventTrigger: https://docs.unity3d.com/2017.3/Documentation/Manual/EventTrigger.html
    /// </summary>
    [CoreDoc(195)]
    [RequireComponent(typeof(EventTrigger), typeof(Graphic))]
    public sealed class NatCamFocuser : MonoBehaviour, IPointerUpHandler {
        /// <summary>
        /// Whether the component is currently tracking focus points.
        /// Recommended reading:
        ///     Ingredients of a snapshot: https://fstoppers.com/education/how-camera-focusing-works-359020
        /// </summary>
        [CoreDoc(196)]
        public bool IsTracking { get; private set; }

        /// <summary>
        /// Start tracking focus points.
        /// </summary>
        /// <param name="focusMode">Which focus mode to use when tracking points. Please see `FocusMode` enum type for details.</param>
        [CoreDoc(197)]
        public void StartTracking (FocusMode focusMode = FocusMode.TapToFocus) {
            // Check camera
            if (!NatCam.Camera) return;
            // Set focus tracking
            NatCam.Camera.FocusMode = focusMode;
            // Tracking turns on only when a camera exists. Without one, the call changes nothing
            // and IsTracking keeps its old value.
            IsTracking = true;
        }

        /// <summary>
        /// Stop tracking focus points.
        /// </summary>
        [CoreDoc(198)]
        public void StopTracking () { IsTracking = false; }

        //EventHandler
        void IPointerUpHandler.OnPointerUp (PointerEventData eventData) {
            // Uses the point where the press began, not where it ended. Viewport space runs 0 to
            // 1, so (960, 540) on a 1920x1080 screen becomes (0.5, 0.5). Camera.main must exist
            // here.
            if (IsTracking && NatCam.Camera)
                NatCam.Camera.SetFocus(Camera.main.ScreenToViewportPoint(eventData.pressPosition)); // get normalized point
        }
    }
}
