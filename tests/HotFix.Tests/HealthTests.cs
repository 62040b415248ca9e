using System;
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
    /// Health and the bill, played from their panels: the hospital, the gym, the community activities and the
    /// year's bill; and the rules they rest on (who pays the doctor, the yearly limits, the cards' years).
    /// </summary>
    public class HealthTests
    {
        private const string Content = "GeneralActivityUIForm/Root/Scroll/Viewport/Content/";

        private const string Gym = "GymPanel/Root/Scroll/Viewport/Content/";

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>A new life of twenty in a city (a village has no plastic surgery) with the cash given and no illness.</summary>
        private void StartAdult(long cash)
        {
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()));
            do
            {
                App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            }
            while (Self.CurrentCityLevel == EnumCityLevel.Village);
            Self.Age.Value = 20;
            Self.Sicks.Clear();
            Self.MoneyModifyEvent(cash - Self.Money.Value);
        }

        private void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Assert.Equal("ok", m_Player.Execute(line));
            }
        }

        private string Shown(string path)
        {
            var line = m_Player.Screen().Find(l => l.StartsWith(path + " ["));
            return line?.Substring(line.IndexOf("] ", StringComparison.Ordinal) + 2);
        }

        [Fact]
        public void AnIllnessIsTreatedForTheRegistrationAndTheTreatmentAndRefusedWithoutTheFee()
        {
            StartAdult(30);
            CoreHotFix.UI.Open<HospitalPanel>();
            Run("click " + Content + "GenericButton(Clone)");
            Assert.Equal(CoreMain.Loc.GS("[ActivityPanelLogic.noDisease]"), Shown("Dialog/Text0"));

            Self.GetSick("感冒");
            Assert.Contains(Self.Sicks, o => o.Name == "感冒" && !o.IsCured);
            Run("click Dialog/Close", "click " + Content + "GenericButton(Clone)", "click Dialog/Options/Option0");
            Assert.Equal("你的钱不足以支付挂号费用！", Shown("Dialog/Text0"));
            Assert.Equal(30, Self.Money.Value);

            Self.MoneyModifyEvent(970);
            Run("click Dialog/Close", "click " + Content + "GenericButton(Clone)", "click Dialog/Options/Option0");
            Assert.Equal(1000 - Constant.Int.NormalDoctorPrice, Self.Money.Value);
            string option = Shown("Dialog/Options/Option0");
            Assert.StartsWith("感冒", option);
            Run("click Dialog/Options/Option0", "wait 1");
            long treatment = 1000 - Constant.Int.NormalDoctorPrice - Self.Money.Value;
            Assert.InRange(treatment, 100, 400);
            bool cured = Self.Sicks.Single().IsCured;
            Assert.Equal(CoreMain.Loc.GS(cured ? "[HospitalPanel.CureSuccess]" : "[HospitalPanel.cureFail]"), Shown("Dialog/Title"));
            Assert.Equal(Constant.Int.NormalDoctorPrice + treatment, Life.CurrentLife.ExpenditureDictionary[CoreMain.Loc.GS("[EnumBillEntry.Hospital]")].Key);
        }

        [Fact]
        public void AMinorsParentPaysTheDoctorAndAPlasticSurgeryIsNotRepeated()
        {
            StartAdult(0);
            Self.Age.Value = 10;
            long fatherCash = Self.Father.Money.Value = 100000;
            Assert.Equal(Self.Father.GetAppellationName(), Self.DoctorCureSick(500));
            Assert.Equal(fatherCash - 500, Self.Father.Money.Value);
            Self.Father.Money.Value = Self.Mother.Money.Value = 0;
            Self.Money.Value = 600;
            Assert.Equal(CoreMain.Loc.GS("[HospitalPanel.me]"), Self.DoctorCureSick(500));
            Assert.Equal(100, Self.Money.Value);

            Self.Age.Value = 20;
            Self.MoneyModifyEvent(100000);
            CoreHotFix.UI.Open<HospitalPanel>();
            Run("click " + Content + "GenericButton(Clone)#3", "click Dialog/Options/Option0", "click Dialog/Options/Option0", "wait 1");
            Assert.Contains("双眼皮", Self.Plastics);
            Run("click Dialog/Close", "click " + Content + "GenericButton(Clone)#3", "click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[HospitalPanel.cantPlastic]"), Shown("Dialog/Title"));
            Assert.Single(Self.Plastics);
        }

        [Fact]
        public void AGymCardIsBoughtAndMakesTheWorkoutsFreeOnceAYear()
        {
            StartAdult(1000);
            CoreHotFix.UI.Open<GymPanel>();
            Run("wait 1", "click " + Gym + "GeneralGymButton(Clone)", "click GymPanel/ChooseMembershipCard/Root/CardThreeYear",
                "click GymPanel/ChooseMembershipCard/Root/BuyCard");
            Assert.Null(Life.CurrentLife.GymCard);
            Assert.Equal(1000, Self.Money.Value);

            Self.MoneyModifyEvent(4000);
            Run("click Dialog/Options/Option0", "click " + Gym + "GeneralGymButton(Clone)", "click GymPanel/ChooseMembershipCard/Root/CardThreeYear",
                "click GymPanel/ChooseMembershipCard/Root/BuyCard");
            Assert.Equal(EnumGymMembershipCard.ThreeYear, Life.CurrentLife.GymCard.MembershipCardType);
            Assert.Equal(2000, Self.Money.Value);
            Assert.Equal("3/3", Shown("GymPanel/Root/Scroll/ExperienceCardRoot/ExperienceCardNum"));

            Run("click GymPanel/ConfirmCardInfo/Root/ConfirmCardBtn", "click " + Gym + "GymProjectItem(Clone)", "click Dialog/Options/Option0",
                "click " + Gym + "GymProjectItem(Clone)#3", "click Dialog/Options/Option0");
            Assert.Equal(2000, Self.Money.Value);
            Assert.Equal("2/3", Shown("GymPanel/Root/Scroll/ExperienceCardRoot/ExperienceCardNum"));
            Run("click " + Gym + "GymProjectItem(Clone)#3");
            Assert.Equal(CoreMain.Loc.GS("[Gym.HadDoneSpecialProject]"), Shown("Dialog/Text0"));

            // The card runs its three years down; the workouts can be done again the next year.
            for (int year = 0; year < 3; year++)
            {
                Assert.NotNull(Life.CurrentLife.GymCard);
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Null(Life.CurrentLife.GymCard);
            Assert.False(Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.DoGymSpecialProject));
        }

        [Fact]
        public void TheBillListsTheYearsIncomeAndSpendingAndTheFamilysPart()
        {
            StartAdult(0);
            CoreHotFix.UI.Open<BillPanel>();
            Run("wait 1");
            var content = GameObject.Find("UIRoot").transform.Find("BillPanel/Root/Scroll/Viewport/Content");
            string Label(string name) => content.Find(name).GetComponent<TextMeshProUGUI>().text;
            Assert.Equal(CoreMain.Loc.GS("[BillPanel.NoBillRecord]"), Label("IncomeLabel"));

            Life.CurrentLife.RecordBill(EnumBillEntry.SellAsset, 5000);
            Life.CurrentLife.RecordBill(EnumBillEntry.Gym, -300);
            Life.CurrentLife.RecordBill(EnumBillEntry.Gym, -200);
            Run("click BillPanel");
            CoreHotFix.UI.Open<BillPanel>();
            Run("wait 1");
            Assert.Contains("出售资产 " + 5000L.MoneyFormat(), Label("IncomeLabel"));
            Assert.Contains("健身 500", Label("ExpenditureLabel"));
            Assert.Contains("500", Label("ExpenditureTotalBg/TotalExpenditureLabel"));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Empty(Life.CurrentLife.IncomeDictionary);
            Assert.Empty(Life.CurrentLife.ExpenditureDictionary);
        }

        [Fact]
        public void ACommunityActivityIsJoinedOnceAYearWhenItsConditionHolds()
        {
            StartAdult(0);
            Self.Health.Value = Self.EQ.Value = Self.IQ.Value = 100;
            CoreHotFix.UI.Open<CommunityActivityPanel>();
            Run("wait 1", "click " + Content + "CommunityActivityItem(Clone)");
            Assert.StartsWith("参与了公益活动", Shown("Dialog/Text0"));
            Assert.True(Self.CommonwealValue > 0);
            Run("click Dialog/Close", "click " + Content + "CommunityActivityItem(Clone)#2");
            Assert.Equal("今年已经参加过社区活动了，明年再来吧！", Shown("Dialog/Text0"));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Self.Health.Value = Self.EQ.Value = Self.IQ.Value = 0;
            CoreHotFix.UI.Close(CoreHotFix.UI.Get<CommunityActivityPanel>());
            CoreHotFix.UI.Open<CommunityActivityPanel>();
            Run("click Dialog/Close", "wait 1", "click " + Content + "CommunityActivityItem(Clone)");
            var shown = Shown("Dialog/Text0");
            Assert.Contains(DatabaseSet.GetDatabase<SecondLife.Game.LifeServiceCenter.CommunityBenefitDatabase>().BenefitDatas, o => o.FailConditionDesc == shown);
        }
    }
}
