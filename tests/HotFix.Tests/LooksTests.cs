using System;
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
using SecondLife.Game.LifeCloth;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// People's looks: a haircut at the barber's, played from its panel, and the clothes (the shop's outfits of the
    /// year, buying an outfit) with the save under them.
    /// </summary>
    public class LooksTests
    {
        private const string Barber = "BarberShopPanel/Root/BarberShopRoot/";

        private const string Shop = "ClothShopChoicePanel/";

        private const string Pack = Shop + "PackRoot/PackRootBg/";

        private const string Cloth = Shop + "Root/ChooseClothRoot/ChooseCloth/Viewport/ChooseClothContent/ClothItem(Clone)/Root";

        private const string HairItem = Barber + "DownBg/ScrollHairItem/Viewport/Content/HairItem(Clone)";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        private void StartTeenWithCash(long cash)
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            for (int i = 0; i < 14; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Self.MoneyModifyEvent(cash - Self.Money.Value);
        }

        /// <summary>From the start, a life of age with cash in a town with a market hall, in the hall's shop whose button reads shop.</summary>
        private void EnterShop(int age, long cash, string shop)
        {
            m_Player = PlayerSteps.EnterNewLife(age: age, cash: cash, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            Self.MoneyModifyEvent(cash - Self.Money.Value);
            m_Player.GoTo("商场");
            m_Player.Tap(shop);
        }

        private void Continue()
        {
            var self = Self;
            m_Player = GamePlayer.Start(entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.NotSame(self, Self);
        }

        private static string Item(int index) => index == 0 ? HairItem : HairItem + "#" + (index + 1);

        /// <summary>Picks a new hairstyle in its first colour and pays: 3000 is taken and the hair is kept, also after a reload.</summary>
        [Fact]
        public void AHaircutIsPaidForAndKept()
        {
            EnterShop(14, 5000, "理发店");
            int style = (Self.Avatar.HairID + 1) % 3;
            m_Player.Run("click " + Barber + "DeskBg/DeskBtn", "click " + Barber + "DownBg/BtnOk", "click " + Item(style), "wait 2");
            Assert.Contains(m_Player.Screen(), l => l.Contains("更换发型需花费3000元"));
            m_Player.Run("click " + Barber + "DownBg/BtnOk", "click " + Item(0), "wait 2", "click " + Barber + "DownBg/BtnOk");
            Assert.Contains(m_Player.Screen(), l => l.Contains("费用总计：3000元"));
            m_Player.Run("click BarberShopPanel/PackRoot/PackRootBg/BuyButton");

            Assert.Contains(m_Player.Screen(), l => l.Contains("你花费了3000元理发"));
            Assert.Equal((2000L, style, 0), (Self.Money.Value, Self.Avatar.HairID, Self.Avatar.HairTexID));
            App.Make<IRepository>().Flush();
            Continue();
            Assert.Equal((2000L, style, 0), (Self.Money.Value, Self.Avatar.HairID, Self.Avatar.HairTexID));
        }

        /// <summary>Short of cash the haircut is refused: nothing is paid and the look tried on is undone.</summary>
        [Fact]
        public void AHaircutWithoutTheCashIsRefused()
        {
            EnterShop(14, 100, "理发店");
            var before = (Self.Avatar.HairID, Self.Avatar.HairTexID);
            m_Player.Run("click " + Barber + "DeskBg/DeskBtn", "click " + Barber + "DownBg/BtnOk", "click " + Item((before.HairID + 1) % 3), "wait 2",
                "click " + Barber + "DownBg/BtnOk", "click " + Barber + "DownBg/BtnOk", "click BarberShopPanel/PackRoot/PackRootBg/BuyButton");

            Assert.Contains(m_Player.Screen(), l => l.Contains("你的钱不足以支付理发费用"));
            Assert.Equal(100, Self.Money.Value);
            Assert.Equal(before, (Self.Avatar.HairID, Self.Avatar.HairTexID));
            var model = ModelFactory.GetPlayerModel(Self);
            Assert.Equal(before, (model.Avatar.HairID, model.Avatar.HairTexID));
        }

        /// <summary>
        /// At the clothes shop from the market hall: the entrance of the player's own stage lists its outfits; one is
        /// tried on with another variant and reset; packed (the pack opened twice), it is refused without a name and
        /// bought once under the name typed, the shop closing.
        /// </summary>
        [Fact]
        public void AnOutfitIsTriedOnNamedAndBought()
        {
            EnterShop(20, 100000, "服装店");
            m_Player.Run("click " + Shop + "Root/ClothShopRoot/ClothTypeEntranceItem3/" + (Self.Gender == EnumGender.Male ? "MaleButton" : "FemaleButton"), "wait 1");
            long price = long.Parse(m_Player.Shown(Cloth).TrimEnd('元'));
            m_Player.Run("click " + Cloth, "wait 2");
            m_Player.Run("click " + m_Player.Screen().Last(l => l.Contains("/ClothMaterialItem(Clone)#2 [")).Split(' ')[0], "wait 2");
            Assert.Equal("已换1处搭配", m_Player.Shown(Shop + "Root/DressRoot/ChangeClothDesLable"));
            m_Player.Run("click " + Shop + "Root/DressRoot/RawImagePlayerBg/ResetButton", "wait 2");
            Assert.Equal("已换0处搭配", m_Player.Shown(Shop + "Root/DressRoot/ChangeClothDesLable"));

            m_Player.Run("click " + Shop + "Root/DressRoot/PackButton", "click " + Pack + "CancleButton", "click " + Shop + "Root/DressRoot/PackButton",
                "type " + Pack + "ReNameBg/InputField ", "click " + Pack + "BuyButton");
            Assert.Equal("请给这套搭配起个名字。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "type " + Pack + "ReNameBg/InputField 风衣", "click " + Pack + "BuyButton", "wait 1");

            Assert.Null(m_Player.Shown(Shop + "Return"));
            Assert.Null(m_Player.Shown("Dialog/Text0"));
            var held = Assert.IsType<ClothBagData>(Assert.Single(Life.CurrentLife.HoldItems));
            Assert.Equal(("风衣", 100000 - price), (held.Name, Self.Money.Value));
        }

        /// <summary>From a daughter's card, an outfit bought for her is offered as a gift: the gift panel opens on her with the outfit.</summary>
        [Fact]
        public void AnOutfitBoughtForAChildIsGivenToHer()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 30, cash: 100000, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            var kid = App.Make<IRepository>().CreateInstance<LifePlayer>();
            kid.InitPlayer(EnumAppellation.Daughter, EnumGender.Female, Self.CurrentRegion, Self.CurrentCityLevel, Self.ID, 0, false,
                CustomHelper.GetBlindDataNpcData(Self, EnumGender.Female, 8).data, 0, false, true);
            kid.Age.Value = 8;
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1");
            m_Player.Tap(kid.FullName + "（女儿）");
            m_Player.Tap("给孩子买衣服");
            m_Player.Run("click " + Cloth, "wait 2");
            m_Player.Run("click " + Shop + "Root/DressRoot/PackButton", "click " + Pack + "BuyButton", "wait 1", "click Dialog/Options/Option0", "wait 1");

            var held = Assert.IsType<ClothBagData>(Assert.Single(Life.CurrentLife.HoldItems));
            Assert.Equal(kid.GetAppellationAndName(), held.Des);
            Assert.Equal(kid.FullName, m_Player.Shown("GiveGiftPanel/mainBg/characterBg/nameBg/tPCharaName"));
            Assert.Contains(m_Player.Screen(), l => l.Contains("/BagClothItem(Clone) [Button] " + held.Name));
        }

        /// <summary>
        /// The shop's outfits are drawn once a year (the everyday ones always among them); an outfit is bought only with
        /// the cash for it, goes into the bag as it was dressed, and is still there after a reload.
        /// </summary>
        [Fact]
        public void OutfitsOfTheYearAndBuyingOne()
        {
            StartTeenWithCash(1000);
            var datas = Life.CurrentLife.ClothShopDatas;
            Assert.Same(datas, Life.CurrentLife.ClothShopDatas);
            var young = datas[Self.Gender][Self.LifeStage];
            Assert.Contains(young, o => o.TimeType == EnumClothTimeType.None);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.NotSame(datas, Life.CurrentLife.ClothShopDatas);

            var cloth = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(Self.LifeStage, Self.Gender, 1, 1);
            cloth.JacketIndexs[0] = 3;
            var bag = DatabaseSet.GetDatabase<ItemDatabase>().ClothBags.Values[1];
            Assert.False(LifeEventHelper.BuyCloth(cloth, bag, "风衣", 2000));
            Assert.Empty(Life.CurrentLife.HoldItems);
            Assert.True(LifeEventHelper.BuyCloth(cloth, bag, "风衣", 600));
            cloth.JacketIndexs[0] = 0;

            App.Make<IRepository>().Flush();
            Continue();
            var held = Assert.IsType<ClothBagData>(Assert.Single(Life.CurrentLife.HoldItems));
            Assert.Equal((400L, "风衣", bag.GUID, 1, 3), (Self.Money.Value, held.Name, held.GUID, held.Cloth.ModelIndex, held.Cloth.JacketIndexs[0]));
        }

        /// <summary>The skin darkens and lightens within its shades and keeps after a reload; the model's figures follow the fat value.</summary>
        [Fact]
        public void TheSkinKeepsItsShadeAndTheFigureFollowsTheFat()
        {
            StartTeenWithCash(0);
            Assert.Equal(0, Self.CalColorValue(Self.Avatar.SkinColor));
            Self.ModifySkinColor(-5);
            Self.ModifySkinColor(130);
            Self.ModifySkinColor(-45);
            Assert.Equal(55, Self.CalColorValue(Self.Avatar.SkinColor));
            Continue();
            Assert.Equal(55, Self.CalColorValue(Self.Avatar.SkinColor));

            var figures = DatabaseSet.GetDatabase<ModelFatWeightDatabase>();
            Assert.Equal(new[] { EnumBodyType.Thin, EnumBodyType.Normal, EnumBodyType.Normal, EnumBodyType.Chubby, EnumBodyType.Fat },
                new[] { 20, 21, 60, 74, 100 }.Select(figures.GetBodyType));
        }
    }
}
