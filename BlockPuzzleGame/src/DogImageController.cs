/*
 * Lets a UI image be moved with a one-finger drag, and resized and rotated with a two-finger pinch
 * and twist. Start adds drag callbacks to the EventTrigger on the same object, while Update polls
 * touches every frame for the two-finger gesture. OnPositionChanged fires at the end of each drag.
 * OnRotateChanged and OnScaleChanged fire only when a two-finger gesture ends, and only if
 * rotation or size moved more than 10 from the last recorded baseline during it. The object needs
 * a RectTransform, an EventTrigger and an assigned CrossIco.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.EventSystems;

public class DogImageController : MonoBehaviour
{
    public Action OnPositionChanged;

    public Action OnRotateChanged;

    public Action OnScaleChanged;

    /// <summary>
    /// The x value is the minimum side length and y the maximum; SetZoom clamps the square
    /// sizeDelta into this range.
    /// </summary>
    public Vector2 ZoomRange = new Vector2(200f, 800f);

    /// <summary>
    /// Multiplies the per-frame change in finger distance, in pixels, before it is applied to the
    /// size.
    /// </summary>
    public float zoomSpeed = 2f;

    public GameObject CrossIco;

    private bool isDragBegin;

    private RectTransform Target;

    /// <summary>
    /// Offset from the pointer to the object's local position, captured at drag begin so the
    /// grabbed point stays under the finger.
    /// </summary>
    private Vector2 touchPosition;

    /// <summary>
    /// Angle in degrees of the line from the first touch to the second, as of the previous frame.
    /// </summary>
    private float rotateAngel;

    private bool IsDoubleTouch;

    private bool IsRotate;

    private bool IsChangeSize;

    /// <summary>
    /// Baselines for the 10-unit change thresholds; they move each time a threshold is crossed.
    /// </summary>
    private Vector2 startScale;

    private Vector3 startRotate;

    public void OnDrag(PointerEventData data)
    {
        if (Input.touchCount == 2)
        {
            return;
        }
        if (!this.isDragBegin)
        {
            return;
        }
        // Example: with the object at (100,50) and the pointer at (300,200) at begin, the offset
        // is (-200,-150); moving the pointer to (310,200) places the object at (110,50).
        this.Target.localPosition = data.position + this.touchPosition;
    }

    private void Start()
    {
        this.Target = base.gameObject.GetComponent<RectTransform>();
        EventTrigger trigger = base.gameObject.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.Drag;
        entry.callback.AddListener(delegate(BaseEventData data)
        {
            this.OnDrag((PointerEventData)data);
        });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.BeginDrag;
        entry.callback.AddListener(delegate(BaseEventData data)
        {
            if (Input.touchCount == 2)
            {
                return;
            }
            this.isDragBegin = true;
            // The pointer is hidden behind the cross icon while dragging, and the icon is shown
            // again at EndDrag.
            this.touchPosition = new Vector2(this.Target.localPosition.x, this.Target.localPosition.y) - ((PointerEventData)data).position;
            this.CrossIco.SetActive(false);
        });
        trigger.triggers.Add(entry);
        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.EndDrag;
        entry.callback.AddListener(delegate(BaseEventData data)
        {
            this.CrossIco.SetActive(true);
            this.isDragBegin = false;
            this.OnPositionChanged.SafeInvoke();
        });
        trigger.triggers.Add(entry);
        this.startScale = this.Target.sizeDelta;
        this.startRotate = this.Target.rotation.eulerAngles;
    }

    private void Update()
    {
        // Gesture-end detection: the first frame without exactly two touches after a two-finger
        // frame reports the accumulated rotate and scale changes once and clears their flags.
        if (this.IsDoubleTouch && Input.touchCount != 2)
        {
            this.IsDoubleTouch = false;
            if (this.IsRotate)
            {
                this.OnRotateChanged.SafeInvoke();
                this.IsRotate = false;
            }
            if (this.IsChangeSize)
            {
                this.OnScaleChanged.SafeInvoke();
                this.IsChangeSize = false;
            }
        }
        if (Input.touchCount == 2)
        {
            this.IsDoubleTouch = true;
            Touch touch = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);
            // Last frame's positions are rebuilt by subtracting deltaPosition, so no state is kept
            // between frames for the pinch.
            Vector2 previousFirst = touch.position - touch.deltaPosition;
            Vector2 previousSecond = touch2.position - touch2.deltaPosition;
            float magnitude = (previousFirst - previousSecond).magnitude;
            float magnitude2 = (touch.position - touch2.position).magnitude;
            // Positive when the fingers move closer together. Example: distance 300 last frame and
            // 320 now gives -20, times 2 gives -40, and SetZoom turns a size of 400 into 440.
            float zoomDelta = magnitude - magnitude2;
            this.SetZoom(zoomDelta * this.zoomSpeed);
            // When a finger has just touched down, only the starting angle is recorded, so the
            // image does not jump by the full finger angle.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                Vector3 direction = touch2.position - touch.position;
                // 57.29578 converts radians to degrees.
                this.rotateAngel = 57.29578f * Mathf.Atan2(direction.y, direction.x);
            }
            else
            {
                Vector3 direction = touch2.position - touch.position;
                float angle = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
                // Adds this frame's change in finger angle to the current z rotation. Example: the
                // fingers go from 30 to 35 degrees and z is 90, giving 95.
                this.SetRotate(this.Target.rotation.eulerAngles.z + angle - this.rotateAngel);
                this.rotateAngel = angle;
            }
        }
    }

    private void SetRotate(float value)
    {
        this.Target.rotation = Quaternion.Euler(0f, 0f, value);
        // The baseline moves to the new rotation after every 10-degree step, so IsRotate only
        // records that some larger rotation happened.
        if (Mathf.Abs(value - this.startRotate.z) > 10f)
        {
            this.IsRotate = true;
            this.startRotate = this.Target.rotation.eulerAngles;
        }
    }

    private void SetZoom(float value)
    {
        // Subtracting the scaled delta makes spreading the fingers grow the image. Example: 790 -
        // (-40) = 830, which is then clamped to 800.
        float num = this.Target.sizeDelta.x - value;
        num = Mathf.Clamp(num, this.ZoomRange.x, this.ZoomRange.y);
        this.Target.sizeDelta = new Vector2(num, num);
        if (Mathf.Abs(this.startScale.x - num) > 10f)
        {
            this.IsChangeSize = true;
            this.startScale = this.Target.sizeDelta;
        }
    }
}
