// Stand-in for UnityEngine.UI.Scrollbar: a 0..1 value (in steps if numberOfSteps > 1); onValueChanged fires on change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value;
        private int m_NumberOfSteps;
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1)
                    v = MathF.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value);
        }

        public int numberOfSteps
        {
            get => m_NumberOfSteps;
            set
            {
                m_NumberOfSteps = value;
                Set(m_Value);
            }
        }

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback = true)
        {
            float before = m_Value;
            m_Value = Math.Clamp(input, 0f, 1f);
            if (before == value)
                return;
            if (sendCallback)
                m_OnValueChanged.Invoke(value);
        }
    }
}
