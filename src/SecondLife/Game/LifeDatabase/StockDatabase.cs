using System.Collections.Generic;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 股票基金表
    /// The stocks and funds of the market (Data/StockDatabase.json): a stock's price when the market opens and the
    /// shares it puts on sale each year; a fund's price when the market opens.
    /// </summary>
    public class StockDatabase
    {
        public List<StockRow> Stocks = new List<StockRow>();

        public List<FundRow> Funds = new List<FundRow>();

        public class StockRow
        {
            public string Name;

            public string Code;

            public float Price;

            public int Shares;
        }

        public class FundRow
        {
            public string Name;

            public string Code;

            public float Price;
        }
    }
}
