/*
 * Drives a new life through the game's screen with GamePlayer, which moves to places, taps
 * buttons, runs scripts of click, type and wait steps and reads shown text. Each test then checks
 * the state left on LifePlayer.SelfPlayer, Life.CurrentLife and the farming database. Most tests
 * begin with StartFarm, which creates a village life, reads the save directory and gives it a farm
 * and a wheat lot, and ToCoop then walks it into the co-op. Years are advanced by sending
 * CommandNextYear on the message bus or by tapping the next-year button. Two tests restart from
 * the save directory with GamePlayer.Start and InitSystems to check what survives a reload.
 */
using System;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeStore;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The farm and the village: the co-op, the buying post, the negotiation hall and its deliveries, the stalls, the market
    /// guide and the seed shop, played through the screen; and the farm's year (growth, harvest, spoiling, rent,
    /// orders, fame) and its save.
    /// </summary>
    public class FarmTests
    {
        /// <summary>The list of the activity form shown on top.</summary>
        private string List => m_Player.Screen().Last(l => l.StartsWith("GeneralActivityUIForm")).Split('/')[0] + "/Root/Scroll/Viewport/Content/";

        /// <summary>
        /// Read from HOTFIX_DATA_DIR in StartFarm and passed to GamePlayer.Start by the tests that
        /// reload, so only tests that call StartFarm have it set.
        /// </summary>
        private string m_SaveDir;

        /// <summary>
        /// Set at the start of every test, by StartFarm or by PlayerSteps.EnterNewLife directly;
        /// xUnit builds a new instance per test, so nothing carries over between tests.
        /// </summary>
        private GamePlayer m_Player;

        /// <summary>
        /// Read anew on each use, so after a reload it gives the reloaded player rather than the
        /// one that was saved.
        /// </summary>
        private static LifePlayer Self => LifePlayer.SelfPlayer;

        private static FarmingSeriesDatabase Table => DatabaseSet.GetDatabase<FarmingSeriesDatabase>();

        /// <summary>A new life of 20 in a village with cash and a farm (of the level) in the hukou town, holding a lot of wheat.</summary>
        private void StartFarm(long cash, int wheat = 50, int level = 1)
        {
            // Village keeps only lives whose current city level is a village, so the market,
            // stalls and co-op exist where the tests look for them.
            m_Player = PlayerSteps.EnterNewLife(age: 20, cash: cash, town: Village);
            m_SaveDir = Environment.GetEnvironmentVariable("HOTFIX_DATA_DIR");
            // Unlocks the farm in the hukou region and city at the given level; the other
            // arguments are passed to the helper as they stand.
            LifeEventHelper.FarmUnlockModifyEvent(Self, "小农场", Self.HukouArea.Region, Self.HukouArea.CityName, 6, 0, level, true);
            // Adds the lot straight to the held harvests without using the screen; tests that want
            // no wheat pass 0 and then clear the list, because a lot of 0 would still be a row.
            Self.HoldCropsHarves.Add(new CropsHarvestData { GUID = "Crops_Wheat", Name = "小麦", CropsType = EnumCropsType.Grain, HarvestCount = wheat, TimeOut = 2 });
        }

        /// <summary>From the main screen to the village market's co-op.</summary>
        private void ToCoop()
        {
            // The co-op is reached from the stall market, so the market must be opened first.
            m_Player.GoTo("摆摊");
            m_Player.Tap("供销社");
        }

        /// <summary>
        /// Index 1 of the crop's price trend is the price the screens use this year; the value is
        /// rounded, so a trend value of 20.4 gives 20.
        /// </summary>
        private static int Price(string crop) => Life.CurrentLife.CropsPriceTrend[crop][1].Round();

        /// <summary>
        /// Used as EnterNewLife's town filter.
        /// </summary>
        private static bool Village(LifePlayer p) => p.CurrentCityLevel == EnumCityLevel.Village;

        /// <summary>
        /// From the village office: building is refused without the cash, then paid; a crop planted on the plot that came
        /// with the farm, a plot rented, the land list left back to the farm; a year on, the farm opens from the assets on
        /// the ripe plot and the crop is harvested.
        /// </summary>
        [Fact]
        public void AFarmIsBuiltPlantedRentedAndHarvested()
        {
            // Not in the north-west: its plain plots for rent may be larger than what the farm has left.
            m_Player = PlayerSteps.EnterNewLife(age: 20, cash: 40000, town: p => Village(p) && p.CurrentRegion != EnumRegion.NorthWestern);
            // The life has 40000 in cash here, which is not enough to build.
            m_Player.GoTo("村委会");
            m_Player.Tap("建设农场");
            // Building asks for two confirmations before it checks the cash.
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal("你的钱不足以支付建设农场的费用！", m_Player.Shown("Dialog/Text0"));
            // The ?. is needed because the player may hold no farm data at all before a farm is
            // built.
            Assert.Null(Self.HoldFarmData?.HoldFarmLandDatas.FirstOrDefault());
            m_Player.Run("click Dialog/Close");
            // Cash is now 60000; the test expects 50000 to be gone after the three confirmations,
            // leaving 10000.
            Self.MoneyModifyEvent(20000);
            m_Player.Tap("建设农场");
            // The wait lets the farm panel finish opening before its lists are read.
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0", "click Dialog/Options/Option0", "wait 1");
            Assert.Equal(10000, Self.Money.Value);

            // Path prefix of the plot list on the farm panel, used for both the own plot and the
            // ripe plot a year later.
            const string lands = "FarmMainPanel/Root/FarmLandRoot/Viewport/FarmLandContent/";
            m_Player.Tap("农田");
            m_Player.Run("click " + lands + "FarmLandItem(Clone)/LandButton");
            m_Player.Tap("种植");
            m_Player.Run("click Dialog/Options/Option0");
            // The plot that comes with the farm is the only one at this point, so Single holds.
            var land = Self.HoldFarmData.HoldFarmLandDatas.Single();
            Assert.StartsWith("你在2亩的地块1上种下了" + land.Crop.Name, m_Player.Shown("Dialog/Text0"));
            // Sowing costs index 4 of the crop's price trend, rounded, times the plot's 2 mu; a
            // value of 30 would leave 10000 - 60 = 9940.
            Assert.Equal(10000 - Life.CurrentLife.CropsPriceTrend[land.Crop.Name][4].Round() * 2, Self.Money.Value);
            // From the plot list, the GeneralFarmButton leads to the plots for rent, and the first
            // of those is rented with one confirmation.
            m_Player.Run("click Dialog/Close", "click " + lands + "GeneralFarmButton(Clone)", "wait 1",
                "click FarmMainPanel/Root/RentFarmLandRoot/Viewport/RentFarmLandContent/FarmLandItem(Clone)/LandButton", "click Dialog/Options/Option0");
            Assert.Equal(2, Self.HoldFarmData.HoldFarmLandDatas.Count);
            // Return steps back one panel at a time: first to the plot list, then to the farm
            // itself, as the titles show.
            m_Player.Run("click FarmMainPanel/Return", "wait 1");
            Assert.Equal("农田", m_Player.Shown("FarmMainPanel/Root/Title/TitleLabel"));
            m_Player.Run("click FarmMainPanel/Return", "wait 1");
            Assert.Equal("农场", m_Player.Shown("FarmMainPanel/Root/Title/TitleLabel"));

            // Leaves the farm and ends the year; the longer wait covers the year's processing.
            m_Player.Run("click FarmMainPanel/Return", "wait 1", "click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            // The year end may raise dialogs, and they would cover the asset button.
            m_Player.CloseDialogs();
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("农场");
            // Only the first plot is checked, which is the one that was sown; the rented plot was
            // left empty.
            if (Self.HoldFarmData.HoldFarmLandDatas[0].Disaster == EnumDisasterType.Rotten)
            {
                // A rotten year (2 in 100) spoils the sown plot: there is nothing to harvest.
                Assert.Equal("当前状态：作物枯萎", m_Player.Shown("FarmMainPanel/Root/FarmMainScroll/FarmInfoBg/FarmInfoStateLable"));
                return;
            }
            Assert.Equal("可收获", m_Player.Shown(lands + "FarmLandItem(Clone)/Lable"));
            // Name and count are read before harvesting, because harvesting resets the plot's
            // crop.
            var (crop, count) = (land.Crop.Name, land.Crop.CropsHarvestDatas.Single().HarvestCount);
            m_Player.Run("click " + lands + "FarmLandItem(Clone)/LandButton");
            m_Player.Tap("收获");
            m_Player.Run("click Dialog/Options/Option0");
            // No wheat lot was given to this life, so the only lot of this name is the one just
            // harvested.
            Assert.Equal(count, Self.HoldCropsHarves.Single(h => h.Name == crop).HarvestCount);
        }

        /// <summary>The farm's warehouse: the lots by type, some destroyed (at most what is held), and on to the village market.</summary>
        [Fact]
        public void TheWarehouseShowsTheLotsDestroysSomeAndLeadsToTheMarket()
        {
            // No cash and the default lot of 50 wheat, so the grain tab has exactly one row.
            StartFarm(0);
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("农场");
            m_Player.Tap("仓库");
            const string row = "FarmWarehousePanel/Root/Scroll/Viewport/Content/GeneralFarmButton(Clone)";
            Assert.Equal("今年产小麦50斤", m_Player.Shown(row));
            // Wheat is grain, so the vegetable tab shows no row and Shown gives null.
            m_Player.Run("click FarmWarehousePanel/Root/TogRoot/TogVegetables", "wait 1");
            Assert.Null(m_Player.Shown(row));
            m_Player.Run("click FarmWarehousePanel/Root/TogRoot/TogGrain", "wait 1", "click " + row);
            m_Player.Tap("销毁");
            // Typing more than is held is clamped: 99 becomes the 50 held.
            m_Player.Run("type Dialog/CountControl0/Value 99");
            Assert.Equal("50", m_Player.Shown("Dialog/CountControl0/Value"));
            // Destroying 20 of 50 leaves 30, as the row then reads.
            m_Player.Run("type Dialog/CountControl0/Value 20", "click Dialog/Options/Option0", "wait 1");
            Assert.Equal("今年产小麦30斤", m_Player.Shown(row));
            // Destroying pays nothing, so cash stays at 0.
            Assert.Equal(0, Self.Money.Value);

            m_Player.Run("click " + row);
            m_Player.Tap("前往集市");
            // The market button leads to the village stall market, which lists this year's first
            // stall as a button.
            Assert.Contains(m_Player.Screen(), l => l.EndsWith("[Button] " + Life.CurrentLife.ThisVillageStalls[0].Name));
        }

        /// <summary>The village office finds a job among its offers; a second visit is refused while employed.</summary>
        [Fact]
        public void TheVillageOfficeFindsAJob()
        {
            // No cash is given; the job search costs nothing in this test.
            m_Player = PlayerSteps.EnterNewLife(age: 22, town: Village);
            // A life of low IQ and EQ may meet no offer at all: only the offers asking for a major then refuse.
            Self.IQ.Value = Self.EQ.Value = 100;
            m_Player.GoTo("村委会");
            m_Player.Tap("帮忙找工作");
            // Each pass tries every offer on the list; if all of them refuse, the list is left and
            // opened again.
            while (m_Player.Shown("Dialog/Title") != "求职成功")
            {
                // Offer rows are screen lines naming a job item, minus their text children, cut to
                // the path before " [" so they can be clicked.
                var offers = m_Player.Screen().Where(l => l.Contains("TalentMarketJobItem(Clone)") && !l.Contains("[Text]")).Select(l => l.Substring(0, l.IndexOf(" [", StringComparison.Ordinal))).ToList();
                Assert.InRange(offers.Count, 3, 4);
                // TakeWhile stops clicking once an offer has succeeded, and each click first
                // closes the refusal left by the previous offer.
                foreach (var offer in offers.TakeWhile(o => m_Player.Shown("Dialog/Title") != "求职成功"))
                {
                    m_Player.CloseDialogs();
                    m_Player.Run("click " + offer);
                }
                if (m_Player.Shown("Dialog/Title") != "求职成功")
                {
                    // After all offers refuse, the last dialog is the bad-news one and the life is
                    // still without a job.
                    Assert.Equal("坏消息", m_Player.Shown("Dialog/Title"));
                    Assert.NotEqual(EnumLifeStatus.Occupation, Self.LifeStatus);
                    m_Player.CloseDialogs();
                    // The last Return button on screen belongs to the top panel; its path is the
                    // text before the first space.
                    m_Player.Run("click " + m_Player.Screen().Last(l => l.Contains("/Return [")).Split(' ')[0], "wait 1");
                    m_Player.Tap("帮忙找工作");
                }
            }
            Assert.Equal("求职成功", m_Player.Shown("Dialog/Title"));
            Assert.Equal(EnumLifeStatus.Occupation, Self.LifeStatus);
            m_Player.CloseDialogs();
            // Going back to the office a second time must be refused because the life is now
            // employed.
            m_Player.GoTo("村委会");
            m_Player.Tap("帮忙找工作");
            Assert.Equal("你已经有工作了。", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void TheBuyingPostPaysEightyFivePercentAndTheStallFullPrice()
        {
            StartFarm(0);
            // Sets this year's wheat price so the two paid prices can be checked with known
            // numbers.
            Life.CurrentLife.CropsPriceTrend["小麦"][1] = 20;
            ToCoop();
            m_Player.Tap("收购处");
            // The buying post pays 85% of the current price: 20 × 0.85 = 17 per jin.
            Assert.Equal("收购价:17元/斤", m_Player.Shown(List + "AcquisitionItem(Clone)/PriceLable"));
            m_Player.Run("click " + List + "AcquisitionItem(Clone)/Button", "type Dialog/CountControl0/Value 10");
            // Selling 10 jin at 17 yields 170.
            Assert.Equal("出售可得: 170元", m_Player.Shown("Dialog/Text1"));
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Equal(170, Self.Money.Value);
            // The lot of 50 keeps 40 after the sale.
            Assert.Equal("40斤", m_Player.Shown(List + "AcquisitionItem(Clone)/CountLable"));

            // Selling 41 of the 40 held is refused; selling all 40 succeeds and removes the lot
            // entirely.
            Assert.False(LifeEventHelper.FarmSellHarvestModifyEvent(Self, "Crops_Wheat", "小麦", 2, 41, 17));
            Assert.True(LifeEventHelper.FarmSellHarvestModifyEvent(Self, "Crops_Wheat", "小麦", 2, 40, 17));
            Assert.Empty(Self.HoldCropsHarves);
            // The Return button sits on the same panel as the list, so its path is the list path
            // with the content part replaced.
            m_Player.Run("click " + List.Replace("Root/Scroll/Viewport/Content/", "Return"), "wait 1");
            m_Player.Tap("收购处");
            // With nothing held, the post shows its empty placeholder row instead of crop rows.
            Assert.Equal("当前没有可以收购的作物", m_Player.Shown(List + "WarehouseEmptyItem(Clone)/Lable"));
        }

        [Fact]
        public void AStallSellsItsCropsAndSeedsAndBuysAtFullPrice()
        {
            // The 0-wheat lot from StartFarm is cleared at once, so any lot afterwards came from
            // the stall.
            StartFarm(0, 0);
            Self.HoldCropsHarves.Clear();
            var stall = Life.CurrentLife.ThisVillageStalls[0];
            var lot = stall.HoldCropsHarves[0];
            // Stalls sell at 125% of the current price, rounded; a price of 20 gives 25 per unit.
            int price = (Life.CurrentLife.CropsPriceTrend[lot.Name][1] * 1.25f).Round();
            m_Player.GoTo("摆摊");
            m_Player.Tap(stall.Name);
            m_Player.Run("click StallMainPanel/Root/Scroll/Viewport/Content/ItemButton(Clone)",
                "type Dialog/CountControl0/Value 5", "click Dialog/Options/Option0");
            // With no cash, buying 5 is refused and nothing is added to the held lots.
            Assert.Equal("钱不够", m_Player.Shown("Dialog/Title"));
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Empty(Self.HoldCropsHarves);

            Self.MoneyModifyEvent(100000);
            // The stall's stock is read before buying so its drop can be checked.
            int left = lot.HarvestCount;
            m_Player.Run("click StallMainPanel/Root/Scroll/Viewport/Content/ItemButton(Clone)", "type Dialog/CountControl0/Value 5", "click Dialog/Options/Option0");
            // Five units at the stall price: at 25 each, 100000 - 125 = 99875.
            Assert.Equal(100000 - 5 * price, Self.Money.Value);
            Assert.Equal(left - 5, lot.HarvestCount);
            Assert.Equal(5, Self.HoldCropsHarves.Single(h => h.Name == lot.Name).HarvestCount);

            var seed = stall.HoldCropsSeeds[0];
            // Tiles are counted from 1 and the seed tiles follow the harvest tiles, so Count + 1
            // is the stall's first seed.
            m_Player.Run("click StallMainPanel/Root/Scroll/Viewport/Content/ItemButton(Clone)#" + (stall.HoldCropsHarves.Count + 1), "click Dialog/Options/Option0");
            Assert.Equal(seed.Name, Self.HoldCropsSeeds.Single().Name);
            // After this one purchase the stall holds no seeds, and the player holds one.
            Assert.Empty(stall.HoldCropsSeeds);

            m_Player.Run("click StallMainPanel/Root/GeneralFarmButton", "wait 1");
            // The stall's farm button leads to a buying list that shows the full current price
            // with the crop's unit, not the 85% of the co-op's post.
            Assert.Equal($"收购价:{Price(lot.Name)}元/{Table.GetCropsUnit(lot.CropsType)}", m_Player.Shown(List + "AcquisitionItem(Clone)/PriceLable"));
        }

        [Fact]
        public void AnOrderIsSignedForItsBondDeliveredThroughTheHallAndPaid()
        {
            // Farm level 3 opens the negotiation hall, and 600 wheat is more than the order needs.
            StartFarm(1000, 600, 3);
            Life.CurrentLife.YearsCropsOrderData.Clear();
            // The JSON round trip puts copies of the table's first three orders into this year's
            // list, so signing changes the copies and leaves the table's entries as they were.
            Life.CurrentLife.YearsCropsOrderData.AddRange(Table.Orders.Take(3).Select(o => JsonConvert.DeserializeObject<CropsOrderData>(JsonConvert.SerializeObject(o))));
            ToCoop();
            m_Player.Tap("洽谈大厅");
            // The third order asks for a fame level the new farm does not have.
            m_Player.Run("click " + List + "CropOrderItem(Clone)#3");
            Assert.Equal("需要农场名气等级达到铜星", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click " + List + "CropOrderItem(Clone)", "click Dialog/Options/Option0");
            Assert.Equal("钱不够", m_Player.Shown("Dialog/Title"));
            // Neither refusal signs an order.
            Assert.Null(Self.HoldFarmData.HoldOrderData);

            m_Player.Run("click Dialog/Options/Option0");
            // With 2000 in cash, signing takes it all, so the bond is 2000.
            Self.MoneyModifyEvent(1000);
            m_Player.Run("click " + List + "CropOrderItem(Clone)", "click Dialog/Options/Option0");
            Assert.Equal(0, Self.Money.Value);
            Assert.Equal("面粉厂订单(持续3年，剩余3年)", m_Player.Shown(List + "CropOrderItem(Clone)/TitleLable"));
            m_Player.Run("click " + List + "GeneralFarmButton(Clone)");
            // A signed order only takes effect from the next year.
            Assert.Equal("该订单明年开始生效", m_Player.Shown("Dialog/Text0"));

            m_Player.Run("click Dialog/Close");
            // The year is advanced on the message bus, without going through the main screen.
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            m_Player.CloseDialogs();
            Assert.Equal(EnumCropsOrderState.Orders, Self.HoldFarmData.HoldOrderData.CropsOrderState);
            m_Player.Run("click " + List.Replace("Root/Scroll/Viewport/Content/", "Return"), "wait 1");
            m_Player.Tap("洽谈大厅");
            m_Player.Run("click " + List + "GeneralFarmButton(Clone)", "wait 1");
            // The order needs 500 wheat and none has been delivered yet.
            Assert.Equal("需要：小麦0/500 ", m_Player.Shown("SubCropOrderPanel/Root/CropOrderBg/LableDes"));
            // Typing 900 delivers only the 500 still needed, leaving 100 of the 600 held.
            m_Player.Run("click SubCropOrderPanel/Root/Scroll/Viewport/Content/AcquisitionItem(Clone)/Button", "type Dialog/CountControl0/Value 900", "click Dialog/Options/Option0");
            Assert.Equal("需要：小麦500/500 ", m_Player.Shown("SubCropOrderPanel/Root/CropOrderBg/LableDes"));
            m_Player.Run("click SubCropOrderPanel/Root/CropOrderBg/Button", "wait 1");
            // The completed order pays 2500 into cash that was 0.
            Assert.Equal(2500, Self.Money.Value);
            Assert.Equal(100, Self.HoldCropsHarves.Single().HarvestCount);
            Assert.Equal(EnumCropsOrderState.Successed, Self.HoldFarmData.HoldOrderData.CropsOrderState);
            // A completed order is counted toward the farm's level-up statistics.
            Assert.Equal(1, Life.CurrentLife.GetCropsStatistics(EnumFarmUpLevelConditionMehod.SuccessOrderCount));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // The order stays held for the next year, counting its accepted years.
            Assert.Equal(2, Self.HoldFarmData.HoldOrderData.AcceptYears);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // After the next year the order has ended and is no longer held.
            Assert.Null(Self.HoldFarmData.HoldOrderData);
        }

        [Fact]
        public void TheGuideAndTheSeedShopShowTheYearsMarket()
        {
            StartFarm(100000);
            ToCoop();
            m_Player.Tap("市场指导处");
            // The guide lists this year's influence crops first and next year's stalls below them.
            string first = Life.CurrentLife.InfluenceCropsName[0];
            Assert.Equal(first, m_Player.Shown("MarketGuidePanel/TopBg/GuideBg/CropsRoot/Viewport/CropsRootContent/CropGuideItem(Clone)/Bg/NameLable"));
            Assert.Equal(Life.CurrentLife.NextYearVillageStalls[0].Name, m_Player.Shown("MarketGuidePanel/DownBg/StallRoot/Viewport/StallContent/CropStallItem(Clone)/NameLable"));
            // The guide is closed through the UI service so the seed shop can be opened directly
            // on top.
            CoreHotFix.UI.Close<MarketGuidePanel>();

            var seed = Table.GetYearsCropsSeed()[0];
            CoreHotFix.UI.Open<CropsSeedShopPanel>();
            m_Player.Wait(1);
            // Seed tiles show the crop name with the seed suffix; the first tile is this year's
            // first seed.
            Assert.Equal(seed.Name + "种子", m_Player.Shown(List + "ItemButton(Clone)"));
            m_Player.Run("click " + List + "ItemButton(Clone)", "click Dialog/Options/Option0");
            Assert.Equal(100000 - seed.CropsPrice, Self.Money.Value);
            // A bought seed leaves the year's seed list, so it cannot be bought twice.
            Assert.DoesNotContain(Table.GetYearsCropsSeed(), s => s.Name == seed.Name);
            Assert.Equal(seed.SeedUseCount, Self.HoldCropsSeeds.Single().SeedUseCount);
        }

        [Fact]
        public void TheCoopSellsTheYearsGoodsAndSeedsAndKeepsTheStockOfTheYear()
        {
            StartFarm(0);
            ToCoop();
            // The co-op lists this year's seeds first and its goods after them, so the number of
            // seeds gives the tile index of the first good.
            int seeds = Table.GetYearsCropsSeed().Count;
            // The co-op's goods live in a store kept as trigger user data under a key made from
            // the current city name.
            var store = (StoreBase)Life.CurrentLife.GetTriggerBehaviorUserData("StallGoods" + Self.CurrentCityName);
            string guid = store.SellingItemGUID[0], tile = List + "ItemButton(Clone)#" + (seeds + 1);
            string name = DatabaseSet.GetDatabase<ItemDatabase>().GetStallItemByGUID(guid).Name;
            int stock = store.ProductStoreDic[guid], price = store.PriceDic[guid];
            Assert.Equal(name, m_Player.Shown(tile));
            // Buying goods passes through two dialogs, and only the second one checks the cash.
            m_Player.Run("click " + tile, "click Dialog/Options/Option0", "click Dialog/Options/Option1");
            Assert.StartsWith("你的钱不够买", m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Life.CurrentLife.HoldItems);

            Self.MoneyModifyEvent(100000);
            // Buys the whole stock, then taps the same tile again to check that a sold-out good
            // opens nothing.
            m_Player.Run("click Dialog/Close", "click " + tile, "type Dialog/CountControl0/Value " + stock, "click Dialog/Options/Option0", "click Dialog/Options/Option1", "click Dialog/Close", "click " + tile);
            Assert.Null(m_Player.Shown("Dialog/Title"));
            // Cash drops by stock × price and one held item carries the whole stock.
            Assert.Equal(100000 - stock * price, Self.Money.Value);
            Assert.Equal(stock, Life.CurrentLife.HoldItems.Single().HoldCount);

            var seed = Table.GetYearsCropsSeed()[0];
            m_Player.Run("click " + List + "ItemButton(Clone)", "click Dialog/Options/Option0");
            Assert.Equal(100000 - stock * price - seed.CropsPrice, Self.Money.Value);
            Assert.Equal(seed.Name, Self.HoldCropsSeeds.Single().Name);
            Assert.Equal(seed.SeedUseCount, Self.HoldCropsSeeds.Single().SeedUseCount);
            // Buying a seed removes its tile, so the good moves back by one, to the index equal to
            // the old seed count.
            Assert.Equal(name, m_Player.Shown(List + "ItemButton(Clone)#" + seeds));

            // Restarts from the save directory without the entrance screen; the short wait lets
            // InitSystems finish before its status is checked.
            GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            CoreHotFix.UI.Open<SupplyandSellPanel>(OpenMode.TopSwitch);
            m_Player.Wait(1);
            // The store is read again after the reload; its stock of 0 shows that the year's
            // sold-out stock was kept.
            store = (StoreBase)Life.CurrentLife.GetTriggerBehaviorUserData("StallGoods" + Self.CurrentCityName);
            Assert.Equal(0, store.ProductStoreDic[guid]);
            m_Player.Run("click " + List + "ItemButton(Clone)#" + seeds);
            Assert.Null(m_Player.Shown("Dialog/Title"));
        }

        [Fact]
        public void TheCoopOpensTheHallToAKnownFarmAndLeadsToThePostAndTheGuide()
        {
            StartFarm(0);
            ToCoop();
            // A level-1 farm with no fame cannot open the hall: a dialog explains the requirement
            // and no hall panel opens.
            m_Player.Run("click " + List + "GenericButton(Clone)");
            Assert.Equal("需要三级农场或者农场名气等级达到铜星才可以解锁洽谈大厅！", m_Player.Shown("Dialog/Text0"));
            Assert.False(CoreHotFix.UI.Has<NegotiationHallPanel>());

            m_Player.Run("click Dialog/Close");
            m_Player.Tap("收购处");
            // The buying post and the market guide stay open to any farm.
            Assert.True(CoreHotFix.UI.Has<AcquisitionPanel>());
            m_Player.Run("click " + List.Replace("Root/Scroll/Viewport/Content/", "Return"), "wait 1");
            m_Player.Tap("市场指导处");
            Assert.True(CoreHotFix.UI.Has<MarketGuidePanel>());
            m_Player.Run("click MarketGuidePanel/Return", "wait 1");

            // The added fame experience is enough to unlock the hall, as the last assert shows.
            Self.FarmFameExpUp(100);
            // The co-op is left and entered again before the hall is tapped.
            m_Player.Run("click " + List.Replace("Root/Scroll/Viewport/Content/", "Return"), "wait 1");
            m_Player.Tap("供销社");
            m_Player.Tap("洽谈大厅");
            Assert.True(CoreHotFix.UI.Has<NegotiationHallPanel>());
        }

        [Fact]
        public void ACropGrowsIntoALotThatIsHarvestedAgesAndSpoilsAndThePlotPaysRent()
        {
            StartFarm(100000, 0);
            Self.HoldCropsHarves.Clear();
            // Uses the first farmland kind from the city database as the plot to rent.
            var kind = DatabaseSet.GetDatabase<CityDatabase>().FarmLands[0];
            // The call with these arguments is refused and changes nothing, while the next one
            // succeeds and takes 500.
            Assert.False(LifeEventHelper.RentFarmLandModifyEvent(Self, kind.GUID, kind.FarmlandType, "地", "地块1", kind.PriceRange, 7, 0, kind.FertilePowerChangeRange, 500, 0, true));
            Assert.True(LifeEventHelper.RentFarmLandModifyEvent(Self, kind.GUID, kind.FarmlandType, "地", "地块1", kind.PriceRange, 3, 0, kind.FertilePowerChangeRange, 500, 1, true));
            Assert.Equal(99500, Self.Money.Value);
            var land = Self.HoldFarmData.HoldFarmLandDatas.Single();
            var wheat = Table.GetCropsDataByName("小麦");
            // Sows wheat set to ripen after one year, without using the screen.
            LifeEventHelper.FarmPlantModifyEvent(Self, land, new CropsPlantingData
            {
                GUID = wheat.GUID, Name = wheat.Name, CropsType = wheat.cropsType, CropsGrowYears = 1, PlantState = EnumPlantSate.Planted,
            });

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            land = Self.HoldFarmData.HoldFarmLandDatas.Single();
            // A rotten year spoils the crop, so the test stops there.
            if (land.Disaster == EnumDisasterType.Rotten)
            {
                // A rotten year (2 in 100) spoils the sown plot.
                Assert.Equal(EnumPlantSate.Bad, land.Crop.PlantState);
                return;
            }
            Assert.Equal(EnumPlantSate.CanHarvest, land.Crop.PlantState);
            var (crop, count) = (land.Crop.Name, land.Crop.CropsHarvestDatas.Single().HarvestCount);
            Assert.True(count > 0);
            // The plot's rent for the year is taken at the year's end.
            Assert.Equal(99500 - land.ThisYearRent, Self.Money.Value);

            // Harvesting resets the plot's crop, moves the count into the held lots and adds it to
            // the harvest statistics.
            LifeEventHelper.FarmHarvestModifyEvent(Self, land);
            Assert.Equal(EnumPlantSate.Unknown, land.Crop.PlantState);
            Assert.Equal(count, Self.HoldCropsHarves.Single().HarvestCount);
            Assert.Equal(count, Life.CurrentLife.GetCropsStatistics(EnumFarmUpLevelConditionMehod.TotalHarvestCountByCrop));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // After one more year the held lot's time coefficient has fallen to 0.9.
            Assert.Equal(0.9f, Self.HoldCropsHarves.Single().TimeCoefficient, 3);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // Two further years and the lot has spoiled and is removed.
            Assert.Empty(Self.HoldCropsHarves);
        }

        [Fact]
        public void FameRisesWithItsExperienceAndTheFarmComesBackInTheNextStart()
        {
            StartFarm(0);
            // 350 experience takes a new farm to the second fame level, with 50 experience left
            // over.
            Self.FarmFameExpUp(350);
            Assert.Equal(EnumFameLevel.Level2, Self.HoldFarmData.FameLevel);
            Assert.Equal(50, Self.HoldFarmData.Exp);
            // This level brings a 0.9 factor on planting prices, shown on the management panel as
            // a 10% discount.
            Assert.Equal(0.9f, Self.HoldFarmData.GetFarmFameResult(EnumFarmFameResult.PlantPrice), 3);
            // Sells 10 of the 50 wheat so that 40 is held when the save is read back.
            Assert.True(LifeEventHelper.FarmSellHarvestModifyEvent(Self, "Crops_Wheat", "小麦", 2, 10, 3));
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("农场");
            m_Player.Tap("农场管理");
            Assert.True(m_Player.Shows("播种费用折扣:10%"));
            Assert.True(m_Player.Shows("养护费用折扣:10%"));
            // Snapshots of the player and the farm market taken before the reload; both must match
            // exactly afterwards.
            string saved = JsonConvert.SerializeObject(Self);
            string market = JsonConvert.SerializeObject(Life.CurrentLife.FarmMarket);

            GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);

            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(saved, JsonConvert.SerializeObject(Self));
            Assert.Equal(market, JsonConvert.SerializeObject(Life.CurrentLife.FarmMarket));
            // The lot after the reload keeps the 40 left from the sale.
            Assert.Equal(40, Self.HoldCropsHarves.Single().HarvestCount);
        }

        /// <summary>The farm's statistics of its fame level and its plots follow the farm as it stands.</summary>
        [Fact]
        public void TheStatisticsFollowTheFameAndThePlots()
        {
            StartFarm(0);
            // Far more experience than any single level needs, so the fame level is above zero.
            Self.FarmFameExpUp(100000);
            // The statistics are refreshed before they are read, so they reflect the fame and
            // plots as they stand now.
            Life.CurrentLife.RefreshStatisticsData();
            Assert.Equal((int)Self.HoldFarmData.FameLevel, Life.CurrentLife.GetCropsStatistics(EnumFarmUpLevelConditionMehod.FarmFameLv));
            Assert.NotEqual(0, (int)Self.HoldFarmData.FameLevel);
            // The bought-land statistic equals the total capacity of the farm's plots.
            Assert.Equal(Self.GetAllLandCapcity(), Life.CurrentLife.GetCropsStatistics(EnumFarmUpLevelConditionMehod.FarmBuyLand));
        }
    }
}
