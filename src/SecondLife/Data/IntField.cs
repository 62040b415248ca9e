using System;
using Newtonsoft.Json;

namespace SecondLife.Data
{
    /// <summary>
    /// 整数属性
    /// A player's whole-number attribute (age, health, mood …): its value kept within Min and Max.
    /// </summary>
    public class IntField
    {
        [JsonProperty]
        private int m_Value;

        /// <summary>Called with the change after the value changes.</summary>
        [JsonIgnore]
        public Action<int> UIMsgAction;

        [JsonProperty]
        public int Min { get; private set; }

        [JsonProperty]
        public int Max { get; private set; }

        /// <summary>The value; a value set outside Min..Max is kept at the nearer end.</summary>
        [JsonIgnore]
        public int Value
        {
            get => m_Value;
            set
            {
                int clamped = Math.Clamp(value, Min, Max);
                int change = clamped - m_Value;
                m_Value = clamped;
                if (change != 0)
                {
                    UIMsgAction?.Invoke(change);
                }
            }
        }

        internal IntField(int value, int min, int max)
        {
            Min = min;
            Max = max;
            m_Value = Math.Clamp(value, min, max);
        }

        [JsonConstructor]
        private IntField()
        {
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
}
