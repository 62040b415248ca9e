using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SecondLife.UI
{
    /// <summary>
    /// 数量控件
    /// An amount between a least and a most, in a dialog: a Value field a person can type into, a Sub button
    /// and an Add button that move it by a step. A typed amount is put back into the bounds when the typing
    /// ends; text that is no number gives the amount back.
    /// </summary>
    public class CountControl
    {
        private long m_Min;
        private long m_Max;
        private long m_Value;
        private int m_Step;
        private Action<long> m_OnValueChanged;
        private Action m_OnBeforeChange;

        /// <summary>The amount as text; callers read it with long.Parse(Value.text).</summary>
        public TMP_InputField Value { get; private set; }

        /// <summary>Builds the control's nodes under node: Sub, Value and Add.</summary>
        internal void Build(Transform node, long start, long min, long max, int step, Action<long> onValueChanged, Action onBeforeChange)
        {
            m_Min = min;
            m_Max = max;
            m_Value = start;
            m_Step = step;
            m_OnValueChanged = onValueChanged;
            m_OnBeforeChange = onBeforeChange;
            AddButton(node, "Sub", "-", -1);
            var valueNode = new GameObject("Value", typeof(RectTransform));
            valueNode.transform.SetParent(node, false);
            Value = valueNode.AddComponent<TMP_InputField>();
            Value.contentType = TMP_InputField.ContentType.IntegerNumber;
            Value.SetTextWithoutNotify(start.ToString(CultureInfo.InvariantCulture));
            Value.onEndEdit.AddListener(OnEndEdit);
            AddButton(node, "Add", "+", 1);
        }

        public long GetCurValue()
        {
            return m_Value;
        }

        /// <summary>Lowers or raises the most; an amount above it comes down to it.</summary>
        public void SetMaxValue(long max)
        {
            m_Max = max;
            if (m_Value > max)
            {
                Set(max);
            }
        }

        private void AddButton(Transform node, string name, string label, int direction)
        {
            var buttonNode = new GameObject(name, typeof(RectTransform));
            buttonNode.transform.SetParent(node, false);
            var labelNode = new GameObject("Text", typeof(RectTransform));
            labelNode.transform.SetParent(buttonNode.transform, false);
            labelNode.AddComponent<TextMeshProUGUI>().text = label;
            buttonNode.AddComponent<Button>().onClick.AddListener(() =>
            {
                m_OnBeforeChange?.Invoke();
                Set(m_Value + direction * m_Step);
            });
        }

        private void OnEndEdit(string text)
        {
            m_OnBeforeChange?.Invoke();
            Set(long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var typed) ? typed : m_Value);
        }

        /// <summary>Puts amount into the bounds and shows it; the change callback hears of a new amount.</summary>
        private void Set(long amount)
        {
            amount = Math.Max(m_Min, Math.Min(m_Max, amount));
            Value.SetTextWithoutNotify(amount.ToString(CultureInfo.InvariantCulture));
            if (amount == m_Value)
            {
                return;
            }
            m_Value = amount;
            m_OnValueChanged?.Invoke(amount);
        }
    }
}
