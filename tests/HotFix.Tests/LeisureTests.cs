using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeExhibitionCenter;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStore;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// Leisure in town, played from the start through Activity: the lottery station, the book store and its coffee bar,
    /// the exhibition center, the bar, the cinema, the restaurants, the quiz show, the travel agency and the station;
    /// the rules under them and the save.
    /// </summary>
    public class LeisureTests
    {
        private const string Lottery = "LotteryTicketStationPanel/Root/";

        /// <summary>The list of a facility reached from Activity (the activities' list is the first of the form).</summary>
        private const string Content = "GeneralActivityUIForm#2/Root/Scroll/Viewport/Content/";

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>A grown-up new life in a town (not a village), from the start, with this cash.</summary>
        private void StartWithCash(long cash)
        {
            m_Player = PlayerSteps.EnterNewLife(18, cash, p => p.CurrentCityLevel != EnumCityLevel.Village);
        }

        /// <summary>Activity, the facility, then (when given) its button whose text reads label.</summary>
        private void GoTo(string facility, string label = null)
        {
            m_Player.GoTo(facility);
            if (label != null)
            {
                m_Player.Tap(label);
            }
        }

        /// <summary>Closes the dialogs up one after the other (what was found out of a guest's likings comes after a treat).</summary>
        private void CloseDialogs() => m_Player.CloseDialogs();

        private static List<LotteryData> Tickets => Life.CurrentLife.HoldItems.OfType<LotteryData>().ToList();

        /// <summary>
        /// Two tickets bought (one marked lucky behind the ad, offered once a life), both scratched: the cash pays
        /// the tickets and gets the prizes, all on the year's bill and in the save; the rules list the prizes.
        /// </summary>
        [Fact]
        public void LotteryTicketsAreBoughtScratchedAndKept()
        {
            StartWithCash(1000);
            GoTo("娱乐中心", "彩票站");
            m_Player.Run("click " + Lottery + "btnBuy", "click Dialog/Options/Option0");
            string number = m_Player.Screen().First(l => l.Contains("Dialog/LotteryBuyItem0/Number")).Split(' ').Last();
            m_Player.Run("click Dialog/Options/Option1", "click Dialog/Close", "click " + Lottery + "btnBuy", "click Dialog/Options/Option2", "click Dialog/Close");
            Assert.Equal(new[] { number }, Tickets.Where(t => !t.IsLuckyNum).Select(t => t.IspNumber));
            Assert.Single(Tickets, t => t.IsLuckyNum);
            Assert.Equal(600, Self.Money.Value);
            m_Player.Run("click " + Lottery + "btnBuy");
            Assert.False(m_Player.Shows("标记为幸运号码"));

            m_Player.Run("click Dialog/Options/Option2", "click " + Lottery + "btnCrash", "click Dialog/LotteryCrashItem0/Crash", "click Dialog/LotteryCrashItem0/Crash");
            Assert.Equal("not interactable: Dialog/LotteryCrashItem0/Crash", m_Player.Execute("click Dialog/LotteryCrashItem0/Crash"));
            var table = DatabaseSet.GetDatabase<LotteryDatabase>();
            long won = Tickets.Sum(t => table.GetMoney(t.LotteryPrize));
            Assert.DoesNotContain(Tickets, t => t.LotteryPrize == EnumLotteryPrize.None);
            Assert.Equal(600 + won, Self.Money.Value);
            Assert.Equal(400, Life.CurrentLife.ExpenditureDictionary["彩票"].Key);

            m_Player.Run("click Dialog/Close");
            GameObject.Find("UIRoot").transform.Find(Lottery + "rulesTitle/Text (TMP)/rulesBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(m_Player.Shows("LifeLotteryRules/PrizeFirst [Text] 一等奖"));

            var player = GamePlayer.Start(null, entrance: false);
            App.Make<Main>().InitSystems();
            player.Wait(0.1f);
            Assert.Equal(2, Tickets.Count);
            Assert.Equal(600 + won, Self.Money.Value);
        }

        /// <summary>The station refuses a ticket the cash can't pay (and offers no ad for it) and a scratch with no ticket of this year.</summary>
        [Fact]
        public void LotteryRefusesWhatCantBeDone()
        {
            StartWithCash(100);
            GoTo("娱乐中心", "彩票站");
            m_Player.Run("click " + Lottery + "btnCrash");
            Assert.True(m_Player.Shows("这张彩票还不能兑奖。"));
            m_Player.Run("click Dialog/Close", "click " + Lottery + "btnBuy");
            Assert.False(m_Player.Shows("标记为幸运号码"));
            m_Player.Run("click Dialog/Options/Option1");
            Assert.True(m_Player.Shows("你的钱不够买彩票。"));
            Assert.Empty(Tickets);
            Assert.Equal(100, Self.Money.Value);

            // A ticket of last year is kept but can't be scratched.
            Self.MoneyModifyEvent(100);
            m_Player.Run("click Dialog/Close", "click " + Lottery + "btnBuy", "click Dialog/Options/Option1", "click Dialog/Close");
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            CloseDialogs();
            m_Player.Run("click " + Lottery + "btnCrash");
            Assert.True(m_Player.Shows("这张彩票还不能兑奖。"));
            Assert.Equal(EnumLotteryPrize.None, Assert.Single(Tickets).LotteryPrize);
        }

        /// <summary>
        /// The books for sale: two of one book bought, the cash, the stock and the bag changed and the line in the history; a
        /// book out of stock takes no tap. A book of the shelf read: the year's read is used and the book does its good.
        /// </summary>
        [Fact]
        public void BooksAreBoughtAndRead()
        {
            StartWithCash(1000);
            var books = DatabaseSet.GetDatabase<ItemDatabase>().Books;
            var store = new BookStore(EnumItemType.Book) { bookShelfBooksGUIDs = { books[0].GUID } };
            foreach (var book in books.Take(2))
            {
                store.SellingItemGUID.Add(book.GUID);
                store.PriceDic[book.GUID] = 50;
                store.ProductStoreDic[book.GUID] = book == books[0] ? 2 : 0;
            }
            Life.CurrentLife.TriggerBehavior("GetBookStoreData", store);
            GoTo(Life.CurrentLife.BookStoreName, "买书");
            m_Player.Run("click " + Books + "ItemButton(Clone)", "click Dialog/CountControl0/Add", "click Dialog/Options/Option0");
            Assert.True(m_Player.Shows($"你买了2本《{books[0].Name}》，共花费100元。"));
            Assert.Equal(900, Self.Money.Value);
            Assert.Equal(2, Assert.Single(Life.CurrentLife.HoldItems).HoldCount);
            Assert.Equal(0, store.ProductStoreDic[books[0].GUID]);
            m_Player.Run("click Dialog/Close", "click " + Books + "ItemButton(Clone)#2");
            Assert.False(m_Player.Shows("Dialog/"));

            SecondLife.Helper.LifeEventHelper.ModifyPropertyValueEvent(Self, "IQ", 50 - Self.IQ.Value, 50 - Self.IQ.Value);
            int iq = Self.IQ.Value;
            m_Player.Run("click GeneralActivityUIForm#3/Return");
            m_Player.Tap("看书");
            m_Player.Run("click LifeBooksShelf/Book0");
            Assert.True(Life.CurrentLife.IsBehaviorTriggered("BookStoreReadBook"));
            Assert.True(m_Player.Shows(books[0].DialogContent));
            Assert.InRange(Self.IQ.Value - iq, books[0].BonusResult[0].Min, books[0].BonusResult[0].Max);
        }

        /// <summary>
        /// The exhibitions of the year: one visited for its ticket (cash, bill, abilities), a second visited free
        /// behind the ad, then no more; a ticket the cash can't pay is refused.
        /// </summary>
        [Fact]
        public void ExhibitionsAreVisitedTwiceAYearAtMost()
        {
            StartWithCash(100);
            var table = DatabaseSet.GetDatabase<ExhibitionCenterDatabase>().ExhibitionCenterTemplates;
            var exhibitions = table.Take(3).Select((t, i) => new Exhibition
            {
                TemplateGUID = t.GUID, Title = t.Title, EnumExhibition = t.EnumExhibition, TicketPrice = new[] { 80, 500, 60 }[i],
            }).ToList();
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.GetExhibitionData, exhibitions);
            GoTo(Self.CurrentCityName + "展览中心");
            m_Player.Run("click " + Content + "ExhibitionTicket_Art_0(Clone)#2", "click Dialog/Options/Option0");
            Assert.True(m_Player.Shows("你的钱不够买门票"));
            m_Player.Run("click Dialog/Close", "click " + Content + "ExhibitionTicket_Art_0(Clone)", "click Dialog/Options/Option0");
            Assert.Equal(20, Self.Money.Value);
            Assert.True(exhibitions[0].HadIn);
            Assert.InRange(Self.ArtAbility.Value, 2, 5);
            Assert.Equal(80, Life.CurrentLife.ExpenditureDictionary["展览门票"].Key);
            Assert.True(m_Player.Shows("LifeVisitExhibition/Feedback"));

            m_Player.Run("click LifeVisitExhibition/Close", "click " + Content + "ExhibitionTicket_Art_0(Clone)#2", "click Dialog/Options/Option0");
            Assert.True(exhibitions[1].HadIn);
            Assert.Equal(20, Self.Money.Value);
            m_Player.Run("click LifeVisitExhibition/Close", "click " + Content + "ExhibitionTicket_Science_0(Clone)");
            Assert.True(m_Player.Shows("你今年已经参观过展览了"));
        }

        private const string Coffee = "CoffeeBarOrderPanel/Root/Scroll/";

        private const string Bar = "BarOrderPanel/Root/Scroll/";

        private const string People = "ChoosePeople/ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot/InvitePeopleItem(Clone)";

        /// <summary>
        /// The coffee bar: two dishes ordered with the father invited; paid for both, the bill, the father likes the
        /// self player more and the visit is kept; with nothing chosen Pay can't be tapped, and an order beyond the
        /// cash is refused.
        /// </summary>
        [Fact]
        public void TheCoffeeBarServesAnOrderWithAGuest()
        {
            StartWithCash(0);
            GoTo(Life.CurrentLife.BookStoreName, "咖啡吧");
            m_Player.Run("click " + Lobby + "CoffeeBarItem(Clone)/Order");
            var dishes = (List<SecondLife.Game.LifeRestaurant.CoffeeBarDishesData>)Life.CurrentLife.GetTriggerBehaviorUserData("GetCoffeeBarDisherData");
            Assert.Equal("not interactable: " + Coffee + "CostRoot/Line/ConfirmPay", m_Player.Execute("click " + Coffee + "CostRoot/Line/ConfirmPay"));
            m_Player.Run("click " + Coffee + "Viewport/Content/DrinkContent/CoffeeBarInvitationItem(Clone)", "click " + Coffee + "Viewport/Content/DesertContent/CoffeeBarInvitationItem(Clone)");
            long cost = dishes[0].Price + dishes[3].Price;
            Assert.True(m_Player.Shows(Coffee + "CostRoot/Line/CostLabel [Text] " + cost));
            m_Player.Run("click " + Coffee + "CostRoot/Line/ConfirmPay");
            Assert.True(m_Player.Shows("你的钱不够。"));
            Assert.Equal(0, Self.Money.Value);

            Self.MoneyModifyEvent(1000);
            Self.Father.Favorability.Value = 0;
            m_Player.Run("click Dialog/Close", "click " + Coffee + "InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem",
                "click CoffeeBarOrderPanel/" + People, "click CoffeeBarOrderPanel/ChoosePeople/ChoosePeopleRoot/ConfirmPeople", "click " + Coffee + "CostRoot/Line/ConfirmPay");
            Assert.True(m_Player.Shows($"你和{Self.Father.FullName}一起点了{dishes[0].Name}、{dishes[3].Name}"));
            Assert.Equal(1000 - cost, Self.Money.Value);
            Assert.Equal(cost, Life.CurrentLife.ExpenditureDictionary["咖啡店消费"].Key);
            Assert.InRange(Self.Father.Favorability.Value, 1, 10);
            Assert.True(Life.CurrentLife.IsBehaviorTriggered("go_coffeebar_Pay"));
        }

        /// <summary>
        /// The bar (for a grown-up): a snack alone is refused, a second guest too, however often tapped; a drink and a snack with the father
        /// are paid, and the father, out at the bar once this year, can't be invited again.
        /// </summary>
        [Fact]
        public void TheBarWantsADrinkAndOneGuestOnce()
        {
            StartWithCash(1000);
            GoTo("娱乐中心", "酒吧");
            m_Player.Run("click " + Lobby + "BarItem(Clone)/Order");
            var menu = (List<SecondLife.Game.LifeBar.BarItemData>)Life.CurrentLife.GetTriggerBehaviorUserData("GetBarItemsData");
            m_Player.Run("click " + Bar + "Viewport/Content/RefreshmentsContent/BarInvitationItem(Clone)", "click " + Bar + "CostRoot/Line/ConfirmPay");
            Assert.True(m_Player.Shows("请至少点一杯酒。"));
            m_Player.Run("click Dialog/Close", "click " + Bar + "Viewport/Content/DrinkContent/BarInvitationItem(Clone)",
                "click " + Bar + "InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem", "click BarOrderPanel/" + People, "click BarOrderPanel/" + People);
            Assert.True(m_Player.Shows("邀请人数已达上限。"));
            m_Player.Run("click Dialog/Options/Option0", "click BarOrderPanel/" + People);
            Assert.True(m_Player.Shows("邀请人数已达上限。"));
            m_Player.Run("click Dialog/Options/Option0", "click BarOrderPanel/ChoosePeople/ChoosePeopleRoot/ConfirmPeople", "click " + Bar + "CostRoot/Line/ConfirmPay");
            long cost = menu.First(o => o.IsDrink).Price + menu.First(o => !o.IsDrink).Price;
            Assert.Equal(1000 - cost, Self.Money.Value);
            string guest = Life.GetAvaliablePlayers(Constant.LocStr.FamilyMember, true).Single(o => Life.CurrentLife.IsBehaviorTriggered("OutBar" + o.FullName)).FullName;
            Assert.True(m_Player.Shows($"你和{guest}一起点了"));

            CloseDialogs();
            m_Player.Run("click " + Lobby + "BarItem(Clone)/Order", "click " + Bar + "InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem");
            string item = m_Player.Screen().First(l => l.Contains("FamilyMembersRoot/") && l.EndsWith(guest)).Split(' ')[0];
            m_Player.Run("click " + item);
            Assert.True(m_Player.Shows("Dialog/Text0 [Text] " + guest));
            Assert.False(m_Player.Shows("ChoosedRoot/InvitePeopleItem"));
            m_Player.Run("click Dialog/Close", "click " + item);
            Assert.True(m_Player.Shows("Dialog/Text0 [Text] " + guest));
        }

        private const string Lobby = "BookStoreCoffeeBarPanel/Root/Scroll/";

        private const string Books = "GeneralActivityUIForm#3/Root/Scroll/Viewport/Content/";

        /// <summary>
        /// The book store: a shelf book read (the year's read used, then once more behind the ad, then refused), and
        /// its coffee bar opened (its books are bought as BooksAreBoughtAndRead buys them).
        /// </summary>
        [Fact]
        public void TheBookStoreLendsSellsAndLeadsToItsCoffeeBar()
        {
            StartWithCash(1000);
            GoTo(Life.CurrentLife.BookStoreName);
            m_Player.Run("click " + Content + "GenericButton(Clone)", "click LifeBooksShelf/Book0", "click Dialog/Close",
                "click " + Content + "GenericButton(Clone)", "click Dialog/Options/Option0", "click LifeBooksShelf/Book1",
                "click Dialog/Close", "click " + Content + "GenericButton(Clone)");
            Assert.True(m_Player.Shows("你今年已经看过书了。"));

            m_Player.Run("click Dialog/Close");
            m_Player.Tap("咖啡吧");
            Assert.True(m_Player.Shows("BookStoreCoffeeBarPanel/Root/Title/TitleLabel [Text] 咖啡吧"));
        }

        /// <summary>
        /// The coffee bar's lobby: a pick of the day bought once, the order panel opened until the coffee bar is paid
        /// for, a stranger's book guessed once, the phone number refused, then a friend made behind the ad.
        /// </summary>
        [Fact]
        public void TheCoffeeBarLobbySellsOrdersAndMakesFriends()
        {
            StartWithCash(1000);
            GoTo(Life.CurrentLife.BookStoreName, "咖啡吧");
            var picks = (List<SecondLife.Game.LifeBar.RecommendationItem>)Life.CurrentLife.GetTriggerBehaviorUserData("go_coffeebar_Item");
            m_Player.Run("click " + Lobby + "CoffeeBarItem(Clone)/DailyRecommendation1", "click Dialog/Options/Option0", "click Dialog/Close",
                "click " + Lobby + "CoffeeBarItem(Clone)/DailyRecommendation1");
            Assert.True(m_Player.Shows("你今年已经买过推荐商品了。"));
            Assert.Equal(1000 - picks[0].Price, Self.Money.Value);
            Assert.Equal(picks[0].ItemGuid, Assert.Single(Life.CurrentLife.HoldItems).GUID);

            var npcs = (List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData("go_coffeebar_NPC");
            var npc = npcs[0];
            m_Player.Run("click Dialog/Close", "click " + Lobby + "Viewport/Content/NpcButton(Clone)", "click Dialog/Options/Option0", "click Dialog/Options/Option0",
                "click Dialog/Close", "click " + Lobby + "Viewport/Content/NpcButton(Clone)", "click Dialog/Options/Option0");
            Assert.True(m_Player.Shows($"你今年已经和{npc.GetFullName()}聊过天了。"));
            // After the chat (the right book, drawn at random, raises the liking): no liking, so the first ask is refused.
            npc.LikePercent = 0;
            m_Player.Run("click Dialog/Close", "click " + Lobby + "Viewport/Content/NpcButton(Clone)", "click Dialog/Options/Option1");
            Assert.True(m_Player.Shows($"{npc.GetFullName()}婉拒了你"));
            m_Player.Run("click Dialog/Close", "click " + Lobby + "Viewport/Content/NpcButton(Clone)", "click Dialog/Options/Option1");
            Assert.Contains(LifePlayer.SelfPlayer.GetPlayers(new List<EnumAppellation> { EnumAppellation.Private }), o => o.FullName == npc.GetFullName());
            Assert.DoesNotContain(npc, npcs);

            m_Player.Run("click " + Lobby + "CoffeeBarItem(Clone)/Order");
            Assert.True(m_Player.Shows("CoffeeBarOrderPanel/Root/Scroll/CostRoot/Line/ConfirmPay"));
            Life.CurrentLife.TriggerBehavior("go_coffeebar_Pay");
            m_Player.Run("click CoffeeBarOrderPanel/Return", "click " + Lobby + "CoffeeBarItem(Clone)/Order");
            Assert.True(m_Player.Shows("你今年已经去过咖啡吧了。"));
        }

        /// <summary>
        /// The cinema: a film watched with a parent (both tickets paid, the bill, the parent pleased, the film not
        /// shown again this year), the classic behind the ad once a year.
        /// </summary>
        [Fact]
        public void TheCinemaShowsAFilmToTwoAndTheClassicOnce()
        {
            StartWithCash(1000);
            Self.Father.Favorability.Value = Self.Mother.Favorability.Value = 0;
            GoTo("商场", Life.CurrentLife.CinemaName);
            m_Player.Run("click CinemaPanel/Root/Scroll/counter", "click CinemaPanel/Root1/Scroll1/Viewport/Content/GeneralGymButton(Clone)");
            var film = ((List<SecondLife.Game.LifeMarket.Movie>)Life.CurrentLife.GetTriggerBehaviorUserData("lisMovieYear"))[0];
            m_Player.Run("click CinemaPanel/" + People);
            string guestName = m_Player.Screen().First(l => l.Contains("ChoosedRoot/")).Split(' ').Last();
            m_Player.Run("click CinemaPanel/ChoosePeople/ChoosePeopleRoot/ConfirmPeople");
            if (m_Player.Shows("双喜临门"))
            {
                m_Player.Run("click Dialog/Options/Option2");
            }
            while (!m_Player.Shows($"《{film.Name}》") && m_Player.Shows("Dialog/Close"))
            {
                m_Player.Run("click Dialog/Close");
            }
            Assert.True(m_Player.Shows($"《{film.Name}》"));
            long price = film.MoviePrice.GetRegionPrice();
            Assert.Equal(1000 - 2 * price, Self.Money.Value);
            Assert.Equal(2 * price, Life.CurrentLife.ExpenditureDictionary["看电影"].Key);
            Assert.Equal(15, new[] { Self.Father, Self.Mother }.Single(o => o.FullName == guestName).Favorability.Value);
            CloseDialogs();
            m_Player.Run("click CinemaPanel/Root1/Scroll1/Viewport/Content/GeneralGymButton(Clone)");
            Assert.True(m_Player.Shows("你今年已经看过这部电影了。"));

            int mood = Self.Mood.Value;
            m_Player.Run("click Dialog/Close", "click CinemaPanel/Root1/Scroll1/classic", "click Dialog/Options/Option0", "click Dialog/Close", "click CinemaPanel/Root1/Scroll1/classic");
            Assert.True(m_Player.Shows("你今年已经看过免费电影了。"));
            Assert.Equal(System.Math.Min(100, mood + 25), Self.Mood.Value);
        }

        /// <summary>The bar's lobby (opened as the recreation hub opens it): a drink of the day had at its price, and the order panel opened.</summary>
        [Fact]
        public void TheBarLobbyPoursTheDrinkOfTheDay()
        {
            StartWithCash(1000);
            GoTo("娱乐中心", "酒吧");
            var pick = ((List<SecondLife.Game.LifeBar.RecommendationItem>)Life.CurrentLife.GetTriggerBehaviorUserData("go_bar_Item"))[0];
            m_Player.Run("click " + Lobby + "BarItem(Clone)/DailyRecommendation1", "click Dialog/Options/Option0");
            Assert.Equal(1000 - pick.Price, Self.Money.Value);
            Assert.Equal(pick.Price, Life.CurrentLife.ExpenditureDictionary["充值"].Key);
            Assert.True(m_Player.Shows("LifeBarItemInfo/Name"));
            m_Player.Run("click LifeBarItemInfo/Close", "click " + Lobby + "BarItem(Clone)/Order");
            Assert.True(m_Player.Shows("BarOrderPanel/Root/Scroll/CostRoot/Line/ConfirmPay"));
        }

        private static string Loc(string key) => Wingjoy.Framework.Runtime.CoreMain.Loc.GS(key);

        /// <summary>The whole number in the text shown at path ("票价： 1357元" gives 1357).</summary>
        private long Number(string path) => long.Parse(new string(m_Player.Shown(path).Where(char.IsDigit).ToArray()));

        private const string Destinations = "ChooseDestinationPanel/Root/Scroll/Viewport/Content/CarStationButton(Clone)";

        private const string Ticket = "ChooseDestinationPanel/SecondWindow/BuyTicketRoot/";

        /// <summary>
        /// The station: a train ticket the cash can't pay is refused; paid, the train takes the player to the town
        /// and back to the main screen.
        /// </summary>
        [Fact]
        public void ATrainTicketTakesThePlayerToAnotherTown()
        {
            StartWithCash(0);
            GoTo("车站", "火车站");
            string town = m_Player.Shown(Destinations);
            m_Player.Run("click " + Destinations, "click " + Ticket + "SetOut");
            Assert.True(m_Player.Shows(Loc("[SecondWindowUIGroup.NoMoneyPayTiket]")));
            long fare = Number(Ticket + "TicketPriceLabel");
            Self.MoneyModifyEvent(fare + 100);
            m_Player.Run("click Dialog/Close", "click " + Ticket + "SetOut", "wait 4", "click ChooseDestinationPanel/SecondWindow/ArriveRoot/Confirm", "wait 1");
            Assert.Equal(town, Self.CurrentCityName);
            Assert.Equal(100, Self.Money.Value);
            Assert.EndsWith(town, m_Player.Shown("MainCanvasPanel/MainButtons/LocationBg/LocationLabel"));
        }

        private const string Order = "RestaurantOrderPanel/Root/Scroll/";

        /// <summary>
        /// A restaurant of the market hall: a dish beyond the cash can't be paid; with the cash and a parent invited
        /// the meal is paid, on the year's bill, and the player is back on the main screen.
        /// </summary>
        [Fact]
        public void ARestaurantMealIsPaidFor()
        {
            StartWithCash(10);
            GoTo("商场");
            m_Player.Run("click " + Content + "GenericButton(Clone)", "wait 1");
            Assert.Equal("not interactable: " + Order + "CostRoot/Line/ConfirmPay", m_Player.Click(Order + "CostRoot/Line/ConfirmPay"));
            var dish = m_Player.Screen().First(l => l.StartsWith(Order + "Viewport/Content/") && l.Contains("[Button]")).Split(' ')[0];
            m_Player.Run("click " + dish);
            long cost = Number(Order + "CostRoot/Line/CostLabel");
            Assert.Equal("not interactable: " + Order + "CostRoot/Line/ConfirmPay", m_Player.Click(Order + "CostRoot/Line/ConfirmPay"));

            Self.MoneyModifyEvent(990);
            m_Player.Run("click " + Order + "InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem", "click RestaurantOrderPanel/" + People);
            string guest = m_Player.Screen().First(l => l.Contains("ChoosedRoot/")).Split(' ').Last();
            m_Player.Run("click RestaurantOrderPanel/ChoosePeople/ChoosePeopleRoot/ConfirmPeople", "click " + dish, "click " + dish);
            cost = Number(Order + "CostRoot/Line/CostLabel");
            m_Player.Run("click " + Order + "CostRoot/Line/ConfirmPay", "wait 1");
            Assert.Contains(guest, m_Player.Shown("Dialog/Text0"));
            Assert.Equal(1000 - cost, Self.Money.Value);
            Assert.Equal(cost, Life.CurrentLife.ExpenditureDictionary[Loc("[EnumBillEntry.Restaurant]")].Key);
            Assert.False(CoreHotFix.UI.Has<RestaurantOrderPanel>());
        }

        private const string Brain = "SuperBrainPanel/AnswerPlate/GameStage/";

        /// <summary>
        /// The quiz show of the recreation hall: the entry fee paid, the first question answered right (the second
        /// comes), the second answered wrong: the show is over.
        /// </summary>
        [Fact]
        public void TheQuizShowTakesItsFeeAndEndsOnAWrongAnswer()
        {
            StartWithCash(3000);
            GoTo("娱乐中心", "最强大脑");
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0", "wait 1");
            Assert.Equal(1000, Self.Money.Value);
            Assert.Equal(2000, Life.CurrentLife.ExpenditureDictionary[Loc("[EnumBillEntry.SuperBrain]")].Key);

            m_Player.Run("click SuperBrainPanel/AnswerPlate/ReadyStage/ReadyBtn", "wait 5");
            for (int n = 0; n < 2; n++)
            {
                var question = DatabaseSet.GetDatabase<QuestionDatabase>().SuperBrainQuestions.First(q => q.Content == m_Player.Shown(Brain + "QuestionContent"));
                var answer = m_Player.Screen().First(l => l.StartsWith(Brain + "AnserRoot/") && l.EndsWith(". " + question.Answer[0]) == (n == 0)).Split(' ')[0];
                m_Player.Run("click " + answer, "click Dialog/Options/Option0", "wait 5");
            }
            Assert.Contains("第二题", m_Player.Shown(Brain + "BonusContent"));
            Assert.True(m_Player.Shows("Dialog/"));
        }

        private const string Plan = "TravelPanel/TravelPlanRoot/TravelPlan/";

        private const string Invite = "TravelPanel/TravelPlanInviteRoot/TravelPlanInvite/";

        /// <summary>
        /// The travel agency: a trip beyond the cash is refused; a trip paid (its cost as planned) and the agency
        /// closed for the rest of the year.
        /// </summary>
        [Fact]
        public void ATripIsPaidAndTakenOnceAYear()
        {
            StartWithCash(100);
            // A sight of another region (one in the player's own town is a stay at home, which the year does not count).
            string region = "TravelPanel/Root/TogGroup/" + (Self.CurrentCityDefinition.Region == SecondLife.Data.LifeCity.EnumRegion.EastCoast ? "TogCentralSection" : "TogEastCoast");
            GoTo("娱乐中心", "旅行社");
            m_Player.Run("click " + region);
            string sight = m_Player.Shown("TravelPanel/Root/Scroll/Viewport/Content/TravelButton(Clone)");
            m_Player.Run("click TravelPanel/Root/Scroll/Viewport/Content/TravelButton(Clone)", "click " + Plan + "RestDayBg/BtnAdd", "click " + Plan + "GoBtn");
            long cost = Number(Invite + "CostBg/CostLable");
            m_Player.Run("click " + Invite + "GoBtn", "click Dialog/Options/Option1", "wait 3");
            Assert.True(m_Player.Shows(Loc("[Travel.MoneyNotEnough]")));
            Assert.Equal(100, Self.Money.Value);

            Self.MoneyModifyEvent(10000);
            CloseDialogs();
            GoTo("娱乐中心", "旅行社");
            m_Player.Run("click " + region, "click TravelPanel/Root/Scroll/Viewport/Content/TravelButton(Clone)", "click " + Plan + "RestDayBg/BtnAdd", "click " + Plan + "GoBtn");
            cost = Number(Invite + "CostBg/CostLable");
            m_Player.Run("click " + Invite + "GoBtn", "click Dialog/Options/Option1", "wait 3");
            Assert.True(m_Player.Shows($"你去{sight}旅行了一趟"));
            Assert.Equal(10100 - cost, Self.Money.Value);
            CloseDialogs();
            GoTo("娱乐中心", "旅行社");
            Assert.True(m_Player.Shows(Loc("[Travel.TravelOut]")));
        }

        /// <summary>
        /// The stations' rules: a train goes to every town but a village, a coach within the region, never to the city
        /// itself; a child may not go out alone (the journey itself is ATrainTicketTakesThePlayerToAnotherTown's).
        /// </summary>
        [Fact]
        public void StationsTakeGrownUpsToOtherCities()
        {
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            do
            {
                App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            }
            while (Self.CurrentCityLevel == EnumCityLevel.Village);
            var cities = DatabaseSet.GetDatabase<CityDatabase>();
            var here = Self.CurrentCityDefinition;
            var byTrain = cities.GetAvailableCitiesToGo(here, true);
            Assert.DoesNotContain(byTrain, o => o.Level == EnumCityLevel.Village || o.Name == here.Name);
            Assert.All(cities.GetAvailableCitiesToGo(here, false), o => Assert.Equal(here.Region, o.Region));

            Assert.False(Self.CheckCanGoOut());
            m_Player.Wait(0.1f);
            Assert.True(m_Player.Shows("你还未成年"));
            for (int i = 0; i < 18; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.True(Self.CheckCanGoOut());
        }

        /// <summary>A stranger of the coffee bar who gives the number is a friend: listed to invite and in Relationship's friends.</summary>
        [Fact]
        public void AStrangerWhoGivesTheNumberIsAFriendToInvite()
        {
            StartWithCash(1000);
            GoTo(Life.CurrentLife.BookStoreName, "咖啡吧");
            var npc = ((List<SpecificStrangerData>)Life.CurrentLife.GetTriggerBehaviorUserData("go_coffeebar_NPC"))[0];
            npc.LikePercent = 100;
            m_Player.Run("click " + Lobby + "Viewport/Content/NpcButton(Clone)", "click Dialog/Options/Option1",
                "click " + Lobby + "CoffeeBarItem(Clone)/Order", "click " + Coffee + "InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem");
            Assert.True(m_Player.Shows("FriendsRoot/InvitePeopleItem(Clone) [Button] " + npc.GetFullName()));
            m_Player.Run("click CoffeeBarOrderPanel/Return", "click MainCanvasPanel/MainButtons/Relationship", "wait 1", "click RelationshipPanel/Root/ToggleGroup/Friends", "wait 1");
            Assert.True(m_Player.Shows("[Button] " + npc.GetFullName() + "（熟人）"));
        }

        /// <summary>
        /// The quiz show answered right, each question in time (from the sixth on a clock of 15 seconds runs): past the
        /// sixth to the eighth, where the prize is taken home, told in one line of the history, and the show is closed.
        /// </summary>
        [Fact]
        public void TheQuizShowAnsweredRightInTimeIsLeftWithThePrize()
        {
            StartWithCash(3000);
            GoTo("娱乐中心", "最强大脑");
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0", "wait 1", "click SuperBrainPanel/AnswerPlate/ReadyStage/ReadyBtn", "wait 5");
            for (int n = 0; n < 8; n++)
            {
                string bonus = m_Player.Shown(Brain + "BonusContent");
                var question = DatabaseSet.GetDatabase<QuestionDatabase>().SuperBrainQuestions.First(q => q.Content == m_Player.Shown(Brain + "QuestionContent"));
                m_Player.Run("click " + m_Player.Screen().First(l => l.StartsWith(Brain + "AnserRoot/") && l.EndsWith(". " + question.Answer[0])).Split(' ')[0], "click Dialog/Options/Option0");
                for (int wait = 0; wait < 10 && m_Player.Shown(Brain + "BonusContent") == bonus && !m_Player.Shows("带奖金离开"); wait++)
                {
                    m_Player.Run("wait 1");
                }
            }
            // The prize is taken while a viewer's comment crosses the screen.
            m_Player.Run("click Dialog/Options/Option1");
            for (int wait = 0; wait < 10 && !m_Player.Shows("SuperBrainPanel/TopPlate/BarrageArea/"); wait++)
            {
                m_Player.Run("wait 1");
            }
            m_Player.Run("click Dialog/Options/Option0", "wait 1", "click MainCanvasPanel/MainButtons/NextYear");
            Assert.False(m_Player.Shows(Brain));
            Assert.Equal("我参加了最强大脑，答对了8题，赢得奖金1.6万元。", Assert.Single(Life.CurrentLife.GetHistoryRecords(), r => r.Value.Contains("最强大脑")).Value);
        }
    }
}
