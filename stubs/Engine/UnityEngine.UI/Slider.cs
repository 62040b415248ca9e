// Stand-in for UnityEngine.UI.Slider: a value kept within minValue..maxValue (whole numbers if asked); onValueChanged fires on change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value)
                    return;
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value)
                    return;
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value)
                    return;
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? MathF.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float ClampValue(float input)
        {
            // Ordering the bounds lets min above max still clamp; for example, min 5 and max 1
            // turn 7 into 5. Unity's Mathf.Clamp does not order them.
            float clamped = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            return m_WholeNumbers ? MathF.Round(clamped) : clamped;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }
    }
}
