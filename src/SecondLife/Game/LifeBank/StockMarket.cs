using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 股票基金市场
    /// The market of a life: its stocks and funds with the charts of their last years, the market index (the stocks'
    /// mean price of each year), and what the player holds. Prices move once a year; a trade moves the player's cash.
    /// </summary>
    public class StockMarket
    {
        /// <summary>The years a chart shows.</summary>
        private const int ChartYears = 10;

        /// <summary>A stock's yearly change, as a fraction of its price.</summary>
        private const float StockMinChange = -0.2f;

        private const float StockMaxChange = 0.25f;

        /// <summary>A fund's yearly change.</summary>
        private const float FundMinChange = -0.08f;

        private const float FundMaxChange = 0.12f;

        /// <summary>The chance in percent that a stock is suspended at the turn of a year, and the years it stays so.</summary>
        private const int SuspensionChance = 5;

        private const int SuspensionYears = 2;

        private const float MinPrice = 0.01f;

        /// <summary>The answer of a trade the player can't make (not enough cash, shares or holding).</summary>
        public const int NotTraded = -1;

        [JsonProperty]
        public Dictionary<string, StockInfo> Stocks { get; private set; } = new Dictionary<string, StockInfo>();

        [JsonProperty]
        public Dictionary<string, StockFondsInfo> Funds { get; private set; } = new Dictionary<string, StockFondsInfo>();

        [JsonProperty]
        public Dictionary<string, HoldStock> HoldStocks { get; private set; } = new Dictionary<string, HoldStock>();

        [JsonProperty]
        public Dictionary<string, HoldFunds> HoldFunds { get; private set; } = new Dictionary<string, HoldFunds>();

        /// <summary>What the player's funds earned in all, those sold since included.</summary>
        [JsonProperty]
        public long TotalEarn { get; private set; }

        [JsonProperty]
        public List<float> IndexDatas { get; private set; } = new List<float>();

        /// <summary>The market of the table, with the years before the life's first already on its charts.</summary>
        public static StockMarket Create(StockDatabase table, IFixedRandom random)
        {
            var market = new StockMarket();
            foreach (var row in table.Stocks)
            {
                var stock = new StockInfo { Name = row.Name, CompannyCode = row.Code, NumberOfRemainingStock = row.Shares };
                stock.Datas.Add(new StockInfo.StockData { Price = row.Price });
                stock.BuySellDatas.Add(new BuySellData());
                market.Stocks.Add(row.Name, stock);
            }
            foreach (var row in table.Funds)
            {
                market.Funds.Add(row.Name, new StockFondsInfo { Name = row.Name, Code = row.Code, FondPrice = row.Price });
            }
            market.IndexDatas.Add(market.Stocks.Values.Average(stock => stock.CurrentPrice));
            for (int year = 1; year < ChartYears; year++)
            {
                market.NextYear(table, random);
            }
            return market;
        }

        /// <summary>The years the stock can't be traded: 0 when it can.</summary>
        public int CheckStockState(string stockName)
        {
            return Stocks[stockName].RemainingStopTransactionTimes;
        }

        /// <summary>The fee of buying a fund for this money: 0.1%, 0.06% above 1 000 000, rounded up.</summary>
        public static long FundsTariff(long money)
        {
            return (long)Math.Ceiling(money > 1000000 ? money * 0.0006 : money * 0.001);
        }

        /// <summary>The fee of selling stocks for this money: 0.1%, rounded down.</summary>
        public static long StockTariff(long money)
        {
            return (long)Math.Floor(money * 0.001);
        }

        /// <summary>
        /// Buys num shares for money, or sells them for money less the fee: the stock's trading state when it can't
        /// be traded, NotTraded when the player lacks the cash, the shares on sale or the shares held, else 0.
        /// </summary>
        internal int TradeStock(LifePlayer player, string stockName, int num, long money, bool isBuy)
        {
            var stock = Stocks[stockName];
            int state = CheckStockState(stockName);
            if (state != 0)
            {
                return state;
            }
            HoldStocks.TryGetValue(stockName, out var hold);
            var year = stock.BuySellDatas[stock.BuySellDatas.Count - 1];
            if (isBuy)
            {
                if (num <= 0 || num > stock.NumberOfRemainingStock || money > player.Money.Value)
                {
                    return NotTraded;
                }
                if (hold == null)
                {
                    HoldStocks[stockName] = hold = new HoldStock();
                }
                player.Money.Value -= money;
                hold.HoldNumber += num;
                hold.TransactionRecords.Add(new Life.TransactionRecord { Price = money, Number = num });
                stock.NumberOfRemainingStock -= num;
                year.BuyMoney += money;
                return 0;
            }
            if (hold == null || num <= 0 || num > hold.HoldNumber)
            {
                return NotTraded;
            }
            player.Money.Value += money - StockTariff(money);
            hold.HoldNumber -= num;
            if (hold.HoldNumber == 0)
            {
                HoldStocks.Remove(stockName);
            }
            year.SoldMoney += money;
            return 0;
        }

        /// <summary>Puts money into the fund, less the fee, or takes money out of it; false when the cash or the holding is short.</summary>
        internal bool TradeFunds(LifePlayer player, string fundName, long money, bool isBuy)
        {
            var fund = Funds[fundName];
            HoldFunds.TryGetValue(fundName, out var hold);
            var year = fund.BuySellDatas[fund.BuySellDatas.Count - 1];
            if (isBuy)
            {
                if (money <= 0 || money > player.Money.Value)
                {
                    return false;
                }
                if (hold == null)
                {
                    HoldFunds[fundName] = hold = new HoldFunds();
                }
                player.Money.Value -= money;
                hold.HoldMoney += money - FundsTariff(money);
                year.BuyMoney += money;
                return true;
            }
            if (hold == null || money <= 0 || money > hold.HoldMoney)
            {
                return false;
            }
            player.Money.Value += money;
            hold.HoldMoney -= money;
            if (hold.HoldMoney == 0)
            {
                HoldFunds.Remove(fundName);
            }
            year.SoldMoney += money;
            return true;
        }

        /// <summary>
        /// The turn of the year: each stock moves, or is suspended, or counts down its suspension, and puts its shares
        /// on sale again; each fund moves and the money in it with it; the index takes the new prices.
        /// </summary>
        internal void NextYear(StockDatabase table, IFixedRandom random)
        {
            foreach (var stock in Stocks.Values)
            {
                float price = stock.CurrentPrice;
                if (stock.RemainingStopTransactionTimes > 0)
                {
                    stock.RemainingStopTransactionTimes--;
                }
                else if (random.Range(0, 100) < SuspensionChance)
                {
                    stock.RemainingStopTransactionTimes = SuspensionYears;
                }
                else
                {
                    price = Math.Max(MinPrice, (float)Math.Round(price * (1 + random.Range(StockMinChange, StockMaxChange)), 2));
                }
                stock.CurrentStockState = stock.RemainingStopTransactionTimes > 0 ? StockInfo.StockState.Suspension : StockInfo.StockState.Normal;
                stock.NumberOfRemainingStock = table.Stocks.Find(row => row.Name == stock.Name).Shares;
                stock.Datas.Add(new StockInfo.StockData { Price = price });
                stock.BuySellDatas.Add(new BuySellData());
                if (stock.Datas.Count > ChartYears)
                {
                    stock.Datas.RemoveAt(0);
                    stock.BuySellDatas.RemoveAt(0);
                }
            }
            foreach (var fund in Funds.Values)
            {
                float rate = (float)Math.Round(random.Range(FundMinChange, FundMaxChange), 4);
                fund.Datas.Add(rate);
                fund.BuySellDatas.Add(new BuySellData());
                if (fund.Datas.Count > ChartYears)
                {
                    fund.FondPrice *= 1 + fund.Datas[0];
                    fund.Datas.RemoveAt(0);
                    fund.BuySellDatas.RemoveAt(0);
                }
                if (HoldFunds.TryGetValue(fund.Name, out var hold))
                {
                    long gain = (long)Math.Round(hold.HoldMoney * (double)rate);
                    hold.HoldMoney += gain;
                    hold.FondsYear = gain;
                    hold.TotalEarn += gain;
                    TotalEarn += gain;
                }
            }
            IndexDatas.Add(Stocks.Values.Average(stock => stock.CurrentPrice));
            if (IndexDatas.Count > ChartYears)
            {
                IndexDatas.RemoveAt(0);
            }
        }
    }
}
