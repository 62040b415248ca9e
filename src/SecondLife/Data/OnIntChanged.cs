using System;
using Newtonsoft.Json;

namespace SecondLife.Data
{
    /// <summary>
    /// 可变上限整数
    /// A whole-number value kept within Min and a Max that the game may raise (a racer's salary cap, a car's limits).
    /// </summary>
    public class OnIntChanged
    {
        [JsonProperty]
        private int m_Value;

        [JsonProperty]
        public int Min { get; private set; }

        /// <summary>The upper bound; lowering it below the value lowers the value with it.</summary>
        [JsonProperty]
        public int Max { get; private set; }

        /// <summary>The value; a value set outside Min..Max is kept at the nearer end.</summary>
        [JsonIgnore]
        public int Value
        {
            get => m_Value;
            set => m_Value = Math.Clamp(value, Min, Math.Max(Min, Max));
        }

        internal OnIntChanged(int value, int min, int max)
        {
            Min = min;
            Max = max;
            Value = value;
        }

        [JsonConstructor]
        private OnIntChanged()
        {
        }

        internal void SetMax(int max)
        {
            Max = max;
            Value = m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
}
