using Newtonsoft.Json;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 买卖记录
    /// What the player bought and sold of a stock or fund in one year of its chart.
    /// </summary>
    public class BuySellData
    {
        [JsonProperty]
        public long BuyMoney { get; internal set; }

        [JsonProperty]
        public long SoldMoney { get; internal set; }
    }
}
