using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 股票
    /// A stock of the market: its price of each year (the last is this year's), what the player traded in each of
    /// those years, the shares still on sale this year and its trading state. A suspended stock keeps its price and
    /// can't be traded; RemainingStopTransactionTimes counts the years until it can again.
    /// </summary>
    public class StockInfo
    {
        public enum StockState
        {
            Normal,
            Suspension,
        }

        /// <summary>The price of one year.</summary>
        public class StockData
        {
            public float Price;
        }

        [JsonProperty]
        public string Name { get; internal set; }

        [JsonProperty]
        public string CompannyCode { get; internal set; }

        [JsonProperty]
        public List<StockData> Datas { get; private set; } = new List<StockData>();

        [JsonProperty]
        public List<BuySellData> BuySellDatas { get; private set; } = new List<BuySellData>();

        [JsonProperty]
        public StockState CurrentStockState { get; internal set; }

        [JsonProperty]
        public int RemainingStopTransactionTimes { get; internal set; }

        [JsonProperty]
        public int NumberOfRemainingStock { get; internal set; }

        public float CurrentPrice => Datas[Datas.Count - 1].Price;

        /// <summary>Last year's price; this year's for a stock with no year before.</summary>
        public float LastPrice => Datas.Count > 1 ? Datas[Datas.Count - 2].Price : CurrentPrice;

        /// <summary>This year's opening price: last year's close.</summary>
        public float Opening => LastPrice;

        public float Highest => Datas.Max(data => data.Price);

        public float Lowest => Datas.Min(data => data.Price);

        public float LastPriceError => CurrentPrice - LastPrice;

        /// <summary>This year's change as a fraction of last year's price.</summary>
        public float LastPercentError => LastPriceError / LastPrice;
    }
}
