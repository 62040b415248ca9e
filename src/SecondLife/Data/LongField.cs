using Newtonsoft.Json;

namespace SecondLife.Data
{
    /// <summary>
    /// 长整数属性
    /// A player's amount that has no bounds (money).
    /// </summary>
    public class LongField
    {
        [JsonProperty("Value")]
        private long m_Value;

        /// <summary>Called with the change after the value changes.</summary>
        [JsonIgnore]
        public System.Action<long> UIMsgAction;

        [JsonIgnore]
        public long Value
        {
            get => m_Value;
            set
            {
                long change = value - m_Value;
                m_Value = value;
                if (change != 0)
                {
                    UIMsgAction?.Invoke(change);
                }
            }
        }

        internal LongField(long value)
        {
            Value = value;
        }

        [JsonConstructor]
        private LongField()
        {
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
