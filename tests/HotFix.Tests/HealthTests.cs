/*
 * Plays the health, service, asset, bag and bill features from a new life through GamePlayer,
 * tapping screen paths and reading shown text, and checks both what the screen says and the game
 * state behind it. Most tests begin with StartAdult, and many set fields on LifePlayer.SelfPlayer
 * or Life.CurrentLife directly to reach a case quickly. Buttons and Back turn screen lines into
 * paths that can be tapped, and CloseDialogs clears every dialog still queued. CommandNextYear is
 * sent through the message bus wherever a yearly limit or reset is tested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeGym;
using SecondLife.Game.LifeItem;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// Health, services, assets, the bag and the bill, played from the start as a person reaches them (Activity and a
    /// facility, the Asset button, the top bar's BackPack and Bill); and the rules they rest on (who pays the doctor,
    /// the yearly limits, the cards' years, the bag's room).
    /// </summary>
    public class HealthTests
    {
        /// <summary>
        /// Prefix of the gym panel's scrolled items; clones of the same name are told apart by a #n
        /// suffix, as in GymProjectItem(Clone)#3.
        /// </summary>
        private const string Gym = "GymPanel/Root/Scroll/Viewport/Content/";

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>From the start: a new life born in a city (a village has no plastic surgery), twenty, with the cash given and no illness.</summary>
        private void StartAdult(long cash)
        {
            // Age and illnesses are set after the life exists, so each test starts as a
            // 20-year-old with none, whatever the birth produced.
            m_Player = PlayerSteps.EnterNewLife(cash: cash, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            Self.Age.Value = 20;
            Self.Sicks.Clear();
        }

        /// <summary>The paths of the buttons on the screen whose text is label (all when label is null) under nodes named node.</summary>
        private List<string> Buttons(string node, string label = null)
        {
            // Since && binds tighter than ||, a line matches as "/node [Button]" or as a numbered
            // "/node#n" that is also a button. Example: "X/Item(Clone)#2 [Button] Go" with node
            // "Item(Clone)" and label "Go" yields "X/Item(Clone)#2", the text before " [".
            return m_Player.Screen().Where(l => l.Contains("/" + node + " [Button]") || l.Contains("/" + node + "#") && l.Contains(" [Button]"))
                .Where(l => label == null || l.EndsWith("[Button] " + label))
                .Select(l => l.Substring(0, l.IndexOf(" [", StringComparison.Ordinal))).ToList();
        }

        /// <summary>Taps Return on the list shown (the hospital, the own homes …: the GeneralActivityUIForm panels).</summary>
        private void Back()
        {
            // The last Return of a GeneralActivityUIForm on the screen is tapped, and the wait
            // lets the screen settle before the next tap.
            var line = m_Player.Screen().Last(l => l.StartsWith("GeneralActivityUIForm") && l.EndsWith("/Return [Button]"));
            m_Player.Run("click " + line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)), "wait 1");
        }

        /// <summary>
        /// Closes the dialogs shown and those waiting behind them (a question is answered with its last option, so no
        /// event of the year waits on it); their titles.
        /// </summary>
        private List<string> CloseDialogs()
        {
            var titles = new List<string>();
            // Each round waits a second so timers and queued dialogs can come up, and the loop
            // ends only when no line starting with "Dialog/" remains.
            for (m_Player.Run("wait 1"); m_Player.Screen().Exists(l => l.StartsWith("Dialog/")); m_Player.Run("wait 1"))
            {
                titles.Add(m_Player.Shown("Dialog/Title"));
                var option = m_Player.Screen().LastOrDefault(l => l.StartsWith("Dialog/Options/"));
                // Close is tapped when the dialog has one or has no options; otherwise the path of
                // the last options line on the screen.
                m_Player.Run(m_Player.Shown("Dialog/Close") != null || option == null ? "click Dialog/Close" : "click " + option.Substring(0, option.IndexOf(" [", StringComparison.Ordinal)));
            }
            return titles;
        }

        [Fact]
        public void AnIllnessIsTreatedForTheRegistrationAndTheTreatmentAndRefusedWithoutTheFee()
        {
            StartAdult(30);
            m_Player.GoTo("医院");
            m_Player.Tap("门诊部");
            // With no illness the outpatient tap only reports that there is none.
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.noDisease]"), m_Player.Shown("Dialog/Text0"));

            Self.GetSick("感冒");
            Assert.Contains(Self.Sicks, o => o.Name == "感冒" && !o.IsCured);
            // Getting sick can put dialogs up; they are cleared before the next tap.
            CloseDialogs();
            m_Player.Tap("门诊部");
            m_Player.Run("click Dialog/Options/Option0");
            // 30 does not cover the registration, and nothing is charged.
            Assert.Equal("你的钱不足以支付挂号费用！", m_Player.Shown("Dialog/Text0"));
            Assert.Equal(30, Self.Money.Value);

            // 970 more makes 1000, the base for the amounts below.
            Self.MoneyModifyEvent(970);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("门诊部");
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Equal(1000 - Constant.Int.NormalDoctorPrice, Self.Money.Value);
            // Option0 now names the illness with its price; it is read before the tap so it can be
            // compared with what was charged.
            string option = m_Player.Shown("Dialog/Options/Option0");
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            // What was charged beyond the registration: 1000 − NormalDoctorPrice − the money left.
            long treatment = 1000 - Constant.Int.NormalDoctorPrice - Self.Money.Value;
            Assert.InRange(treatment, 100, 400);
            Assert.Equal($"感冒（{treatment}元）", option);
            bool cured = Self.Sicks.Single().IsCured;
            // The treatment can succeed or fail, so the message matching IsCured must be among the
            // dialogs closed.
            Assert.Contains(CoreMain.Loc.GS(cured ? "[HospitalPanel.CureSuccess]" : "[HospitalPanel.cureFail]"), CloseDialogs());
            // The bill's hospital entry keeps both charges together in its Key.
            Assert.Equal(Constant.Int.NormalDoctorPrice + treatment, Life.CurrentLife.ExpenditureDictionary[CoreMain.Loc.GS("[EnumBillEntry.Hospital]")].Key);
        }

        [Fact]
        public void AMinorsParentPaysTheDoctorAndAPlasticSurgeryIsNotRepeated()
        {
            StartAdult(0);
            Self.Age.Value = 10;
            long fatherCash = Self.Father.Money.Value = 100000;
            // At 10 the father pays: DoctorCureSick returns the payer's name, his appellation, and
            // takes the 500 from him.
            Assert.Equal(Self.Father.GetAppellationName(), Self.DoctorCureSick(500));
            Assert.Equal(fatherCash - 500, Self.Father.Money.Value);
            // With both parents at 0, the self player pays from 600, leaving 100.
            Self.Father.Money.Value = Self.Mother.Money.Value = 0;
            Self.Money.Value = 600;
            Assert.Equal(CoreMain.Loc.GS("[HospitalPanel.me]"), Self.DoctorCureSick(500));
            Assert.Equal(100, Self.Money.Value);

            Self.Age.Value = 20;
            Self.MoneyModifyEvent(100000);
            m_Player.GoTo("医院");
            m_Player.Tap("整形科");
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0", "wait 1");
            Assert.Contains("双眼皮", Self.Plastics);
            m_Player.Run("click Dialog/Close");
            // Repeating the sequence after the first surgery brings cantPlastic, and Plastics
            // still holds one entry.
            m_Player.Tap("整形科");
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[HospitalPanel.cantPlastic]"), m_Player.Shown("Dialog/Title"));
            Assert.Single(Self.Plastics);
        }

        [Fact]
        public void AGymCardIsBoughtAndMakesTheWorkoutsFreeOnceAYear()
        {
            StartAdult(1000);
            m_Player.GoTo("健身房");
            // With 1000 the three-year card is refused: no card and no charge.
            m_Player.Run("click " + Gym + "GeneralGymButton(Clone)", "click GymPanel/ChooseMembershipCard/Root/CardThreeYear",
                "click GymPanel/ChooseMembershipCard/Root/BuyCard");
            Assert.Null(Life.CurrentLife.GymCard);
            Assert.Equal(1000, Self.Money.Value);

            Self.MoneyModifyEvent(4000);
            // Option0 dismisses the refusal; with 5000 the purchase leaves 2000, so the card cost
            // 3000, and the count starts at 3/3.
            m_Player.Run("click Dialog/Options/Option0", "click " + Gym + "GeneralGymButton(Clone)", "click GymPanel/ChooseMembershipCard/Root/CardThreeYear",
                "click GymPanel/ChooseMembershipCard/Root/BuyCard");
            Assert.Equal(EnumGymMembershipCard.ThreeYear, Life.CurrentLife.GymCard.MembershipCardType);
            Assert.Equal(2000, Self.Money.Value);
            Assert.Equal("3/3", m_Player.Shown("GymPanel/Root/Scroll/ExperienceCardRoot/ExperienceCardNum"));

            // After confirming the card, a workout and the special project at #3 cost nothing;
            // money stays 2000 and the count reads 2/3.
            m_Player.Run("click GymPanel/ConfirmCardInfo/Root/ConfirmCardBtn", "click " + Gym + "GymProjectItem(Clone)", "click Dialog/Options/Option0",
                "click " + Gym + "GymProjectItem(Clone)#3", "click Dialog/Options/Option0");
            Assert.Equal(2000, Self.Money.Value);
            Assert.Equal("2/3", m_Player.Shown("GymPanel/Root/Scroll/ExperienceCardRoot/ExperienceCardNum"));
            // The special project is limited per year, so a second try is refused.
            m_Player.Run("click " + Gym + "GymProjectItem(Clone)#3");
            Assert.Equal(CoreMain.Loc.GS("[Gym.HadDoneSpecialProject]"), m_Player.Shown("Dialog/Text0"));

            // The card runs its three years down; the workouts can be done again the next year.
            for (int year = 0; year < 3; year++)
            {
                // Checked before each year, so the card must last through all three and be gone
                // only after the third.
                Assert.NotNull(Life.CurrentLife.GymCard);
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
                CloseDialogs();
            }
            Assert.Null(Life.CurrentLife.GymCard);
            Assert.False(Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.DoGymSpecialProject));
        }

        [Fact]
        public void TheBillListsTheYearsIncomeAndSpendingAndTheFamilysPart()
        {
            StartAdult(0);
            // The labels are read from the scene objects under UIRoot, not from the player's
            // screen lines.
            m_Player.Run("click TopInfoPanel/Bill", "wait 1");
            var content = GameObject.Find("UIRoot").transform.Find("BillPanel/Root/Scroll/Viewport/Content");
            string Label(string name) => content.Find(name).GetComponent<TextMeshProUGUI>().text;
            Assert.Equal(CoreMain.Loc.GS("[BillPanel.NoBillRecord]"), Label("IncomeLabel"));

            // Positive amounts are income, negative ones spending; the two Gym entries are summed
            // into one line and a total of 500.
            Life.CurrentLife.RecordBill(EnumBillEntry.SellAsset, 5000);
            Life.CurrentLife.RecordBill(EnumBillEntry.Gym, -300);
            Life.CurrentLife.RecordBill(EnumBillEntry.Gym, -200);
            // Tapping the panel closes it; opening it again rebuilds the labels from the new
            // records.
            m_Player.Run("click BillPanel", "click TopInfoPanel/Bill", "wait 1");
            Assert.Contains("健身 500", Label("ExpenditureLabel"));
            Assert.Contains("500", Label("ExpenditureTotalBg/TotalExpenditureLabel"));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            CloseDialogs();
            Assert.Empty(Life.CurrentLife.IncomeDictionary);
            Assert.Empty(Life.CurrentLife.ExpenditureDictionary);
        }

        [Fact]
        public void ACommunityActivityIsJoinedOnceAYearWhenItsConditionHolds()
        {
            StartAdult(0);
            // Health, EQ and IQ at 100 meet the activities' condition.
            Self.Health.Value = Self.EQ.Value = Self.IQ.Value = 100;
            m_Player.GoTo("服务中心");
            m_Player.Tap("公益窗口");
            m_Player.Tap("社区活动");
            var items = Buttons("CommunityActivityItem(Clone)");
            // The first activity is joined and raises CommonwealValue; a second one in the same
            // year is refused.
            m_Player.Run("click " + items[0]);
            Assert.StartsWith("参与了公益活动", m_Player.Shown("Dialog/Text0"));
            Assert.True(Self.CommonwealValue > 0);
            m_Player.Run("click Dialog/Close", "click " + items[1]);
            Assert.Equal("今年已经参加过社区活动了，明年再来吧！", m_Player.Shown("Dialog/Text0"));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // Stats drop to 0 after the year turns and before the dialogs close, so the next try
            // fails its condition and shows one of the table's FailConditionDesc texts.
            Self.Health.Value = Self.EQ.Value = Self.IQ.Value = 0;
            CloseDialogs();
            Back();
            m_Player.Tap("社区活动");
            m_Player.Run("click " + Buttons("CommunityActivityItem(Clone)")[0]);
            var shown = m_Player.Shown("Dialog/Text0");
            Assert.Contains(DatabaseSet.GetDatabase<SecondLife.Game.LifeServiceCenter.CommunityBenefitDatabase>().BenefitDatas, o => o.FailConditionDesc == shown);
        }

        /// <summary>The year's community activities, stored when first shown, are shown again on the next starts.</summary>
        [Fact]
        public void TheYearsCommunityActivitiesComeBackOnTheNextStarts()
        {
            StartAdult(0);
            List<string> shown = null;
            for (int start = 0; start < 4; start++)
            {
                m_Player.GoTo("服务中心");
                m_Player.Tap("公益窗口");
                m_Player.Tap("社区活动");
                // The labels of the listed activities, read through Shown.
                var items = Buttons("CommunityActivityItem(Clone)").Select(m_Player.Shown).ToList();
                // On the first start there is nothing to compare with, so the list is compared
                // with itself; each later start must show the list of the start before.
                Assert.Equal(shown ?? items, items);
                shown = items;
                // Restarts on the persistent data path so the stored activities are read back; the
                // dialogs of the new start are closed first.
                m_Player = GamePlayer.Start(Application.persistentDataPath);
                m_Player.CloseDialogs();
            }
        }
        /// <summary>
        /// Prefix of the seller's list; the car tests use it too, since cars are listed in the same
        /// RealEstateCompanyPanel.
        /// </summary>
        private const string Company = "RealEstateCompanyPanel/Root/Scroll/Viewport/Content/";

        private const string Pay = "RealEstateCompanyPanel/RealestatePay/Root/";

        [Fact]
        public void AHomeIsBoughtWithCashOnceThereIsEnoughAndSoldFromTheOwnList()
        {
            StartAdult(1000);
            var developer = DatabaseSet.GetDatabase<RealEstateDatabase>().RealEstateDeveloperses[0];
            var home = developer.RealEstates[0];
            // The price for the current region, both paid on buying and received on selling.
            long price = home.Price.GetRegionPrice();
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("房产");
            m_Player.Tap(CoreMain.Loc.GS("[OwnRealEstatePanel.EstateCompany]"));
            m_Player.Tap(developer.Name);
            // The loan way is refused for this life.
            m_Player.Run("click " + Company + "AssetButton(Clone)", "click Dialog/Options/Option1", "click " + Pay + "BtnRoot/Loan", "click " + Pay + "BuyButton");
            Assert.Equal(CoreMain.Loc.GS("[Bank.LoanRefused]"), m_Player.Shown("Dialog/Text0"));
            // With 1000 the cash way is refused too, and no home is added.
            m_Player.Run("click Dialog/Close", "click " + Company + "AssetButton(Clone)", "click Dialog/Options/Option1", "click " + Pay + "BtnRoot/CashWay", "click " + Pay + "BuyButton");
            Assert.Equal(CoreMain.Loc.GS("[RealEstateDevelopersPanel.moneyNotEnoughToPay]"), m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Self.RealEstates);

            Self.MoneyModifyEvent(price);
            // With the price added, the cash purchase leaves the original 1000.
            m_Player.Run("click Dialog/Close", "click " + Company + "AssetButton(Clone)", "click Dialog/Options/Option1", "click " + Pay + "BtnRoot/CashWay", "click " + Pay + "BuyButton",
                "click Dialog/Close", "click RealEstateCompanyPanel/Return", "wait 1");
            Assert.Equal(1000, Self.Money.Value);
            Assert.Equal(home.Name, Self.RealEstates.Single().Name);
            Back();
            m_Player.Tap(home.Name);
            // Selling from the own list pays the region price back, so money ends at 1000 + price.
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal($"我以{price.MoneyFormat()}元出售了房产{home.Name}", m_Player.Shown("Dialog/Text0"));
            Assert.Equal(1000 + price, Self.Money.Value);
            Assert.Empty(Self.RealEstates);
        }

        [Fact]
        public void ACarNeedsTheLicenceAndIsBoughtOnALoanAndSold()
        {
            StartAdult(20000);
            var producer = DatabaseSet.GetDatabase<CarDatabase>().CarProducers[0];
            var car = producer.Cars[0];
            long price = car.Price.GetRegionPrice();
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("车辆");
            m_Player.Tap(CoreMain.Loc.GS("[OwnCarPanel.Manufacturer]"));
            m_Player.Tap(producer.Name);
            m_Player.Run("click " + Company + "AssetButton(Clone)");
            // Without a driving licence the purchase is refused before any way of paying is
            // offered.
            Assert.StartsWith(CoreMain.Loc.GS("[RealEstateCompanyPanelLogic.BuyCarNot]"), m_Player.Shown("Dialog/Text0"));

            LifePlayer.DriveTestFinish(Self, true);
            // Bought on a loan: the car is held, the bank's single loan is tied to its GUID, and
            // cash stays 20000.
            m_Player.Run("click Dialog/Close", "click " + Company + "AssetButton(Clone)", "click Dialog/Options/Option1", "click " + Pay + "BtnRoot/Loan",
                "click " + Pay + "BuyButton", "click Dialog/Close", "click RealEstateCompanyPanel/Return", "wait 1");
            Assert.Equal(car.Name, Self.HoldCars.Single().Name);
            Assert.Equal(car.GUID, Life.CurrentLife.PlayerBank.Loans.Single().AssetGUID);
            Assert.Equal(20000, Self.Money.Value);

            Back();
            m_Player.Tap(car.Name);
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal($"我以{price.MoneyFormat()}元出售了车辆{car.Name}", m_Player.Shown("Dialog/Text0"));
            // Sold, the car brings its region price: 20000 + price.
            Assert.Equal(20000 + price, Self.Money.Value);
            Assert.Empty(Self.HoldCars);
        }
        [Fact]
        public void TheHukouMovesHereAndTheNamesChangeOnceAYearWithinTheRules()
        {
            StartAdult(1000);
            m_Player.GoTo("服务中心");
            m_Player.Tap("迁入户口");
            // The hukou already matches the city lived in, so there is nothing to move.
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.Police.NoNeedMoveHereToLive]"), m_Player.Shown("Dialog/Text0"));
            string home = Self.HukouArea.CityName;
            // Whichever of the two cities differs from the hukou city.
            string elsewhere = home == "洛阳" ? "温州" : "洛阳";
            // Moves the region lived in for 300, 1000 − 300 = 700, while the hukou stays where it
            // was.
            LifePlayer.ChangeRegion(Self, DatabaseSet.GetDatabase<CityDatabase>().FindCityDefinitionByName(elsewhere).Region, elsewhere, 300, false, true);
            Assert.Equal(700, Self.Money.Value);
            Assert.Equal(home, Self.HukouArea.CityName);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("迁入户口");
            // Now the hukou can follow to the city lived in.
            m_Player.Run("click Dialog/Options/Option0");
            Assert.Equal(elsewhere, Self.HukouArea.CityName);

            string given = Self.FirstName;
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("改姓");
            // Option1 takes the mother's surname and keeps the given name.
            m_Player.Run("click Dialog/Options/Option1");
            Assert.Equal(Self.Mother.LastName + given, Self.FullName);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("改姓");
            // A second surname change in the same year is refused; the name change below is
            // limited the same way.
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstNameOneTimeAYear]"), m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("改名");
            // Five characters are refused as too long; Option0 dismisses that, and a two-character
            // name is accepted next.
            m_Player.Run("type Dialog/DialogInputField(Clone) 长长长长长", "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.Police.NameTooLong]"), m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Options/Option0");
            m_Player.Tap("改名");
            m_Player.Run("type Dialog/DialogInputField(Clone) 小明", "click Dialog/Options/Option0");
            // The surname changed above stays; only the given name is new.
            Assert.Equal(Self.Mother.LastName + "小明", Self.FullName);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("改名");
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameOneTimeAYear]"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void CashIsDonatedOnceAYearAndGoodsOnceAPeriod()
        {
            StartAdult(10000);
            m_Player.GoTo("服务中心");
            m_Player.Tap("公益窗口");
            int virtue = Self.Virtue.Value;
            m_Player.Tap("捐赠现金");
            // Option1 gives 5000 of the 10000, raises Virtue by 5 to 7 and adds the 5000 to
            // CommonwealValue.
            m_Player.Run("click Dialog/Options/Option1");
            Assert.Equal(5000, Self.Money.Value);
            Assert.InRange(Self.Virtue.Value - virtue, 5, 7);
            Assert.Equal(5000, Self.CommonwealValue);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("捐赠现金");
            Assert.Equal("今年已经参加过捐款了，明年再来吧！", m_Player.Shown("Dialog/Text0"));

            var snack = DatabaseSet.GetDatabase<ItemDatabase>().Snacks[0];
            // Two snacks at 2500 each, so one donated adds 2500 to CommonwealValue.
            Life.CurrentLife.BuyItem(snack.Name, snack, 2500, 2);
            const string Item = "DonationPanel/mainBg/ScrollBg/Scroll View/Viewport/Content/BagItem(Clone)";
            virtue = Self.Virtue.Value;
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("捐赠物品");
            Assert.Equal("ok", m_Player.Click(Item));
            // Picks the item, sets the count and confirms: one snack goes, Virtue rises by 3.
            m_Player.Run("click Dialog/CountControl0/Add", "click Dialog/Options/Option0", "click DonationPanel/mainBg/btnDefine", "click Dialog/Options/Option0");
            Assert.Equal(string.Format(CoreMain.Loc.GS("[DonationPanel.DonationThingsCount]"), 1), m_Player.Shown("Dialog/Text0"));
            Assert.Equal(1, Life.CurrentLife.HoldItems.Single().HoldCount);
            Assert.Equal(5000 + 2500, Self.CommonwealValue);
            Assert.Equal(3, Self.Virtue.Value - virtue);
            m_Player.Run("click Dialog/Close");
            Assert.Equal("ok", m_Player.Click(Item));
            // The same steps again in the same period are refused, and the held count stays 1.
            m_Player.Run("click Dialog/CountControl0/Add", "click Dialog/Options/Option0", "click DonationPanel/mainBg/btnDefine", "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[DonationPanel.DonationThingsOutYears]"), m_Player.Shown("Dialog/Text0"));
            Assert.Equal(1, Life.CurrentLife.HoldItems.Single().HoldCount);
        }
        /// <summary>
        /// First item of the bag list; Shown on it gives the held count.
        /// </summary>
        private const string BagItem1 = "BagPanel/scroBg/Scroll View/Viewport/Content/bagItemGroup(Clone)/BagItem(Clone)";

        [Fact]
        public void TheBagsItemsAreUsedAndSoldFromTheTopBar()
        {
            StartAdult(1000);
            var snack = DatabaseSet.GetDatabase<ItemDatabase>().Snacks[0];
            // Three snacks at 10 each leave 970 of the 1000.
            Life.CurrentLife.BuyItem(snack.Name, snack, 10, 3);
            var held = Life.CurrentLife.HoldItems.Single();
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1", "click BagPanel/scroBg/midArea/ToggleAll");

            // A count of none uses nothing; two are used, the last one sold.
            m_Player.Run("click " + BagItem1, "click Dialog/Options/Option0", "click Dialog/CountControl0/Sub", "click Dialog/Options/Option0");
            Assert.Equal(3, held.HoldCount);
            m_Player.Run("click " + BagItem1, "click Dialog/Options/Option0", "click Dialog/CountControl0/Add", "click Dialog/Options/Option0");
            Assert.Equal("1", m_Player.Shown(BagItem1));
            // Option1 sells the last one; the item leaves the list and money rises by its
            // GetItemInfoSellPrice.
            m_Player.Run("click " + BagItem1, "click Dialog/Options/Option1");
            Assert.Null(m_Player.Shown(BagItem1));
            Assert.Equal(970 + Life.CurrentLife.GetItemInfoSellPrice(held, snack), Self.Money.Value);
        }

        [Fact]
        public void AStrongboxIsEquippedFromTheBagAndKeepsWhatIsPutIn()
        {
            StartAdult(10000);
            var db = DatabaseSet.GetDatabase<ItemDatabase>();
            // HoldItems[0] is the strongbox and HoldItems[1] the snacks.
            Life.CurrentLife.BuyItem(db.StrongBoxItems[0].Name, db.StrongBoxItems[0], 1800, 1);
            Life.CurrentLife.BuyItem(db.Snacks[0].Name, db.Snacks[0], 10, 2);
            // Option0 on the strongbox equips it.
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1", "click BagPanel/scroBg/midArea/ToggleAll", "click " + BagItem1, "click Dialog/Options/Option0");
            Assert.NotNull(Life.CurrentLife.EquipBox);
            // The next tap on the first item acts on the snacks: Option1 and Option0 put one in
            // the box, leaving one held and one boxed.
            m_Player.Run("click " + BagItem1, "click Dialog/Options/Option1", "click Dialog/Options/Option0");
            Assert.Equal((1, 1), (Life.CurrentLife.HoldItems[1].HoldCount, Life.CurrentLife.HoldItems[1].BoxHoldCount));
            // Some screen line must end with 1/6 once one snack is boxed.
            Assert.Contains(m_Player.Screen(), l => l.EndsWith("1/6"));
        }

        [Fact]
        public void AnExpiredSnackIsOnlyThrownAwayFromTheBag()
        {
            StartAdult(1000);
            var snack = DatabaseSet.GetDatabase<ItemDatabase>().Snacks[0];
            Life.CurrentLife.BuyItem(snack.Name, snack, 10, 3);
            Life.CurrentLife.HoldItems.Single().GetTime -= 2; // two years on, a snack has gone off
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1", "click BagPanel/scroBg/midArea/ToggleAll", "click " + BagItem1);
            Assert.Contains("已过期", m_Player.Shown("Dialog/ItemInfoBox0"));
            // An expired snack offers only throwing away and cancel.
            Assert.Equal(new[] { "丢弃", "取消" }, new[] { m_Player.Shown("Dialog/Options/Option0"), m_Player.Shown("Dialog/Options/Option1") });
            // Throwing away 2 leaves 1 and brings no money, so cash stays 970.
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/CountControl0/Add", "click Dialog/Options/Option0");
            Assert.Equal("我丢掉了2个" + snack.Name + "。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal("1", m_Player.Shown(BagItem1));
            Assert.Equal(970, Self.Money.Value);
        }

        [Fact]
        public void AnEquippedBagRaisesTheRoomShownAndClothesOfTheOtherSexAreNotWorn()
        {
            StartAdult(10000);
            var db = DatabaseSet.GetDatabase<ItemDatabase>();
            Life.CurrentLife.BuyItem(db.Bags[0].Name, db.Bags[0], 120, 1);
            // A cloth of the other sex, so it cannot be worn.
            var cloth = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(Self.LifeStage, Self.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male, 1, 1);
            LifeEventHelper.BuyCloth(cloth, db.ClothBags.Values[1], "风衣", 600);
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1", "click BagPanel/scroBg/midArea/ToggleAll");
            // With no bag equipped the title ends with 2/10.
            Assert.EndsWith("2/10", m_Player.Shown(Title));
            m_Player.Run("click " + BagItem1.Replace("BagItem(Clone)", "BagClothItem(Clone)"));
            // Option0 on the cloth is not interactable, and the cloth stays unequipped.
            Assert.StartsWith("not interactable", m_Player.Execute("click Dialog/Options/Option0"));
            Assert.False(Life.CurrentLife.HoldItems.OfType<ClothBagData>().Single().IsEquip);
            // Option2 leaves the cloth's dialog; the bag, the first item, is then equipped.
            m_Player.Run("click Dialog/Options/Option2", "click " + BagItem1, "click Dialog/Options/Option0");
            Assert.Same(Life.CurrentLife.HoldItems[0], Life.CurrentLife.EquipBag);
            // Equipped, the bag adds its Capacity to BagItem.ComnomCapacity in the title, and the
            // count shown drops to 1.
            Assert.EndsWith($"1/{BagItem.ComnomCapacity + db.Bags[0].Capacity}", m_Player.Shown(Title));
        }
        /// <summary>
        /// Bag list title whose text ends with the count and the room.
        /// </summary>
        private const string Title = "BagPanel/scroBg/Scroll View/Viewport/Content/bagTitleItem(Clone)/tmp";

        [Fact]
        public void TheAssetsOpenTheFarmTheAlbumAndTheWillFromEighteen()
        {
            m_Player = PlayerSteps.EnterNewLife();
            Self.Age.Value = 10;
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            // At 10 the testament button, found by its localized label, is not interactable.
            Assert.StartsWith("not interactable", m_Player.Execute("click " + Buttons("GenericButton(Clone)", CoreMain.Loc.GS("[Property.TestamentTitle]"))[0]));

            Back();
            Self.Age.Value = 20;
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap(CoreMain.Loc.GS("[FarmMainPanel.Farm]"));
            // The farm is refused for this life with a message instead of opening.
            Assert.Equal("需持有村镇户口，并前往对应村镇的村办公室建设农场！", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("卡册");
            Assert.NotNull(m_Player.Shown("GameCardCollectPanel/Kuang/ContainTag/ContainDesc"));
            m_Player.Run("click GameCardCollectPanel/Return", "wait 1");
            // At 20 the testament panel opens.
            m_Player.Tap(CoreMain.Loc.GS("[Property.TestamentTitle]"));
            Assert.NotNull(m_Player.Shown("TestamentPanel/Root/Rule"));
        }

        /// <summary>What the bag's counts keep the screens from: no more taken out of the strongbox than is in it, nor sold than is held; an unequipped strongbox gives back what it kept.</summary>
        [Fact]
        public void TheBagsRoomTheStrongboxAndSellingKeepTheCounts()
        {
            StartAdult(100000);
            var db = DatabaseSet.GetDatabase<ItemDatabase>();
            var life = Life.CurrentLife;
            // HoldItems[0] is the snacks, bought first, and HoldItems[1] the strongbox, which is
            // equipped.
            life.BuyItem(db.Snacks[0].Name, db.Snacks[0], 10, 3);
            life.BuyItem(db.StrongBoxItems[0].Name, db.StrongBoxItems[0], 1800, 1);
            var snack = life.HoldItems[0];
            life.EquipItem(life.HoldItems[1]);
            // Two go into the box; the second call asks for 3 with only 1 held and changes
            // nothing, leaving 1 held and 2 boxed.
            life.ItemPutBox(db.Snacks[0], 2, snack);
            life.ItemPutBox(db.Snacks[0], 3, snack, false);
            Assert.Equal((1, 2), (snack.HoldCount, snack.BoxHoldCount));
            // Unequipping returns the 2 boxed to the held count, 3 and 0, and empties HoldBoxItem.
            life.EquipItem(life.EquipBox, false);
            Assert.Equal((3, 0), (snack.HoldCount, snack.BoxHoldCount));
            Assert.Empty(life.HoldBoxItem);
            // Selling 5 of 3 returns false and leaves the count.
            Assert.False(life.SellItem(db.Snacks[0], 5, 4, snack, null, false));
            Assert.Equal(3, snack.HoldCount);
        }
        [Fact]
        public void ACarIsBoughtJointlyWhenTheOwnShareIsInCash()
        {
            StartAdult(1000);
            // A generated person of the other sex, age 25, made into a LifePlayer and married, is
            // the spouse for the joint purchase.
            var stranger = CustomHelper.GetBlindDataNpcData(Self, Self.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male, 25);
            var spouse = App.Make<IRepository>().CreateInstance<LifePlayer>();
            spouse.InitPlayer(EnumAppellation.Friend, stranger.data.Gender, Self.CurrentRegion, Self.CurrentCityLevel, 0, 0, false, stranger.data, 0, false, true);
            LifePlayer.Marriage(spouse);
            // The spouse's money and favorability are set high so that only the self player's
            // share can fall short.
            spouse.Money.Value = 1000000;
            spouse.Favorability.Value = 100;
            LifePlayer.DriveTestFinish(Self, true);
            var producer = DatabaseSet.GetDatabase<CarDatabase>().CarProducers[0];
            long price = producer.Cars[1].Price.GetRegionPrice();
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("车辆");
            m_Player.Tap(CoreMain.Loc.GS("[OwnCarPanel.Manufacturer]"));
            m_Player.Tap(producer.Name);
            // Cars[1] is the second AssetButton, #2; Option2 and Option0 choose the joint
            // purchase, refused with 1000 cash.
            m_Player.Run("click " + Company + "AssetButton(Clone)#2", "click Dialog/Options/Option2", "click Dialog/Options/Option0");
            Assert.Equal("你持有的现金不足以摊付", m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Self.HoldCars);

            Self.MoneyModifyEvent(price);
            m_Player.Run("click Dialog/Close", "click " + Company + "AssetButton(Clone)#2", "click Dialog/Options/Option2", "click Dialog/Options/Option0");
            // Each side pays price / 2 in integer division: for 30000, each pays 15000, and the
            // car is marked a family asset.
            Assert.Equal(1000 + price - price / 2, Self.Money.Value);
            Assert.Equal(1000000 - price / 2, spouse.Money.Value);
            Assert.True(Self.HoldCars.Single().IsFamilyAsset);

            // Sold, the family car brings the own share, and the report says so.
            m_Player.Run("click Dialog/Close", "click RealEstateCompanyPanel/Return", "wait 1");
            Back();
            m_Player.Tap(producer.Cars[1].Name);
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal($"我以{(price / 2).MoneyFormat()}元出售了车辆{producer.Cars[1].Name}", m_Player.Shown("Dialog/Text0"));
            // The sale pays only price / 2, so money returns to 1000 + price.
            Assert.Equal(1000 + price, Self.Money.Value);
        }

        [Fact]
        public void WhatGoesIntoTheBagTagsTheTopBarsBackPackUntilTheBagIsOpened()
        {
            StartAdult(1000);
            // The tag object under the top bar's BackPack, read straight from the UI.
            var tag = CoreHotFix.UI.Get<TopInfoPanel>().Transform.Find("BackPack/Tag").gameObject;
            // Opening and closing the bag once leaves the tag off.
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1", "click BagPanel/scroBg/btnClose", "wait 1");
            Assert.False(tag.activeSelf);
            var snack = DatabaseSet.GetDatabase<ItemDatabase>().Snacks[0];
            // Buying an item turns the tag on; opening the bag turns it off again.
            Life.CurrentLife.BuyItem(snack.Name, snack, 10, 1);
            Assert.True(tag.activeSelf);
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1");
            Assert.False(tag.activeSelf);
        }

        [Fact]
        public void TheBagOpensOnTheAllTabWithItsItems()
        {
            StartAdult(1000);
            var snack = DatabaseSet.GetDatabase<ItemDatabase>().Snacks[0];
            Life.CurrentLife.BuyItem(snack.Name, snack, 10, 3);
            m_Player.Run("click TopInfoPanel/BackPack", "wait 1");
            // Split drops the path, leaving the toggle state and its label.
            Assert.Equal("[Toggle on] 全部", m_Player.Screen().Find(l => l.StartsWith("BagPanel/scroBg/midArea/ToggleAll ")).Split(' ', 2)[1]);
            Assert.Equal("3", m_Player.Shown(BagItem1));
        }

        /// <summary>The bill is one big button (a tap anywhere closes it): its lines and totals are read on the screen.</summary>
        [Fact]
        public void TheBillsLinesAndTotalsAreReadOnTheScreen()
        {
            StartAdult(0);
            Life.CurrentLife.RecordBill(EnumBillEntry.SellAsset, 5000);
            Life.CurrentLife.RecordBill(EnumBillEntry.Gym, -300);
            m_Player.Run("click TopInfoPanel/Bill", "wait 1");
            const string content = "BillPanel/Root/Scroll/Viewport/Content/";
            // The expected text holds a backslash and n at each break, as Shown returns these
            // labels; the −300 recorded is listed as spending of 300.
            Assert.Equal("收入\\n出售资产 5000元\\n", m_Player.Shown(content + "IncomeLabel"));
            Assert.Equal("合计：5000元\\n", m_Player.Shown(content + "IncomeTotalBg/TotalIncomeLabel"));
            Assert.Equal("支出\\n个人支出\\n健身 300元\\n", m_Player.Shown(content + "ExpenditureLabel"));
            Assert.Equal("合计：300元\\n", m_Player.Shown(content + "ExpenditureTotalBg/TotalExpenditureLabel"));
        }
    }
}
