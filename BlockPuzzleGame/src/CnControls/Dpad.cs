using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class Dpad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public DpadAxis[] DpadAxis;

        public Camera CurrentEventCamera { get; set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            // When the press event has no camera, the last known camera is kept.
            CurrentEventCamera = eventData.pressEventCamera ?? CurrentEventCamera;

            foreach (var axis in DpadAxis)
            {
                // Every axis whose rectangle contains the point is pressed, so overlapping axes
                // can all react to one touch.
                if (RectTransformUtility.RectangleContainsScreenPoint(axis.RectTransform, eventData.position, CurrentEventCamera))
                {
                    axis.Press(eventData.position, CurrentEventCamera, eventData.pointerId);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Release has no hit test, so a finger that slid off an axis still reaches it.
            foreach (var axis in DpadAxis)
            {
                axis.TryRelease(eventData.pointerId);
            }
        }
    }
}
