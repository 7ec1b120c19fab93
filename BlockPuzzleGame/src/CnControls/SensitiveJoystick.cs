using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class SensitiveJoystick : SimpleJoystick
    {
        /// <summary>
        /// The default curve is linear from (0,0) to (1,1), so output equals input until the curve
        /// is edited.
        /// </summary>
        public AnimationCurve SensitivityCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            var x = HorizintalAxis.Value;
            var y = VerticalAxis.Value;

            // The curve is applied to the magnitude and the sign is put back: x = -0.5 becomes
            // -Curve(0.5). Mathf.Sign(0) is 1.
            var sx = Mathf.Sign(x);
            var sy = Mathf.Sign(y);

            HorizintalAxis.Value = sx * SensitivityCurve.Evaluate(sx * x);
            VerticalAxis.Value = sy * SensitivityCurve.Evaluate(sy * y);
        }
    }
}
