using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Data;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 持有股票
    /// The shares the player holds of a stock, and the purchases that made them.
    /// </summary>
    public class HoldStock
    {
        [JsonProperty]
        public int HoldNumber { get; internal set; }

        [JsonProperty]
        public List<Life.TransactionRecord> TransactionRecords { get; private set; } = new List<Life.TransactionRecord>();
    }
}
