using System.Collections.Generic;
using Newtonsoft.Json;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 基金
    /// A fund of the market: its price before its first year on the chart (FondPrice), its change of each year as a
    /// fraction (Datas, the last is this year's) and what the player traded in each of those years.
    /// </summary>
    public class StockFondsInfo
    {
        [JsonProperty]
        public string Name { get; internal set; }

        [JsonProperty]
        public string Code { get; internal set; }

        [JsonProperty]
        public float FondPrice { get; internal set; }

        [JsonProperty]
        public List<float> Datas { get; private set; } = new List<float>();

        [JsonProperty]
        public List<BuySellData> BuySellDatas { get; private set; } = new List<BuySellData>();
    }
}
