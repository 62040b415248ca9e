using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SecondLife.Game.LifeMiniGame
{
    /// <summary>
    /// 方向盘
    /// The road test's steering wheel: while it works, a drag turns it up to maximumSteeringAngle either way, and let
    /// go it turns back to the middle at wheelReleasedSpeed degrees a second. Each listener hears the turn as a share
    /// from -1 (full left) to 1 (full right).
    /// </summary>
    public class CarTouch : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public float maximumSteeringAngle;

        public float wheelReleasedSpeed;

        private Action<float> m_WheelAngleCallback;

        private bool m_Working;

        private bool m_Held;

        private float m_Angle;

        /// <summary>Adds a listener of the wheel's turn.</summary>
        public void SetWheelAngleCallback(Action<float> callback)
        {
            m_WheelAngleCallback += callback;
        }

        public void SetWorkState(bool working)
        {
            m_Working = working;
            m_Held = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Held = m_Working;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_Held = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Held)
            {
                SetAngle(m_Angle + eventData.delta.x);
            }
        }

        private void Update()
        {
            if (m_Working && !m_Held && m_Angle != 0)
            {
                float back = wheelReleasedSpeed * Time.deltaTime;
                SetAngle(Mathf.Abs(m_Angle) <= back ? 0 : m_Angle - Math.Sign(m_Angle) * back);
            }
        }

        private void SetAngle(float angle)
        {
            m_Angle = Mathf.Clamp(angle, -maximumSteeringAngle, maximumSteeringAngle);
            transform.localEulerAngles = new Vector3(0, 0, -m_Angle);
            m_WheelAngleCallback?.Invoke(maximumSteeringAngle > 0 ? m_Angle / maximumSteeringAngle : 0);
        }
    }
}
