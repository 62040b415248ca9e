using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The shops of the city, played from the start through the market hall: buying with a count, the stock of the
    /// year, sold-out tiles and the purchases they refuse; the hall's restaurants and cinema; and the rules under them
    /// (Life.BuyItem, the save).
    /// </summary>
    public class ShopsTests
    {
        private const string Tile = "/Root/Scroll/Viewport/Content/ItemButton(Clone)";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        private void StartWithCash(long cash)
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Self.MoneyModifyEvent(cash);
        }

        /// <summary>A life of 20 with cash in a town with a market hall, at the facility whose button reads place (the hall, else a shop in it).</summary>
        private void EnterShop(long cash, string shop, string place = "商场")
        {
            m_Player = PlayerSteps.EnterNewLife(age: 20, cash: cash, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            GoToShop(shop, place);
        }

        /// <summary>From the main screen to the facility whose button reads place, and on to shop in it, if any.</summary>
        private void GoToShop(string shop, string place)
        {
            m_Player.GoTo(place);
            if (shop != null)
            {
                m_Player.Tap(shop);
            }
        }

        /// <summary>Taps the shop's tile ("" the first, "#2" the second …), whatever it sells this year.</summary>
        private void TapTile(string tile = "") => m_Player.Run("click " + m_Player.Screen().Last(l => l.Contains(Tile + tile + " [")).Split(' ')[0], "wait 1");

        private static StoreBase Store(string key) => (StoreBase)Life.CurrentLife.GetTriggerBehaviorUserData(key + Self.CurrentCityName);

        /// <summary>
        /// Goes to the shop, taps its tile and Buy: one item bought at the year's price, the stock one less, the buy
        /// dialog closed for the success; the daily task of the shop (task) counts the purchase.
        /// </summary>
        [Theory]
        [InlineData("超市", "SupermarketYearData", "", "逛超市")]
        [InlineData("零食店", "SnackStorePanelYearData", "", null)]
        [InlineData("幸运商店", "LuckyShopPanelYearData", "", "买买买")]
        [InlineData("背包店", "BagShopPanelYearData", "#2", null)]
        [InlineData(null, "PharmacyPanelYearData", "#2", null)]
        [InlineData("数码店", Constant.YearBehavior.Get3CStoreData, "", null)]
        public void EachShopSellsItsGoodsOfTheYear(string shop, string key, string tile, string task)
        {
            EnterShop(100000, shop, shop == null ? "药店" : "商场");
            var store = Store(key);
            var stock = new Dictionary<string, int>(store.ProductStoreDic);
            TapTile(tile);
            m_Player.Run("click Dialog/Options/Option0");

            var held = Assert.Single(Life.CurrentLife.HoldItems);
            Assert.Equal(1, held.HoldCount);
            Assert.Equal(100000 - store.PriceDic[held.GUID], Self.Money.Value);
            Assert.Equal(stock[held.GUID] - 1, store.ProductStoreDic[held.GUID]);
            Assert.Contains(held.Name, m_Player.Shown("Dialog/Text0"));
            if (task != null)
            {
                Assert.StartsWith("1/", DatabaseSet.GetDatabase<TaskDatabase>().DailyTasks.Find(t => t.Name == task).GetProgressDesc());
            }
        }

        /// <summary>A train ride to another town in the same year: the shop there sells that town's goods of the year.</summary>
        [Theory]
        [InlineData("超市", "SupermarketYearData")]
        [InlineData("零食店", "SnackStorePanelYearData")]
        [InlineData("幸运商店", "LuckyShopPanelYearData")]
        [InlineData("背包店", "BagShopPanelYearData")]
        [InlineData(null, "PharmacyPanelYearData")]
        public void AShopOfAnotherTownSellsThatTownsGoods(string shop, string key)
        {
            string place = shop == null ? "药店" : "商场";
            EnterShop(100000, shop, place);
            m_Player.GoTo("车站");
            m_Player.Tap("火车站");
            m_Player.Run("click ChooseDestinationPanel/Root/Scroll/Viewport/Content/CarStationButton(Clone)", "click ChooseDestinationPanel/SecondWindow/BuyTicketRoot/SetOut",
                "wait 4", "click ChooseDestinationPanel/SecondWindow/ArriveRoot/Confirm", "wait 1");
            GoToShop(shop, place);
            Assert.NotNull(Store(key));
        }

        /// <summary>The shops refuse a purchase the cash can't pay, and a strongbox to one who owns no home.</summary>
        [Fact]
        public void ShopsRefuseWhatCantBeBought()
        {
            EnterShop(0, "超市");
            TapTile();
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Contains("的钱不够", m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Life.CurrentLife.HoldItems);

            m_Player.Run("click Dialog/Close");
            Self.MoneyModifyEvent(100000);
            m_Player.Run("click GeneralActivityUIForm#3/Return", "wait 1");
            m_Player.Tap("背包店");
            TapTile();
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Equal("持有房产才可以购买保险箱！", m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Life.CurrentLife.HoldItems);
            Assert.Equal(100000, Self.Money.Value);
        }

        /// <summary>A special of the lucky shop has one in stock: once bought, its tile opens nothing more.</summary>
        [Fact]
        public void ASoldOutTileTakesNoMoreTaps()
        {
            EnterShop(100000, "幸运商店");
            TapTile();
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Close");
            TapTile();
            Assert.False(m_Player.Shows("Dialog/"));
            Assert.Equal(0, Store("LuckyShopPanelYearData").ProductStoreDic[Life.CurrentLife.HoldItems[0].GUID]);
        }

        /// <summary>The pharmacy's first tile weighs the player: at 20 in full health, 115% of 65 kg for a man, of 52 kg for a woman.</summary>
        [Fact]
        public void ThePharmacyWeighs()
        {
            EnterShop(0, null, "药店");
            Self.Health.Value = 100;
            m_Player.Tap("称体重");
            Assert.Equal($"你现在的体重是{(Self.Gender == EnumGender.Male ? "74.75" : "59.80")}公斤。", m_Player.Shown("Dialog/Text0"));
        }

        /// <summary>
        /// The market hall leads to a restaurant of its own and to the cinema; the barber's opens once however often the
        /// hall was come back to.
        /// </summary>
        [Fact]
        public void TheMarketHallLeadsToEatAndToTheBarber()
        {
            EnterShop(0, "电影院");
            Assert.True(m_Player.Shows("CinemaPanel/Root/Scroll/counter"));
            m_Player.Run("click CinemaPanel/Root/Return", "wait 1");
            var restaurant = ((List<RestaurantDatabase.RestaurantData>)Life.CurrentLife.GetTriggerBehaviorUserData("LoadRestaurants"))[0].Name;
            m_Player.Tap(restaurant);
            Assert.Equal(restaurant, m_Player.Shown("RestaurantOrderPanel/Root/Title/TitleLabel"));
            m_Player.Run("click RestaurantOrderPanel/Return", "wait 1");

            // A son may draw his father's given name (one life in 40): the names the list shows are told apart first.
            LifePlayer.ChangeName(Self, "新名", false);
            m_Player.Tap("理发店");
            m_Player.Run("click BarberShopPanel/Return", "wait 1");
            m_Player.Tap("理发店");
            var people = m_Player.Screen().FindAll(l => l.Contains("/ScrollPlayer/") && l.Contains("HeadIcon [Button]"));
            Assert.Equal(Self.FullName, people[0].Substring(people[0].LastIndexOf("] ", StringComparison.Ordinal) + 2));
            Assert.Equal(people.Count, people.Select(l => l.Substring(l.LastIndexOf("] ", StringComparison.Ordinal))).Distinct().Count());
        }

        /// <summary>
        /// Life.BuyItem: no count buys nothing, the same item stacks, an item bought under another name stands apart,
        /// prison goods leave the cash alone; the spending is on the year's bill and all of it is there after a reload.
        /// </summary>
        [Fact]
        public void BoughtItemsStackAndSurviveAReload()
        {
            StartWithCash(1000);
            var items = DatabaseSet.GetDatabase<ItemDatabase>();
            var chips = items.Snacks[0];
            var life = Life.CurrentLife;
            Assert.False(life.BuyItem(chips.Name, chips, 10, 0));
            Assert.True(life.BuyItem(chips.Name, chips, 10, 2));
            Assert.True(life.BuyItem(chips.Name, chips, 10, 3));
            Assert.True(life.BuyItem("限量" + chips.Name, chips, 10));
            Assert.True(life.BuyItem(chips.Name, chips, 10, 1, "", false, false, true));
            Assert.False(life.BuyItem(chips.Name, chips, 1000, 1, "", false));
            Assert.Equal(940, Self.Money.Value);
            Assert.Equal(60, life.GetTotalExpenditure());

            var player = GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(940, Self.Money.Value);
            Assert.Equal(new[] { (chips.Name, 5, false, EnumBackpackItemType.Food), ("限量" + chips.Name, 1, false, EnumBackpackItemType.Food), (chips.Name, 1, true, EnumBackpackItemType.Food) },
                Life.CurrentLife.HoldItems.Select(o => (o.Name, o.HoldCount, o.IsPrison, o.backpackItemType)));
        }
    }
}
