using Newtonsoft.Json;

namespace SecondLife.Data
{
    /// <summary>
    /// 长整数属性
    /// A player's amount that has no bounds (money).
    /// </summary>
    public class LongField
    {
        [JsonProperty]
        public long Value { get; set; }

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
