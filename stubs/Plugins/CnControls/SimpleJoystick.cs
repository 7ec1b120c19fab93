// Stand-in for the CN Controls kit's SimpleJoystick and DpadAxis: a joystick whose drag offset from the press point,
// limited to MovementRange, sets the horizontal and vertical axes in -1..1; a d-pad button that sets its axis while pressed.
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class SimpleJoystick : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		public float MovementRange = 50f;
		public string HorizontalAxisName = "Horizontal";
		public string VerticalAxisName = "Vertical";

		protected VirtualAxis HorizintalAxis;
		protected VirtualAxis VerticalAxis;
		private Vector2 m_pressPosition;

		protected virtual void OnEnable()
		{
			HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
			VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			m_pressPosition = eventData.position;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Vector2 offset = Vector2.ClampMagnitude(eventData.position - m_pressPosition, MovementRange);
			HorizintalAxis.Value = offset.x / MovementRange;
			VerticalAxis.Value = offset.y / MovementRange;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			HorizintalAxis.Value = 0f;
			VerticalAxis.Value = 0f;
		}
	}

	public class DpadAxis : MonoBehaviour
	{
		public string AxisName;
		public float AxisMultiplier = 1f;

		private VirtualAxis m_axis;
		private int m_pointerId = -1;

		public RectTransform RectTransform { get { return GetComponent<RectTransform>(); } }

		public void Press(Vector2 screenPoint, Camera eventCamera, int pointerId)
		{
			m_axis = m_axis ?? new VirtualAxis(AxisName);
			m_axis.Value = AxisMultiplier;
			m_pointerId = pointerId;
		}

		public void TryRelease(int pointerId)
		{
			if (m_pointerId == pointerId && m_axis != null)
			{
				m_axis.Value = 0f;
				m_pointerId = -1;
			}
		}
	}
}
