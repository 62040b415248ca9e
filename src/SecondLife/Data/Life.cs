using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Evnets;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeQuestion;
using SecondLife.Game.LifeStickers;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生
    /// The one life being played: its self player, the years it has run, the behaviours triggered this year (each
    /// with a count and the data it left), its history, the year's bill, the self player's bank account and its
    /// market of stocks and funds. Kept by the repository and saved with the world.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Life : AggregateRoot
    {
        /// <summary>Event names raised on the event dispatcher for the entrance to open a panel.</summary>
        public const string OpenBagPanel = "Life.OpenBagPanel";

        public const string OpenLotteryPanel = "Life.OpenLotteryPanel";

        public const string OpenRelationshipPanel = "Life.OpenRelationshipPanel";

        public const string PutTapSorce = "Life.PutTapSorce";

        public const string BackToMainPanel = "Life.BackToMainPanel";

        public const string SingTestBackToMain = "Life.SingTestBackToMain";

        public const string DanceTestBackToMain = "Life.DanceTestBackToMain";

        public const string SignRaceContractBackToMain = "Life.SignRaceContractBackToMain";

        /// <summary>The behaviour of the year that the player went into an activity.</summary>
        public const string EnteredActivity = "Life.EnteredActivity";

        /// <summary>Event names raised on the event dispatcher when the player's stocks or funds change; the sender is the stock's or fund's name.</summary>
        public const string StockModifyEvent = "Life.StockModifyEvent";

        public const string FundsModifyEvent = "Life.FundsModifyEvent";

        /// <summary>The lowest and highest yearly deposit rate.</summary>
        private const double MinDepositRate = 0.01;

        private const double MaxDepositRate = 0.04;

        [JsonProperty]
        private Dictionary<string, Behavior> m_Behaviors = new Dictionary<string, Behavior>();

        [JsonProperty]
        private List<HistoryRecord> m_HistoryRecords = new List<HistoryRecord>();

        [JsonProperty]
        private List<HistoryRecord> m_NewHistoryRecords = new List<HistoryRecord>();

        [JsonProperty]
        private StockMarket m_StockMarket;

        /// <summary>The life in play; null before one is created or loaded.</summary>
        public static Life CurrentLife { get; set; }

        /// <summary>The ID of the self player.</summary>
        [JsonProperty]
        internal int PlayerID { get; set; }

        /// <summary>The years the life has run.</summary>
        [JsonProperty]
        internal int GameTime { get; set; }

        /// <summary>Which life of the save this is (周目): 1 for the first, one more for each new life.</summary>
        [JsonProperty]
        public int CurrentWeekOrder { get; internal set; }

        /// <summary>The self player's bank account.</summary>
        [JsonProperty]
        public LifeBank PlayerBank { get; private set; } = new LifeBank();

        /// <summary>The interest the bank pays this year, as a fraction of the balance.</summary>
        [JsonProperty]
        public double DepositRate { get; private set; }

        /// <summary>The year's income by the bill entry's text.</summary>
        [JsonProperty]
        public Dictionary<string, long> IncomeDictionary { get; private set; } = new Dictionary<string, long>();

        /// <summary>The year's spending by the bill entry's text: the amount, and whether it was for the family.</summary>
        [JsonProperty]
        public Dictionary<string, KeyValuePair<long, bool>> ExpenditureDictionary { get; private set; } = new Dictionary<string, KeyValuePair<long, bool>>();

        /// <summary>The market, opened the first time it is asked for.</summary>
        private StockMarket Market => m_StockMarket ??= StockMarket.Create(DatabaseSet.GetDatabase<StockDatabase>(), App.Make<IFixedRandom>());

        public Dictionary<string, StockInfo> StockMarketDetail => Market.Stocks;

        public Dictionary<string, StockFondsInfo> FondsMarketDetail => Market.Funds;

        public Dictionary<string, HoldStock> HoldStockDetail => Market.HoldStocks;

        public Dictionary<string, HoldFunds> HoldFundsDetail => Market.HoldFunds;

        /// <summary>What the player's funds earned in all.</summary>
        public long TotalEarn => Market.TotalEarn;

        /// <summary>
        /// Takes up the life the store's current world holds: Life.CurrentLife and LifePlayer.SelfPlayer come from
        /// it (null when the world holds none).
        /// </summary>
        public static void Load()
        {
            var repository = (Repository)App.Make<IRepository>();
            repository.Load();
            CurrentLife = repository.GetAll<Life>().FirstOrDefault();
            LifePlayer.SelfPlayer = CurrentLife == null ? null : repository.Get<LifePlayer>(CurrentLife.PlayerID);
        }

        /// <summary>
        /// Records that the behaviour happened this year, keeping the data given (none keeps what it had) and, when
        /// addCount, counting it once more. It holds until the next year or ClearTirggerBehavior.
        /// </summary>
        public void TriggerBehavior(string key, object userData = null, bool addCount = true)
        {
            if (!m_Behaviors.TryGetValue(key, out var behavior))
            {
                m_Behaviors[key] = behavior = new Behavior();
            }
            if (userData != null)
            {
                behavior.UserData = userData;
            }
            if (addCount)
            {
                behavior.Count++;
            }
        }

        public bool IsBehaviorTriggered(string key)
        {
            return m_Behaviors.ContainsKey(key);
        }

        /// <summary>The data the behaviour left this year; null when it has none or did not happen.</summary>
        public object GetTriggerBehaviorUserData(string key)
        {
            return m_Behaviors.TryGetValue(key, out var behavior) ? behavior.UserData : null;
        }

        /// <summary>How many times the behaviour was counted this year.</summary>
        public int GetTriggerBehaviorCount(string key)
        {
            return m_Behaviors.TryGetValue(key, out var behavior) ? behavior.Count : 0;
        }

        /// <summary>The behaviour's count and data; null when it did not happen this year.</summary>
        public BehaviorTriggerInfo? GetBehaviorTriggerInfo(string key)
        {
            if (!m_Behaviors.TryGetValue(key, out var behavior))
            {
                return null;
            }
            return new BehaviorTriggerInfo { Count = behavior.Count, UserData = behavior.UserData };
        }

        /// <summary>Replaces the data of a behaviour that happened this year; does nothing otherwise.</summary>
        public void ChangeTriggerBehaviorData(string key, object userData)
        {
            if (m_Behaviors.TryGetValue(key, out var behavior))
            {
                behavior.UserData = userData;
            }
        }

        /// <summary>Forgets the behaviour, as if it had not happened this year.</summary>
        public void ClearTirggerBehavior(string key)
        {
            m_Behaviors.Remove(key);
        }

        /// <summary>Adds a line to the history; it is kept at the self player's present age by FlushHistoryRecords.</summary>
        public void HistoryRecordAdd(string content, EnumDecsribeStyle decsribeStyle = EnumDecsribeStyle.Normal,
            EnumStickersUse stickersUse = EnumStickersUse.None, string stickerParam = null)
        {
            m_NewHistoryRecords.Add(new HistoryRecord
            {
                Content = content,
                DecsribeStyle = decsribeStyle,
                StickersUse = stickersUse,
                StickerParam = stickerParam,
            });
        }

        /// <summary>Files the lines added since the last flush under the self player's present age.</summary>
        public void FlushHistoryRecords()
        {
            int age = LifePlayer.SelfPlayer?.Age.Value ?? 0;
            foreach (var record in m_NewHistoryRecords)
            {
                record.Age = age;
                m_HistoryRecords.Add(record);
            }
            m_NewHistoryRecords.Clear();
        }

        /// <summary>Adds money to the year's bill under the entry: income when it is positive, spending when negative.</summary>
        public void RecordBill(EnumBillEntry entry, long money, bool isFamily = false)
        {
            string name = CoreMain.Loc.GS("[EnumBillEntry." + entry + "]");
            if (money >= 0)
            {
                IncomeDictionary.TryGetValue(name, out long income);
                IncomeDictionary[name] = income + money;
                return;
            }
            ExpenditureDictionary.TryGetValue(name, out var expenditure);
            ExpenditureDictionary[name] = new KeyValuePair<long, bool>(expenditure.Key - money, isFamily);
        }

        public long GetTotalIncome()
        {
            return IncomeDictionary.Values.Sum();
        }

        public long GetTotalExpenditure()
        {
            return ExpenditureDictionary.Values.Sum(expenditure => expenditure.Key);
        }

        /// <summary>Puts money from the self player's cash into the bank; false for no money or more than the cash.</summary>
        public bool Ersparnisse(long money)
        {
            var player = LifePlayer.SelfPlayer;
            if (money <= 0 || money > player.Money.Value)
            {
                return false;
            }
            player.Money.Value -= money;
            PlayerBank.Money += money;
            SaveBankTransfer(player, money);
            return true;
        }

        /// <summary>Takes money from the bank into the self player's cash; false for no money or more than the balance.</summary>
        public bool Abheben(long money)
        {
            var player = LifePlayer.SelfPlayer;
            if (money <= 0 || money > PlayerBank.Money)
            {
                return false;
            }
            PlayerBank.Money -= money;
            player.Money.Value += money;
            SaveBankTransfer(player, -money);
            return true;
        }

        private static void SaveBankTransfer(LifePlayer player, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventBankTransfer>(player.ID);
            ev.FillData(money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The art training classes to be joined: the singing and dance classes of the family table, or those of the
        /// art already trained in.
        /// </summary>
        public List<LifePlayer.DoingFamilyTrainingThing> GetArtAvailableTrainings(ArtType joined)
        {
            var family = DatabaseSet.GetDatabase<FamilyDatabase>();
            var items = joined == ArtType.Sing ? family.SingTrainingItems
                : joined == ArtType.Dance ? family.DanceTrainingItems
                : family.SingTrainingItems.Concat(family.DanceTrainingItems).ToList();
            return items.Select(item => new LifePlayer.DoingFamilyTrainingThing
            {
                GUID = item.TrainGuid, Name = item.Name, Cost = item.Cost, NeedYear = item.NeedYear, RemainingYears = item.NeedYear,
            }).ToList();
        }

        /// <summary>The art class is paid: by the living mother, else the living father, else the self player.</summary>
        public void PayForArtClass(int cost)
        {
            var self = LifePlayer.SelfPlayer;
            var payer = new[] { self.Mother, self.Father }.FirstOrDefault(p => p != null && !p.IsDead) ?? self;
            payer.MoneyModifyEvent(-cost);
        }

        /// <summary>The art card of this ID that the art class offers this year.</summary>
        public StudyThing GetYearsArtClasssItem(ArtType artType, int id)
        {
            return DatabaseSet.GetDatabase<UniversityDatabase>().GetArtStudyThing(artType, id);
        }

        /// <summary>The years the stock can't be traded: 0 when it can.</summary>
        public int CheckStockState(string stockName)
        {
            return Market.CheckStockState(stockName);
        }

        /// <summary>
        /// The self player buys num shares of the stock for money, or sells them for it (less the fee): 0 when done,
        /// else the years the stock can't be traded, or StockMarket.NotTraded.
        /// </summary>
        public static int BuyStock(Life life, string stockName, int num, long money, bool isBuy = true)
        {
            var player = LifePlayer.SelfPlayer;
            int result = life.Market.TradeStock(player, stockName, num, money, isBuy);
            if (result == 0)
            {
                SaveInvestment(player, stockName, num, money, isBuy);
                StockModifyEvent.LifeEventDispatcherRaiseEvent(stockName);
            }
            return result;
        }

        /// <summary>The self player puts money into the fund (less the fee), or takes it out.</summary>
        public static void BuyFunds(Life life, string fundName, long money, bool isBuy = true)
        {
            var player = LifePlayer.SelfPlayer;
            if (life.Market.TradeFunds(player, fundName, money, isBuy))
            {
                SaveInvestment(player, fundName, 0, money, isBuy);
                FundsModifyEvent.LifeEventDispatcherRaiseEvent(fundName);
            }
        }

        private static void SaveInvestment(LifePlayer player, string name, int num, long money, bool isBuy)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventInvestment>(player.ID);
            ev.FillData(name, num, money, isBuy);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The market index of each year on the chart, the last this year's.</summary>
        public List<float> GetStockMarketTotalData()
        {
            return new List<float>(Market.IndexDatas);
        }

        public float GetAllStockCurrentPrice()
        {
            return Market.IndexDatas[Market.IndexDatas.Count - 1];
        }

        public float GetAllStockYesterdayPrice()
        {
            var index = Market.IndexDatas;
            return index[Math.Max(0, index.Count - 2)];
        }

        public float GetAllStockHighestPrice()
        {
            return Market.IndexDatas.Max();
        }

        public float GetAllStockLowestPrice()
        {
            return Market.IndexDatas.Min();
        }

        /// <summary>Rolls this year's deposit rate.</summary>
        internal void RollDepositRate(IFixedRandom random)
        {
            DepositRate = random.Range(MinDepositRate, MaxDepositRate);
        }

        /// <summary>
        /// The turn of the year: the behaviours and the bill of the year are forgotten, the bank balance earns this
        /// year's interest, the loans take their part of the year, the next year's rate is rolled and the market moves.
        /// </summary>
        internal void NextYear(IFixedRandom random)
        {
            GameTime++;
            m_Behaviors.Clear();
            IncomeDictionary.Clear();
            ExpenditureDictionary.Clear();
            PlayerBank.Money += (long)Math.Round(PlayerBank.Money * DepositRate);
            PlayerBank.NextYear(LifePlayer.SelfPlayer);
            RollDepositRate(random);
            m_StockMarket?.NextYear(DatabaseSet.GetDatabase<StockDatabase>(), random);
        }

        /// <summary>A behaviour's count and data.</summary>
        public struct BehaviorTriggerInfo
        {
            public int Count;

            public object UserData;
        }

        /// <summary>A behaviour of the year; its data is saved with its type so that it loads back as it was.</summary>
        private class Behavior
        {
            public int Count;

            [JsonIgnore]
            public object UserData;

            public string DataType;

            public string DataJson;

            [OnSerializing]
            private void OnSerializing(StreamingContext context)
            {
                DataType = UserData == null ? null : SQLLiteEventStore.TypeName(UserData.GetType());
                DataJson = UserData == null ? null : JsonConvert.SerializeObject(UserData);
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                if (DataType == null)
                {
                    return;
                }
                var type = Type.GetType(DataType);
                if (type == null)
                {
                    Debug.LogError("The saved data of a behaviour has an unknown type: " + DataType);
                    return;
                }
                UserData = JsonConvert.DeserializeObject(DataJson, type);
            }
        }

        /// <summary>A purchase of shares: what they cost in all (Price) and how many (Number).</summary>
        public class TransactionRecord
        {
            public long Price;

            public int Number;
        }

        /// <summary>A line of the history.</summary>
        private class HistoryRecord
        {
            public int Age;

            public string Content;

            public EnumDecsribeStyle DecsribeStyle;

            public EnumStickersUse StickersUse;

            public string StickerParam;
        }
    }
}
