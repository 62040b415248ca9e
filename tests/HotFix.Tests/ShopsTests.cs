using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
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
    /// The shops of the city, played from their panels: buying with a count, the stock of the year, sold-out tiles and
    /// the purchases they refuse; and the rules under them (Life.BuyItem, the save).
    /// </summary>
    public class ShopsTests
    {
        private const string Tile = "GeneralActivityUIForm/Root/Scroll/Viewport/Content/ItemButton(Clone)";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        private void StartWithCash(long cash)
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Self.MoneyModifyEvent(cash);
        }

        private void Run(params string[] lines) => m_Player.Run(lines);

        private bool Shows(string text) => m_Player.Screen().Any(l => l.Contains(text));

        private static StoreBase Store(string key) => (StoreBase)Life.CurrentLife.GetTriggerBehaviorUserData(key + Self.CurrentCityName);

        /// <summary>Opens the shop, taps its tile and Buy: one item bought at the year's price, the stock one less.</summary>
        [Theory]
        [InlineData("Supermarket", "SupermarketYearData", "")]
        [InlineData("Snack", "SnackStorePanelYearData", "")]
        [InlineData("Lucky", "LuckyShopPanelYearData", "")]
        [InlineData("Bag", "BagShopPanelYearData", "#2")]
        [InlineData("Pharmacy", "PharmacyPanelYearData", "#2")]
        [InlineData("Store3C", Constant.YearBehavior.Get3CStoreData, "")]
        public void EachShopSellsItsGoodsOfTheYear(string shop, string key, string tile)
        {
            StartWithCash(100000);
            switch (shop)
            {
                case "Supermarket": CoreHotFix.UI.Open<SupermarketPanel>(OpenMode.TopSwitch); break;
                case "Snack": CoreHotFix.UI.Open<SnackStorePanel>(OpenMode.TopSwitch); break;
                case "Lucky": CoreHotFix.UI.Open<LuckyShopPanel>(OpenMode.TopSwitch); break;
                case "Bag": CoreHotFix.UI.Open<BagShopPanel>(OpenMode.TopSwitch); break;
                case "Pharmacy": CoreHotFix.UI.Open<PharmacyPanel>(OpenMode.TopSwitch); break;
                default: CoreHotFix.UI.Open<Store3CPanel>(OpenMode.TopSwitch); break;
            }
            var store = Store(key);
            var stock = new Dictionary<string, int>(store.ProductStoreDic);
            Run("click " + Tile + tile, "click Dialog/Options/Option0");

            var held = Assert.Single(Life.CurrentLife.HoldItems);
            Assert.Equal(1, held.HoldCount);
            Assert.Equal(100000 - store.PriceDic[held.GUID], Self.Money.Value);
            Assert.Equal(stock[held.GUID] - 1, store.ProductStoreDic[held.GUID]);
            Assert.True(Shows(held.Name));
        }

        /// <summary>The shops refuse a purchase the cash can't pay, and a strongbox to one who owns no home.</summary>
        [Fact]
        public void ShopsRefuseWhatCantBeBought()
        {
            StartWithCash(0);
            CoreHotFix.UI.Open<SupermarketPanel>(OpenMode.TopSwitch);
            Run("click " + Tile, "click Dialog/Options/Option0", "click Dialog/Options/Option1");
            Assert.True(Shows("的钱不够"));
            Assert.Empty(Life.CurrentLife.HoldItems);

            Run("click Dialog/Close");
            Self.MoneyModifyEvent(100000);
            CoreHotFix.UI.Open<BagShopPanel>(OpenMode.TopSwitch);
            Run("click " + Tile.Replace("Form/", "Form#2/"), "click Dialog/Options/Option0");
            Assert.True(Shows("持有房产才可以购买保险箱！"));
            Assert.Empty(Life.CurrentLife.HoldItems);
            Assert.Equal(100000, Self.Money.Value);
        }

        /// <summary>A special of the lucky shop has one in stock: once bought, its tile opens nothing more.</summary>
        [Fact]
        public void ASoldOutTileTakesNoMoreTaps()
        {
            StartWithCash(100000);
            CoreHotFix.UI.Open<LuckyShopPanel>(OpenMode.TopSwitch);
            Run("click " + Tile, "click Dialog/Options/Option0", "click Dialog/Options/Option1", "click Dialog/Close", "click " + Tile);
            Assert.False(Shows("Dialog/"));
            Assert.Equal(0, Store("LuckyShopPanelYearData").ProductStoreDic[Life.CurrentLife.HoldItems[0].GUID]);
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
