using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Evnets;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeQuestion;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeCloth;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeTalent;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeGym;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStickers;
using SecondLife.Game.LifeTalent;
using SecondLife.Game.LifeTombstone;
using SecondLife.Helper;
using SecondLife.Definition.ConstantVariable;
using UnityEngine;
using UnityEngine.AddressableAssets;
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

        /// <summary>The behaviour of the year that the player did something with one of their relatives or friends.</summary>
        public const string NPCInteractiveed = "Life.NPCInteractiveed";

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

        [JsonProperty]
        private FarmMarket m_FarmMarket;

        [JsonProperty]
        private GameCardCollection m_GameCards = new GameCardCollection();

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto, ItemIsReference = true)]
        private List<ItemData> m_HoldItems = new List<ItemData>();

        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto, ItemIsReference = true)]
        private List<ItemData> m_HoldBoxItem = new List<ItemData>();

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

        /// <summary>The index of the tombstone style in use (TombstoneTypeDataBase), handed on from life to life.</summary>
        [JsonProperty]
        public int TombstonePanelIdx { get; internal set; }

        /// <summary>The indexes of the tombstone styles unlocked, handed on from life to life.</summary>
        [JsonProperty]
        public List<int> UnlockTombstonePanelIdx { get; internal set; } = new List<int>();

        /// <summary>The ID of the player who inherits the money when the self player dies; 0 for none chosen.</summary>
        [JsonProperty]
        public int TestamentID { get; set; }

        /// <summary>True when the heir was found by the default rule (spouse, eldest child, father, mother), not chosen.</summary>
        [JsonProperty]
        public bool IsTestamentDefaultRule { get; private set; }

        /// <summary>
        /// Those who can be named heir of the player's money: first null (the default rule), then the player's living
        /// relatives and partner, the nearest first.
        /// </summary>
        public static List<LifePlayer> GetTestamentList(LifePlayer player)
        {
            var relatives = new List<LifePlayer> { player.Lover };
            relatives.AddRange(player.Children.OrderByDescending(p => p.Age.Value));
            relatives.Add(player.Father);
            relatives.Add(player.Mother);
            var list = new List<LifePlayer> { null };
            list.AddRange(relatives.Where(p => p != null && !p.IsDead).Distinct());
            return list;
        }

        /// <summary>Names the heir (0 for none), found by the default rule or chosen; saved as an event.</summary>
        public static void ChangeTestamentPlayer(Life life, bool isDefaultRule, int testamentId)
        {
            life.IsTestamentDefaultRule = isDefaultRule;
            life.TestamentID = testamentId;
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventTestament>(life.ID);
            ev.IsDefaultRule = isDefaultRule;
            ev.TestamentID = testamentId;
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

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

        /// <summary>The year's spending that the family paid, by the bill entry's text: who paid it and how much.</summary>
        [JsonProperty]
        public Dictionary<string, KeyValuePair<string, long>> FamilyExpenditureDictionary { get; private set; } = new Dictionary<string, KeyValuePair<string, long>>();

        /// <summary>The gym membership card the self player holds; null for none.</summary>
        [JsonProperty]
        public GymMembersipInfo GymCard { get; private set; }

        /// <summary>The gyms closed, by name, with the years they stay closed.</summary>
        [JsonProperty]
        public Dictionary<string, int> ClosedGym { get; private set; } = new Dictionary<string, int>();

        /// <summary>What the life's special talents change in the activities.</summary>
        [JsonProperty]
        public TalentValue TalentValue { get; private set; } = new TalentValue();

        /// <summary>The items the life holds, one entry for each item and name.</summary>
        public List<ItemData> HoldItems => m_HoldItems;

        /// <summary>The market, opened the first time it is asked for.</summary>
        private StockMarket Market => m_StockMarket ??= StockMarket.Create(DatabaseSet.GetDatabase<StockDatabase>(), App.Make<IFixedRandom>());

        public Dictionary<string, StockInfo> StockMarketDetail => Market.Stocks;

        public Dictionary<string, StockFondsInfo> FondsMarketDetail => Market.Funds;

        public Dictionary<string, HoldStock> HoldStockDetail => Market.HoldStocks;

        public Dictionary<string, HoldFunds> HoldFundsDetail => Market.HoldFunds;

        /// <summary>What the player's funds earned in all.</summary>
        public long TotalEarn => Market.TotalEarn;

        /// <summary>The farming year, opened the first time it is asked for.</summary>
        public FarmMarket FarmMarket => m_FarmMarket ??= FarmMarket.Create(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());

        /// <summary>Each crop's prices: last year, this year, next year's forecast, the base price, the cost of sowing an acre.</summary>
        public Dictionary<string, List<float>> CropsPriceTrend => FarmMarket.CropsPriceTrend;

        public List<string> InfluenceCropsName => FarmMarket.InfluenceCropsName;

        public List<EnumCropsType> InfluenceCropsTypeName => FarmMarket.InfluenceCropsTypeName;

        public List<VillageStallsData> ThisVillageStalls => FarmMarket.ThisVillageStalls;

        public List<VillageStallsData> NextYearVillageStalls => FarmMarket.NextYearVillageStalls;

        public List<CropsOrderData> YearsCropsOrderData => FarmMarket.YearsCropsOrderData;

        public Dictionary<EnumFarmUpLevelConditionMehod, Dictionary<string, int>> CropsStatistics => FarmMarket.CropsStatistics;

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
        /// addCount, counting it once more; the life is saved with it. It holds until the next year or ClearTirggerBehavior.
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
            App.Make<IRepository>().Flush().Forget();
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

        /// <summary>Replaces the data of a behaviour that happened this year, and saves the life; does nothing otherwise.</summary>
        public void ChangeTriggerBehaviorData(string key, object userData)
        {
            if (m_Behaviors.TryGetValue(key, out var behavior))
            {
                behavior.UserData = userData;
                App.Make<IRepository>().Flush().Forget();
            }
        }

        /// <summary>Forgets the behaviour, as if it had not happened this year, and saves the life.</summary>
        public void ClearTirggerBehavior(string key)
        {
            m_Behaviors.Remove(key);
            App.Make<IRepository>().Flush().Forget();
        }

        /// <summary>
        /// Adds a line to the history, saved with the life; it is kept at the self player's present age by
        /// FlushHistoryRecords.
        /// </summary>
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
            App.Make<IRepository>().Flush().Forget();
        }

        /// <summary>
        /// Files the lines added since the last flush under the self player's present age; each joins the lines
        /// shown (HistorysInfo) and is handed to the main screen's history (MonoBridge.GenerateOneRecordCallBack).
        /// </summary>
        public void FlushHistoryRecords()
        {
            int age = LifePlayer.SelfPlayer?.Age.Value ?? 0;
            foreach (var record in m_NewHistoryRecords)
            {
                record.Age = age;
                m_HistoryRecords.Add(record);
                HistorysInfo.Add(record);
                CustomHelper.MonoBridge.GenerateOneRecordCallBack?.Invoke(record.Content, record.DecsribeStyle);
            }
            m_NewHistoryRecords.Clear();
        }

        /// <summary>The lines of the history the main screen shows, oldest first (InitAllHistoryMsgInfo fills it).</summary>
        public List<HistoryRecord> HistorysInfo { get; } = new List<HistoryRecord>();

        /// <summary>Fills HistorysInfo with the filed lines up to the age given (-1: all of them).</summary>
        public void InitAllHistoryMsgInfo(int age = -1)
        {
            HistorysInfo.Clear();
            HistorysInfo.AddRange(m_HistoryRecords.Where(record => age < 0 || record.Age <= age));
        }

        /// <summary>The lines of the history filed so far, each with the self player's age it was filed at, oldest first.</summary>
        public List<KeyValuePair<int, string>> GetHistoryRecords()
        {
            return m_HistoryRecords.Select(record => new KeyValuePair<int, string>(record.Age, record.Content)).ToList();
        }

        /// <summary>Unlocks the tombstone style of the event, or puts it in use.</summary>
        internal void ApplyTombstone(EventTombstone ev)
        {
            if (ev.TombstoneEvent == EnumTombstoneEvent.ChangeTombStone)
            {
                TombstonePanelIdx = ev.Idx;
            }
            else if (!UnlockTombstonePanelIdx.Contains(ev.Idx))
            {
                UnlockTombstonePanelIdx.Add(ev.Idx);
            }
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

        /// <summary>Adds what a family member (payer) paid to the year's family spending under the entry.</summary>
        internal void RecordFamilyBill(EnumBillEntry entry, string payer, long money)
        {
            string name = CoreMain.Loc.GS("[EnumBillEntry." + entry + "]");
            FamilyExpenditureDictionary.TryGetValue(name, out var expenditure);
            FamilyExpenditureDictionary[name] = new KeyValuePair<string, long>(payer, expenditure.Value + money);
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

        /// <summary>
        /// The bank lends money for years to pay for the asset named (none for a loan paid out in cash): without
        /// interest when interestFree. Refused (false) with two loans running or beyond the player's credit;
        /// onLoan runs when it is granted.
        /// </summary>
        public bool Loan(string description, long money, int years, Action onLoan = null, LifeAsset asset = null, bool interestFree = false)
        {
            bool granted = asset == null ? PlayerBank.Loan(description, money, years) : PlayerBank.AssetLoan(description, asset.GUID, money, years, interestFree);
            if (granted)
            {
                onLoan?.Invoke();
            }
            return granted;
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
        /// The self player buys num of the item under the name for price each: the cash goes down (with showTips a
        /// tip says when it is short, and nothing is bought), the items go into the bag (its tag on the top bar is lit,
        /// BagReward) and, with recordBill, onto the year's bill; des is kept with them. Items got in prison (isPrison) are paid for by the caller in prison points and kept apart.
        /// </summary>
        public bool BuyItem(string name, Item item, int price, int num = 1, string des = "", bool showTips = true,
            bool recordBill = true, bool isPrison = false)
        {
            var player = LifePlayer.SelfPlayer;
            long total = (long)price * num;
            if (num <= 0)
            {
                return false;
            }
            if (!isPrison && total > player.Money.Value)
            {
                if (showTips)
                {
                    DialogFactory.Dialog().SetTitle(name)
                        .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), name))
                        .Show();
                }
                return false;
            }
            if (!isPrison)
            {
                player.Money.Value -= total;
                if (recordBill)
                {
                    RecordBill(EnumBillEntry.Shopping, -total);
                }
            }
            var held = m_HoldItems.Find(o => o.GUID == item.GUID && o.Name == name && o.IsPrison == isPrison);
            if (held == null)
            {
                held = ItemData.Create(item.ItemType);
                held.GUID = item.GUID;
                held.ItemType = item.ItemType;
                held.Name = name;
                held.backpackItemType = ItemData.GetBackpackItemType(item.ItemType);
                held.IsPrison = isPrison;
                held.Des = des;
                m_HoldItems.Add(held);
            }
            held.HoldCount += num;
            held.Price = price;
            held.GetTime = GameTime;
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventBuyItem>(player.ID);
            ev.FillData(name, item, price, num, isPrison);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
            Constant.UIMsg.BagReward.LifeEventDispatcherRaiseEvent(true);
            return true;
        }

        /// <summary>The items kept in the strongbox, each with its BoxHoldCount.</summary>
        public List<ItemData> HoldBoxItem => m_HoldBoxItem;

        /// <summary>The bag in use; null for none.</summary>
        public BagData EquipBag => m_HoldItems.OfType<BagData>().FirstOrDefault(o => o.IsEquip);

        /// <summary>The strongbox in use; null for none.</summary>
        public StrongBoxData EquipBox => m_HoldItems.OfType<StrongBoxData>().FirstOrDefault(o => o.IsEquip);

        /// <summary>How many of the bag's places each section's own room holds now (RefreshBagDeposits counts them).</summary>
        public Dictionary<EnumBackpack, int> bagDeposits = new Dictionary<EnumBackpack, int>();

        /// <summary>
        /// The room of the bag: everyone's (CommonNum), the bag in use's (Bag), the section the bag is specialised
        /// for and the strongbox in use's (StrongBox); 0 for the rest.
        /// </summary>
        public Dictionary<EnumBackpack, int> PlayerCapacity
        {
            get
            {
                var capacity = Enum.GetValues(typeof(EnumBackpack)).Cast<EnumBackpack>().ToDictionary(o => o, o => 0);
                capacity[EnumBackpack.CommonNum] = BagItem.ComnomCapacity;
                var items = DatabaseSet.GetDatabase<ItemDatabase>();
                if (EquipBag != null && items.GetItemWithTypeAndID(EquipBag.ItemType, EquipBag.GUID) is BagItem bag)
                {
                    capacity[EnumBackpack.Bag] = bag.Capacity;
                    if (bag.IsSpecialization)
                    {
                        capacity[new ItemData { backpackItemType = bag.backpackItemType }.Backpack] = bag.SpecializationCapacity;
                    }
                }
                if (EquipBox != null && items.GetItemWithTypeAndID(EquipBox.ItemType, EquipBox.GUID) is StrongBoxItem box)
                {
                    capacity[EnumBackpack.StrongBox] = box.Capacity;
                }
                return capacity;
            }
        }

        /// <summary>Counts into bagDeposits the places each section's own room holds (at most its room) and what the strongbox keeps.</summary>
        public void RefreshBagDeposits()
        {
            var capacity = PlayerCapacity;
            bagDeposits.Clear();
            foreach (EnumBackpack section in Enum.GetValues(typeof(EnumBackpack)))
            {
                if (section != EnumBackpack.CommonNum && section != EnumBackpack.Bag)
                {
                    bagDeposits[section] = Math.Min(m_HoldItems.Count(o => o.Backpack == section), capacity[section]);
                }
            }
            bagDeposits[EnumBackpack.StrongBox] = m_HoldBoxItem.Count;
        }

        /// <summary>How many places of the bag the items of the section take.</summary>
        public int GetEnumBackpackItemTypeCount(EnumBackpackItemType backpackItemType)
        {
            return m_HoldItems.Count(o => o.backpackItemType == backpackItemType);
        }

        /// <summary>True while a digital product of the kind is in use.</summary>
        public bool IsEquipDigitalItem(EnumDigitalItem kind)
        {
            var items = DatabaseSet.GetDatabase<ItemDatabase>();
            return m_HoldItems.OfType<DigitalProductItemData>().Any(o => o.IsEquip && (items.GetItemWithTypeAndID(o.ItemType, o.GUID) as DigitalItem)?.DigitalItemType == kind);
        }

        /// <summary>The line of an item's info that tells when it goes off ("\r\n" ended); null for what keeps.</summary>
        public string GetItemInfoOutTime(ItemData data, Item info)
        {
            if (data.ShelfLife == 0)
            {
                return null;
            }
            return (data.IsExpired() ? CoreMain.Loc.GS("[ItemInfo.ExpTimeOut]") : string.Format(CoreMain.Loc.GS("[ItemInfo.OutTime]"), data.YearsLeft)) + "\r\n";
        }

        /// <summary>The line of an item's info that tells its section ("\r\n" ended).</summary>
        public string GetItemInfoType(ItemData data, Item info)
        {
            return CoreMain.Loc.GS("[ItemInfo.ItemType]") + "：" + CoreMain.Loc.GS("[ItemInfo." + data.backpackItemType + "]") + "\r\n";
        }

        /// <summary>The line of an item's info that tells the favorability one brings as a gift (its price / 100); null for what is no gift.</summary>
        public string GetItemInfoFavor(ItemData data, Item info)
        {
            return info.IsPresent ? string.Format(CoreMain.Loc.GS("[ItemInfo.Favor]"), data.Price / 100) : null;
        }

        /// <summary>What one sells for: half what it cost (its price here when the cost is not known); nothing once gone off.</summary>
        public int GetItemInfoSellPrice(ItemData data, Item info)
        {
            if (data.IsExpired())
            {
                return 0;
            }
            return (int)((data.Price > 0 ? data.Price : info.Price?.GetRegionPrice() ?? 0) / 2);
        }

        /// <summary>An item's description, with the note kept with the items.</summary>
        public string GetItemInfoDes(ItemData data, Item info)
        {
            return string.IsNullOrEmpty(data.Des) ? info.Desc : info.Desc + "\n" + data.Des;
        }

        /// <summary>
        /// count of the held items (data) leave the bag for price each (nothing: thrown away, or given to the player
        /// of receiverId); the cash and the year's bill take the money, the history and the event store the rest.
        /// With showTips a dialog tells of it. False when there are not so many.
        /// </summary>
        public bool SellItem(Item item, int price, int count, ItemData data, string receiverId = null, bool showTips = true)
        {
            if (count <= 0 || count > data.HoldCount)
            {
                return false;
            }
            RemoveHeld(data, count);
            long money = (long)price * count;
            string text;
            if (money > 0)
            {
                LifePlayer.SelfPlayer.Money.Value += money;
                RecordBill(EnumBillEntry.SellItem, money);
                text = string.Format(CoreMain.Loc.GS("[SellItem.SellFormat]"), money.MoneyFormat(), count, data.Name);
            }
            else
            {
                text = string.Format(CoreMain.Loc.GS(receiverId == null ? "[SellItem.DiscardFormat]" : "[SellItem.GiveFormat]"), count, data.Name);
            }
            HistoryRecordAdd(text);
            SaveItemEvent(data, -count, price, receiverId);
            if (showTips)
            {
                DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[SellItem.SellTitle]")).AddText(text).Show();
            }
            return true;
        }

        /// <summary>The player uses count of the held items (data): each does what the item's Results (a book's BonusResult) say, and they are used up.</summary>
        public void UseItem(Item info, int count, ItemData data)
        {
            count = Math.Min(count, data.HoldCount);
            if (count <= 0)
            {
                return;
            }
            RemoveHeld(data, count);
            var results = info is BookItem book ? book.BonusResult : info.Results;
            for (int i = 0; i < count; i++)
            {
                App.Make<Influence>().GetResult(results);
            }
            HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[ItemInfo.UseFormat]"), count, data.Name));
            SaveItemEvent(data, -count, 0, null);
        }

        /// <summary>
        /// Puts the held bag, strongbox, digital product or clothes (data) in use (equip) or out of it; one bag, one
        /// strongbox, one outfit and one product of each kind are in use at a time. A strongbox put away gives back
        /// what it kept; clothes put on are what the player wears.
        /// </summary>
        public void EquipItem(ItemData data, bool equip = true)
        {
            var items = DatabaseSet.GetDatabase<ItemDatabase>();
            switch (data)
            {
                case BagData bag:
                    m_HoldItems.OfType<BagData>().ToList().ForEach(o => o.IsEquip = false);
                    bag.IsEquip = equip;
                    break;
                case StrongBoxData box:
                    m_HoldItems.OfType<StrongBoxData>().ToList().ForEach(o => o.IsEquip = false);
                    box.IsEquip = equip;
                    if (!equip)
                    {
                        foreach (var kept in m_HoldBoxItem.ToList())
                        {
                            PutBox(kept, kept.BoxHoldCount, false);
                        }
                    }
                    break;
                case DigitalProductItemData digital:
                    var kind = (items.GetItemWithTypeAndID(digital.ItemType, digital.GUID) as DigitalItem)?.DigitalItemType;
                    m_HoldItems.OfType<DigitalProductItemData>()
                        .Where(o => (items.GetItemWithTypeAndID(o.ItemType, o.GUID) as DigitalItem)?.DigitalItemType == kind).ToList()
                        .ForEach(o => o.IsEquip = false);
                    digital.IsEquip = equip;
                    break;
                case ClothBagData cloth:
                    m_HoldItems.OfType<ClothBagData>().ToList().ForEach(o => o.IsEquip = false);
                    cloth.IsEquip = equip;
                    LifePlayer.SelfPlayer.WearCloth(equip ? cloth.Cloth : null);
                    break;
            }
            SaveItemEvent(data, 0, equip ? 1 : 0, null);
        }

        /// <summary>count of the held items (data) go into the strongbox in use (put), or come out of it into the bag.</summary>
        public void ItemPutBox(Item info, int count, ItemData data, bool put = true)
        {
            if (count <= 0 || count > (put ? data.HoldCount : data.BoxHoldCount))
            {
                return;
            }
            PutBox(data, count, put);
            SaveItemEvent(data, put ? -count : count, 0, EnumBackpack.StrongBox.ToString());
        }

        private void PutBox(ItemData data, int count, bool put)
        {
            if (put)
            {
                RemoveHeld(data, count);
                data.BoxHoldCount += count;
                if (!m_HoldBoxItem.Contains(data))
                {
                    m_HoldBoxItem.Add(data);
                }
                return;
            }
            data.BoxHoldCount -= count;
            data.HoldCount += count;
            if (data.BoxHoldCount == 0)
            {
                m_HoldBoxItem.Remove(data);
            }
            if (!m_HoldItems.Contains(data))
            {
                m_HoldItems.Add(data);
            }
        }

        /// <summary>count of the held items leave the bag; the entry goes when none is left.</summary>
        private void RemoveHeld(ItemData data, int count)
        {
            data.HoldCount -= count;
            if (data.HoldCount <= 0)
            {
                m_HoldItems.Remove(data);
            }
        }

        private static void SaveItemEvent(ItemData data, int count, int price, string target)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventItemChange>(LifePlayer.SelfPlayer.ID);
            ev.FillData(data, count, price, target);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The self player buys the lottery ticket of the number for price: false when the cash is short. The ticket
        /// goes into the bag (IsLuckyNum for one marked as a lucky number) and the price onto the year's bill.
        /// </summary>
        public bool BuyLottery(string number, bool isLucky, int price)
        {
            var player = LifePlayer.SelfPlayer;
            if (price > player.Money.Value)
            {
                return false;
            }
            player.Money.Value -= price;
            RecordBill(EnumBillEntry.Lottery, -price);
            m_HoldItems.Add(new LotteryData
            {
                GUID = LotteryItem.LotteryGUID,
                ItemType = EnumItemType.Lottery,
                Name = CoreMain.Loc.GS("[ItemInfo.LotteryName]"),
                HoldCount = 1,
                backpackItemType = ItemData.GetBackpackItemType(EnumItemType.Lottery),
                IspNumber = number,
                IsLuckyNum = isLucky,
            });
            SaveLottery(player, number, EnumLotteryPrize.None, -price);
            return true;
        }

        /// <summary>Scratches the ticket: it gets its prize (LotteryDatabase), and what the prize pays goes to the cash and the year's bill.</summary>
        public EnumLotteryPrize CrashLottery(LotteryData ticket)
        {
            var table = DatabaseSet.GetDatabase<LotteryDatabase>();
            var player = LifePlayer.SelfPlayer;
            ticket.LotteryPrize = table.Draw(ticket.IsLuckyNum, App.Make<IFixedRandom>());
            long money = table.GetMoney(ticket.LotteryPrize);
            player.Money.Value += money;
            if (money > 0)
            {
                RecordBill(EnumBillEntry.Lottery, money);
            }
            SaveLottery(player, ticket.IspNumber, ticket.LotteryPrize, money);
            return ticket.LotteryPrize;
        }

        private static void SaveLottery(LifePlayer player, string number, EnumLotteryPrize prize, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventLottery>(player.ID);
            ev.FillData(number, prize, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The key the clothes shop's outfits of the year are kept under.</summary>
        private const string ClothShopYearData = "ClothShopPanelYearData";

        /// <summary>The names the shops of the market hall go by.</summary>
        public string CinemaName => CoreMain.Loc.GS("[Constant.LocStr.Cinema]");

        public string Store3CName => Constant.LocStr.Store3C;

        public string PetMarketName => CoreMain.Loc.GS("[Constant.LocStr.PetMarket]");

        public string BookStoreName => CoreMain.Loc.GS("[Constant.LocStr.BookStore]");

        public string MarketName => CoreMain.Loc.GS("[Constant.LocStr.Market]");

        public string ParkName => CoreMain.Loc.GS("[Constant.LocStr.Park]");

        /// <summary>The names the places of the recreation hub go by.</summary>
        public string TravelName => CoreMain.Loc.GS("[Constant.LocStr.Travel]");

        public string BarName => CoreMain.Loc.GS("[Constant.LocStr.Bar]");

        public string StoreSnackName => Constant.LocStr.SnackStore;

        public string StoreClothName => CoreMain.Loc.GS("[Constant.LocStr.ClothStore]");

        public string BagClothName => CoreMain.Loc.GS("[Constant.LocStr.BagStore]");

        /// <summary>
        /// The clothes shop's outfits this year, per gender and life stage, drawn on first need and kept for the year:
        /// the everyday outfits and a random three or more of the others, at the price where the self player lives
        /// (the discounted ones, Other, at four fifths).
        /// </summary>
        public Dictionary<EnumGender, Dictionary<EnumLifeStage, List<ClothYearData>>> ClothShopDatas
        {
            get
            {
                if (GetTriggerBehaviorUserData(ClothShopYearData) is Dictionary<EnumGender, Dictionary<EnumLifeStage, List<ClothYearData>>> datas)
                {
                    return datas;
                }
                var random = App.Make<IFixedRandom>();
                var table = DatabaseSet.GetDatabase<ClothDatabase>();
                datas = new Dictionary<EnumGender, Dictionary<EnumLifeStage, List<ClothYearData>>>();
                foreach (var gender in new[] { EnumGender.Male, EnumGender.Female })
                {
                    datas[gender] = new Dictionary<EnumLifeStage, List<ClothYearData>>();
                    foreach (var stage in table.MaleJacketResources.Keys)
                    {
                        var suits = table.Suits.FindAll(o => o.Gender == gender && o.Stages.Contains(stage));
                        var others = suits.FindAll(o => o.TimeType != EnumClothTimeType.None);
                        var onSale = suits.FindAll(o => o.TimeType == EnumClothTimeType.None);
                        onSale.AddRange(others.GetRandomSpecificNumElement(random.Range(Math.Min(3, others.Count), others.Count, true), random));
                        datas[gender][stage] = onSale.ConvertAll(o => new ClothYearData
                        {
                            ClothName = o.Name,
                            Gender = gender,
                            LifeStage = stage,
                            ModelIndex = o.ModelIndex,
                            Version = o.Version,
                            Price = (int)(o.Price.GetRegionPrice() * (o.TimeType == EnumClothTimeType.Other ? 0.8 : 1)),
                            TimeType = o.TimeType,
                        });
                    }
                }
                TriggerBehavior(ClothShopYearData, datas);
                return datas;
            }
        }

        /// <summary>Draws the clothes shop's outfits of the year again (ClothShopDatas).</summary>
        public void InitAllCloth()
        {
            ClearTirggerBehavior(ClothShopYearData);
            _ = ClothShopDatas;
        }

        /// <summary>The icon of the outfit the clothes are of.</summary>
        public AssetReferenceSprite GetAdClothVersionIcon(LifePlayer.ClothData cloth)
        {
            return DatabaseSet.GetDatabase<ClothDatabase>().GetVersionIcon(cloth);
        }

        /// <summary>
        /// The people of the family database's group (家人, 亲戚, 朋友) who may be asked out: alive, not met at a
        /// restaurant, and, with sameArea, living where the self player lives.
        /// </summary>
        public static List<LifePlayer> GetAvaliablePlayers(string groupName, bool sameArea)
        {
            var self = LifePlayer.SelfPlayer;
            var appellations = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(groupName);
            return self.GetPlayers(appellations).FindAll(o => !o.IsDead && o.Appellation != EnumAppellation.FemaleRestaurant
                && o.Appellation != EnumAppellation.MaleRestaurant && (!sameArea || self.IsPlayerSameCurrentArea(o)));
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

        /// <summary>The card store's name, as the activity buttons show it.</summary>
        public string GameCardStoreName => CoreMain.Loc.GS("[BuyGameCardPanel.CardShopT]");

        /// <summary>The game cards the self player holds, newest last.</summary>
        public List<GameCardItemData> HoldGameCardItems => m_GameCards.Cards;

        /// <summary>
        /// The self player buys count card packs for money from the store's stock of the year (behaviour
        /// "CardPackKuCun"); false when the stock has fewer or the cash is short (the player is told). The packs
        /// wait in the bag until they are opened.
        /// </summary>
        public bool BuyCardPack(int count, long money)
        {
            int stock = GetTriggerBehaviorUserData("CardPackKuCun") is int left ? left : 0;
            if (count <= 0 || count > stock || !PayGameCard(money, CoreMain.Loc.GS("[CardStorePanel.HeroCardT]")))
            {
                return false;
            }
            ChangeTriggerBehaviorData("CardPackKuCun", stock - count);
            var packs = m_HoldItems.OfType<CardItemData>().FirstOrDefault();
            if (packs == null)
            {
                packs = new CardItemData { ItemType = EnumItemType.Card, Name = CoreMain.Loc.GS("[CardStorePanel.HeroCardT]"),
                    backpackItemType = ItemData.GetBackpackItemType(EnumItemType.Card) };
                m_HoldItems.Add(packs);
            }
            packs.HoldCount += count;
            packs.Price = (int)(money / count);
            packs.GetTime = GameTime;
            SaveGameCard(count, -money, new List<GameCardItemData>());
            Constant.UIMsg.BagReward.LifeEventDispatcherRaiseEvent(true);
            return true;
        }

        /// <summary>Opens num of the card packs in the bag: the cards drawn, now held (none when fewer packs are there).</summary>
        public List<GameCardItemData> OpenCardPack(int num)
        {
            var packs = m_HoldItems.OfType<CardItemData>().FirstOrDefault();
            if (num <= 0 || packs == null || num > packs.HoldCount)
            {
                return new List<GameCardItemData>();
            }
            RemoveHeld(packs, num);
            var cards = m_GameCards.OpenPacks(num, DatabaseSet.GetDatabase<CardGameDatabase>());
            SaveGameCard(-num, 0, cards);
            return cards;
        }

        /// <summary>The self player buys a copy of the store's card for its price; false when the cash is short (the player is told).</summary>
        public bool StoreBuyGameCard(GameCardItemData data)
        {
            if (!PayGameCard(data.BuyPrice, data.CardName))
            {
                return false;
            }
            var card = data.Copy();
            m_GameCards.Cards.Add(card);
            SaveGameCard(0, -data.BuyPrice, new List<GameCardItemData> { card });
            return true;
        }

        public void SellGameCard(GameCardItemData card)
        {
            SellGameCard(new List<GameCardItemData> { card });
        }

        /// <summary>Sells the held copies among these cards, each for its sell price.</summary>
        public void SellGameCard(List<GameCardItemData> cards)
        {
            var sold = m_GameCards.Remove(cards);
            if (sold.Count == 0)
            {
                return;
            }
            long money = sold.Sum(o => o.SellPrice);
            LifePlayer.SelfPlayer.Money.Value += money;
            RecordBill(EnumBillEntry.GameCard, money);
            SaveGameCard(0, money, sold, true);
        }

        /// <summary>Sells every held card of these rarities.</summary>
        public void SellGameCardByRarity(List<EnumCardRarity> rarities)
        {
            SellGameCard(HoldGameCardItems.FindAll(o => rarities.Contains(o.CardRarity)));
        }

        /// <summary>The collection's progress among the cards of the type given (all cards with none): its text, the different cards held, the cards there are.</summary>
        public (string, int, int) GetCurCollectDesc(params object[] paras)
        {
            return m_GameCards.GetCollectDesc(DatabaseSet.GetDatabase<CardGameDatabase>(), paras.Length == 0 ? null : (EnumCardType?)paras[0]);
        }

        private bool PayGameCard(long money, string what)
        {
            var player = LifePlayer.SelfPlayer;
            if (money > player.Money.Value)
            {
                DialogFactory.Dialog().SetTitle(GameCardStoreName).AddText(string.Format(CoreMain.Loc.GS("[BuyItem.MoneyNotEnough]"), what))
                    .AddOption(Constant.LocStr.OK).Show();
                return false;
            }
            player.Money.Value -= money;
            RecordBill(EnumBillEntry.GameCard, -money);
            return true;
        }

        private static void SaveGameCard(int packs, long money, List<GameCardItemData> cards, bool sold = false)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventGameCard>(LifePlayer.SelfPlayer.ID);
            ev.FillData(packs, money, cards.Select(o => o.CardID), sold);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
            Constant.UIMsg.HoldGameCardsChanged.LifeEventDispatcherRaiseEvent();
            if (!sold && cards.Count > 0)
            {
                "ShowAssetRedPoint".LifeEventDispatcherRaiseEvent(true);
            }
        }

        /// <summary>The pharmacy's name, as the activity buttons show it.</summary>
        public string PharmacyName => CoreMain.Loc.GS("[PharmacyPanel.pharmacy]");

        /// <summary>The gym of the city the self player is in.</summary>
        public string GymName => string.Format(CoreMain.Loc.GS("[Gym.NameFormat]"), LifePlayer.SelfPlayer.CurrentCityName);

        public List<GymOrdinaryProject> OrdinaryProjects => DatabaseSet.GetDatabase<GymDataBase>().OrdinaryProjects;

        public List<GymSpecialProject> SpecialProjects => DatabaseSet.GetDatabase<GymDataBase>().SpecialProjects;

        /// <summary>
        /// The self player buys the membership card of the type (EnumMembershipCardType's value); a card bought while
        /// one is held takes its place. False when the cash is short (the player is told); refresh runs when it is bought.
        /// </summary>
        public bool BuyCard(int type, Action refresh)
        {
            var card = DatabaseSet.GetDatabase<GymDataBase>().GetMembershipCard((EnumGymMembershipCard)type);
            if (!PayGym(card.Price, card.Name))
            {
                return false;
            }
            GymCard = new GymMembersipInfo
            {
                MembershipCardType = card.Type, MembershipCardName = card.Name, YearLeft = card.Years,
                ExperienceCardNum = card.ExperienceCardNum, LeftExperienceCardNum = card.ExperienceCardNum,
            };
            HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Gym.BuyCardFormat]"), GymName, card.Name));
            SaveGym(card.Name, -card.Price);
            refresh?.Invoke();
            return true;
        }

        /// <summary>The self player does the workout of the year: free for a member, else paid for (refused when the cash is short).</summary>
        public void DoOrdinaryProjects(GymOrdinaryProject project, AssetReferenceSprite sprite)
        {
            long price = GymCard != null ? 0 : project.Price;
            if (PayGym(price, project.Name))
            {
                TriggerBehavior(Constant.YearBehavior.DoGymOrdinaryProject);
                DoGymProject(project, sprite, price);
            }
        }

        /// <summary>The self player does the special workout of the year: free with a lifetime card or a free use left (one is used), else paid for.</summary>
        public void DoSpecialProjects(GymSpecialProject project, AssetReferenceSprite sprite)
        {
            bool lifetime = GymCard != null && GymCard.MembershipCardType == EnumGymMembershipCard.Lifetime;
            bool useFree = !lifetime && GymCard != null && GymCard.LeftExperienceCardNum > 0;
            long price = lifetime || useFree ? 0 : project.Price;
            if (!PayGym(price, project.Name))
            {
                return;
            }
            if (useFree)
            {
                GymCard.LeftExperienceCardNum--;
                Constant.UIMsg.GymLeftExperienceNumChange.LifeEventDispatcherRaiseEvent();
            }
            TriggerBehavior(Constant.YearBehavior.DoGymSpecialProject);
            DoGymProject(project, sprite, price);
        }

        private bool PayGym(long price, string what)
        {
            var player = LifePlayer.SelfPlayer;
            if (price > player.Money.Value)
            {
                DialogFactory.Dialog().SetTitle(GymName).AddText(string.Format(CoreMain.Loc.GS("[BuyItem.MoneyNotEnough]"), what))
                    .AddOption(Constant.LocStr.OK).Show();
                return false;
            }
            player.Money.Value -= price;
            if (price > 0)
            {
                RecordBill(EnumBillEntry.Gym, -price);
            }
            return true;
        }

        private void DoGymProject(GymOrdinaryProject project, AssetReferenceSprite sprite, long price)
        {
            var condition = App.Make<LifeCondition>();
            condition.InitCurrentPlayer(LifePlayer.SelfPlayer);
            App.Make<Influence>().GetResult(project.Results);
            string text = string.Format(CoreMain.Loc.GS("[Gym.DoProjectFormat]"), GymName, project.Name);
            HistoryRecordAdd(text);
            SaveGym(project.Name, -price);
            DialogFactory.Dialog().SetTitle(GymName).AddImageReferenceAfterTitle(sprite).AddText(text).AddOption(Constant.LocStr.OK).Show();
        }

        private static void SaveGym(string name, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventGym>(LifePlayer.SelfPlayer.ID);
            ev.FillData(name, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The turn of the gym's year: cards run a year down (a lifetime card never), closed gyms near their opening, and the city's gym may close.</summary>
        private void GymNextYear(IFixedRandom random)
        {
            if (GymCard != null && GymCard.MembershipCardType != EnumGymMembershipCard.Lifetime && --GymCard.YearLeft <= 0)
            {
                GymCard = null;
            }
            foreach (var gym in ClosedGym.Keys.ToList())
            {
                if (--ClosedGym[gym] <= 0)
                {
                    ClosedGym.Remove(gym);
                }
            }
            if (random.Range(0, 100) < DatabaseSet.GetDatabase<GymDataBase>().CloseProbability)
            {
                ClosedGym[GymName] = 1;
            }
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

        /// <summary>This year's weather on the farm.</summary>
        public Weather GetCurrentWeatherInfo()
        {
            return FarmMarket.GetWeather(DatabaseSet.GetDatabase<FarmingSeriesDatabase>());
        }

        /// <summary>The farm's statistic of the level-up condition, all crops together.</summary>
        public int GetCropsStatistics(EnumFarmUpLevelConditionMehod condition)
        {
            return FarmMarket.GetStatistics(condition);
        }

        /// <summary>Saves the farming year after a change that follows a farm event already saved (an offer taken).</summary>
        internal void SaveFarm()
        {
            App.Make<IEventStore>().Save(WingjoyEventCache.GetEventList());
        }

        /// <summary>A new farming year: prices, weather, stalls, seeds and plots.</summary>
        public void RefreshFarmSeasonAndWeather()
        {
            FarmMarket.RefreshSeasonAndWeather(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());
        }

        /// <summary>The crop prices move on a year.</summary>
        public void ChangeCropPrice()
        {
            FarmMarket.ChangeCropPrice(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());
        }

        /// <summary>The farming weather of the year is drawn again.</summary>
        public void RefreshWeatherInfluence()
        {
            FarmMarket.RefreshWeather(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());
        }

        /// <summary>The village stalls move on a year.</summary>
        public void RefreshYearVillageStall()
        {
            FarmMarket.RefreshStalls(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());
        }

        /// <summary>New offers in the negotiation hall.</summary>
        public void RefreshYearsCropsOrderData()
        {
            FarmMarket.RefreshOrders(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), App.Make<IFixedRandom>());
        }

        /// <summary>The farm's statistics that follow the farm as it stands are counted again, and the farming year is saved.</summary>
        public void RefreshStatisticsData()
        {
            FarmMarket.RefreshStatistics(LifePlayer.SelfPlayer.HoldFarmData);
            SaveFarm();
        }

        /// <summary>Rolls this year's deposit rate.</summary>
        internal void RollDepositRate(IFixedRandom random)
        {
            DepositRate = random.Range(MinDepositRate, MaxDepositRate);
        }

        /// <summary>
        /// The turn of the year: the behaviours and the bill of the year are forgotten, the bank balance earns this
        /// year's interest, the loans take their part of the year, the next year's rate is rolled, the market moves and the lottery
        /// tickets age (they can be scratched only in the year they were bought).
        /// </summary>
        internal void NextYear(IFixedRandom random)
        {
            GameTime++;
            m_Behaviors.Clear();
            IncomeDictionary.Clear();
            ExpenditureDictionary.Clear();
            FamilyExpenditureDictionary.Clear();
            GymNextYear(random);
            LifePlayer.SelfPlayer.SickNextYear(random);
            PlayerBank.Money += (long)Math.Round(PlayerBank.Money * DepositRate);
            PlayerBank.NextYear(LifePlayer.SelfPlayer);
            RollDepositRate(random);
            m_StockMarket?.NextYear(DatabaseSet.GetDatabase<StockDatabase>(), random);
            foreach (var ticket in m_HoldItems.OfType<LotteryData>())
            {
                ticket.ProductTime--;
            }
            if (m_FarmMarket != null || LifePlayer.SelfPlayer.HoldFarmData.IsUnlockFarm)
            {
                LifePlayer.SelfPlayer.FarmDataUpdate();
                FarmMarket.NextYear(DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), random);
            }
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
        public class HistoryRecord
        {
            public int Age;

            public string Content;

            public EnumDecsribeStyle DecsribeStyle;

            public EnumStickersUse StickersUse;

            public string StickerParam;
        }
    }
}
