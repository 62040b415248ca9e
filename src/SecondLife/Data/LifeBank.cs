using Newtonsoft.Json;

namespace SecondLife.Data
{
    /// <summary>
    /// 银行账户
    /// The self player's bank account; its balance earns the life's deposit rate each year.
    /// </summary>
    public class LifeBank
    {
        /// <summary>The balance.</summary>
        [JsonProperty]
        public long Money { get; internal set; }
    }
}
