using Newtonsoft.Json;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 持有基金
    /// The player's money in a fund: what it is worth now, what it earned this year and in all.
    /// </summary>
    public class HoldFunds
    {
        [JsonProperty]
        public long HoldMoney { get; internal set; }

        [JsonProperty]
        public long FondsYear { get; internal set; }

        [JsonProperty]
        public long TotalEarn { get; internal set; }
    }
}
