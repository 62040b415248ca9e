// Stand-in for UnityEngine.UI.Scrollbar: a 0..1 value; onValueChanged fires on change.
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
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set => Set(value);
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
