/*
 * Drives the racing career through the player's screen and through direct calls on the self
 * player, then checks the money, points, contract, car state and dialog text that result. Two
 * setups are used. Start and SignRacer build a life straight from commands in this test's own save
 * folder. RaceFromTheStart and GoToTheRaceTrack go through the full new-life flow in PlayerSteps
 * and then open a screen. Years pass only through NextYear, so every yearly rule below is
 * triggered by that command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeYearData;
using SecondLife.Systems;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using static Wingjoy.Framework.Runtime.CoreMain;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The racer's screen (RacingCareerPanel) and the race track (RacingVenuePanel) from the start, and the racing
    /// career that they rest on: joining the team, the contract and its
    /// year, signing up for races and what the places bring, the car's upgrades and wear, the race itself and the
    /// race track's year.
    /// </summary>
    public class RacingTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own save
        /// folder under the temp path. The reload test starts a second player on this same folder
        /// to read back what it saved.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        /// <summary>
        /// The current self player is read anew on every access, so after a restart or a new life
        /// this returns whichever life is current then.
        /// </summary>
        private static LifePlayer Me => LifePlayer.SelfPlayer;

        private static CarRaceDatabase Database => DatabaseSet.GetDatabase<CarRaceDatabase>();

        /// <summary>A new life of 20 in good health, in Luoyang, where races of the low and the high tier are held.</summary>
        private void Start()
        {
            // The player starts with entrance off. The life is then made by the command loop below
            // instead of the new-life screen.
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            do
            {
                // New lives are created until one is born in the required city. Its races supply
                // both the "here" and "not here" cases that Match looks up.
                App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            }
            while (Me.CurrentCityName != "洛阳");
            // Age 20 and health 90 pass the racer check. The contract test shows that age 17, or
            // health 50, fails it.
            Me.Age.Value = 20;
            Me.Health.Value = 90;
        }

        /// <summary>A new racer, the signing dialog closed.</summary>
        private void SignRacer()
        {
            Start();
            // Passing true here opens the signing dialog on the first contract. The first option
            // of that dialog is what makes the life a racer, as the contract test checks.
            Me.CarRaceSignContract(Me, true);
            m_Player.Wait(0.1f);
            // Execute is used rather than Run, so this click is not asserted to answer "ok".
            m_Player.Execute("click Dialog/Options/Option0");
        }

        private static void NextYear()
        {
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
        }

        private static string Match(EnumRacingMatchLevel level, bool here)
        {
            // Returns the GUID of the first race config at the level whose place is, or is not,
            // the current city. Find returns null when there is no match, so .GUID then throws.
            return Database.MatchConfigs.Find(match => match.RacingMatchLevel == level && (match.MatchPlace == Me.CurrentCityName) == here).GUID;
        }

        /// <summary>A new racer of 22 from the start (the years given), in a town that holds one of the year's lowest races, the racer's screen opened by Job.</summary>
        private string RaceFromTheStart()
        {
            // The town filter keeps starting new saves until the birth city holds a lowest-tier
            // race this year. Otherwise the race row looked up later would not exist.
            m_Player = PlayerSteps.EnterNewLife(town: p => Database.GetYearMatchData().Exists(match => match.MatchPlace == p.CurrentCityName && match.RacingMatchLevel == EnumRacingMatchLevel.Di));
            Me.Age.Value = 22;
            Me.Health.Value = 90;
            Me.CarRaceSignContract(Me, true);
            m_Player.Wait(0.1f);
            m_Player.Run("click Dialog/Options/Option0");
            // The identity button refresh is sent after signing and before Job is clicked.
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            m_Player.Wait(1);
            // The returned place label is the city name followed by the localized race title. Row
            // searches for a match row ending in exactly this text.
            return Me.CurrentCityName + Loc.GS("[LifePlayerCarRace.CarMatchT]");
        }

        /// <summary>The path of the race row whose place reads place, and the node under it.</summary>
        private string Row(string place, string node)
        {
            // Rows are matched by their PointLabel text. The path up to PointLabel is kept so the
            // caller can reach sibling nodes such as Btn or BlackBg/BtnGo. If no row matches, line
            // is null and Substring throws.
            var line = m_Player.Screen().Find(l => l.Contains("/MatchItem(Clone)") && l.EndsWith("/PointLabel [Text] " + place));
            return line.Substring(0, line.IndexOf("/PointLabel", StringComparison.Ordinal)) + "/" + node;
        }

        /// <summary>A new life of 22 from the start, with cash, born in a city (villages have no entertainment centre), at the race track: Activity, the entertainment centre, the race track.</summary>
        private void GoToTheRaceTrack()
        {
            // Villages are excluded because they have no entertainment centre to open. The cash
            // covers the ticket fees.
            m_Player = PlayerSteps.EnterNewLife(age: 22, cash: 100000, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            Me.Health.Value = 90;
            m_Player.GoTo("娱乐中心");
            m_Player.Tap(Loc.GS("[LifePlayerCarRace.CarMatchT]"));
        }

        [Fact]
        public void TheRacersScreenPaysResearchAndRepairFromBudgetAndCashAndTakesOneResourceAYear()
        {
            RaceFromTheStart();
            Me.MoneyModifyEvent(1000000);
            long cash = Me.Money.Value;
            LifePlayer.ChangeCarDurability(Me, -40);
            var performance = Me.GetRaceCarInfo().Performance;
            int speed = performance.Speed.Value;
            // CarMgrBtn opens the car screen, where the engine upgrade and repair buttons are
            // tapped.
            m_Player.Run("click RacingCareerPanel/MainRoot/WorkRoot/CarMgrBtn");
            m_Player.Tap("引擎Lv2");
            // Only the budget count is set here, to 500000, and the insufficient-money message
            // appears. So the upgrade costs more than the budget alone.
            m_Player.Run("type Dialog/CountControl0/Value 500000", "click Dialog/Options/Option0");
            Assert.Equal("你的钱不够支付这笔费用。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("引擎Lv2");
            // With 500000 from the budget and 100000 from cash, the upgrade goes through. The next
            // three asserts show the budget is spent to 0, cash falls by exactly the 100000 typed,
            // and speed rises by one.
            m_Player.Run("type Dialog/CountControl0/Value 500000", "type Dialog/CountControl1/Value 100000", "click Dialog/Options/Option0", "click Dialog/Close");
            Assert.Equal(speed + 1, performance.Speed.Value);
            Assert.Equal(0, Me.carRaceCore.Contract.RaceBudget.Value);
            Assert.Equal(cash - 100000, Me.Money.Value);

            m_Player.Tap("维修赛车");
            // The cash count is typed far above any likely cost. The checks only require that the
            // repair restores durability to 100 and takes some cash.
            m_Player.Run("click Dialog/Options/Option0", "type Dialog/CountControl1/Value 9999999", "click Dialog/Options/Option0");
            Assert.Equal("维修完成，赛车耐久恢复到100。", m_Player.Shown("Dialog/Text0"));
            Assert.True(Me.Money.Value < cash - 100000);

            const string offers = "RacingCareerPanel/CarRaceContractRoot/Scroll/Viewport/ContractContent/";
            // The path goes back from the car screen, opens the resource arrangement, and then
            // clicks the first contract offer.
            m_Player.Run("click Dialog/Close", "click RacingCareerPanel/CarPerformanceRoot/CarPerformanceReturn", "click RacingCareerPanel/MainRoot/Info/ArrangeRes",
                "click " + offers + "ContractItem(Clone)");
            Assert.Equal("车队资源", m_Player.Shown("Dialog/Title"));
            // A second offer clicked in the same year opens no dialog, so Shown finds no title.
            // Only one resource is taken per year.
            m_Player.Run("click Dialog/Close", "click " + offers + "ContractItem(Clone)#2");
            Assert.Null(m_Player.Shown("Dialog/Title"));
        }

        [Fact]
        public void ARepairOfSevenPercentIsChargedForSevenPercent()
        {
            RaceFromTheStart();
            // A loss of 7 points of durability is read back in the repair dialog as 7%.
            LifePlayer.ChangeCarDurability(Me, -7);
            int level = (int)Me.GetRaceCarInfo().carLevel;
            m_Player.Run("click RacingCareerPanel/MainRoot/WorkRoot/CarMgrBtn");
            m_Player.Tap("维修赛车");
            Assert.Equal("赛车耐久损耗了7%，需要维修。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Options/Option0");
            // The cost is 3000 × percent lost × (level² + 1). For example, a car level of 1 would
            // give 3000 × 7 × 2 = 42000 before money formatting.
            Assert.Equal($"需要花费{SecondLife.Helper.CustomHelper.MoneyFormat(3000 * 7 * (level * level + 1))}元。", m_Player.Shown("Dialog/Text1"));
        }

        [Fact]
        public void TheRaceTracksTicketWindowShowsARaceForItsFeeOnceAYear()
        {
            GoToTheRaceTrack();
            long cash = Me.Money.Value;
            m_Player.Tap("售票窗口");
            // Two confirmations buy the race viewing. Cash drops by exactly this year's
            // WatchRaceFee.
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option0");
            Assert.Equal(cash - YearData<RacingVenueYearData>.Instance.WatchRaceFee, Me.Money.Value);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("售票窗口");
            // A second visit in the same year is turned away with the once-a-year message, and no
            // second charge is taken.
            Assert.Equal("你今年已经来过赛车场了，剩下的项目下一年再体验吧！", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void KartingOpensTheTeamOfficeWhoseExamAnsweredRightMakesARacer()
        {
            GoToTheRaceTrack();
            // The team's recruiting this year (a roll) is pinned: it recruits only those who tried the karting.
            YearData<RacingVenueYearData>.Instance.FleetExamRateAccess = false;
            // Before karting, the team office only shows its no-entry text.
            m_Player.Tap("车队办公室");
            Assert.Equal("车队办公区域闲人勿入", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("售票窗口");
            // The second option of the ticket window is karting. The 30-second wait lets it finish
            // before the dialog is closed.
            m_Player.Run("click Dialog/Options/Option1", "click Dialog/Options/Option0");
            m_Player.Wait(30);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("车队办公室");
            m_Player.Run("click Dialog/Options/Option0");
            var questions = DatabaseSet.GetDatabase<QuestionDatabase>().FleetOfficeQuestions;
            for (int i = 0; i < 3; i++)
            {
                string content = m_Player.Shown("Dialog/Text2");
                // Each of the three exam questions is found by its shown text. The first entry of
                // the question's Answer list is taken as the right one and tapped.
                m_Player.Tap(questions.Find(question => question.Content == content).Answer[0]);
            }
            m_Player.Run("click Dialog/Options/Option0");
            Assert.True(Me.IsCarRacer());
        }

        [Fact]
        public void TheRacersScreenRefusesASecondRaiseAndSignsUpForARaceOfTheCarsTier()
        {
            string place = RaceFromTheStart();
            // The raise is asked for twice. The second request in the same year is refused with a
            // message.
            m_Player.Run("click RacingCareerPanel/MainRoot/BtnArea/SalaryBtn", "click Dialog/Close", "click RacingCareerPanel/MainRoot/BtnArea/SalaryBtn");
            Assert.Equal("你今年已经申请过加薪了。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click RacingCareerPanel/MainRoot/WorkRoot/MatchBtn");
            // The Btn in the player's own town race row signs up for it. The sign-up text starts
            // with the city name.
            m_Player.Run("click " + Row(place, "Btn"));
            Assert.StartsWith("你成功报名了" + Me.CurrentCityName, m_Player.Shown("Dialog/Text0"));
            Assert.True(Me.IsCurCityCarMatch());
        }

        [Fact]
        public void TheRaceTrackRunsTheRaceSignedUpForInItsTown()
        {
            string place = RaceFromTheStart();
            m_Player.Run("click RacingCareerPanel/MainRoot/WorkRoot/MatchBtn");
            m_Player.Run("click " + Row(place, "Btn"), "click Dialog/Close");
            // BtnGo on the row leads to the race track of that town. The race venue is tapped
            // there, and the wait lets the race finish.
            m_Player.Run("click " + Row(place, "BlackBg/BtnGo"));
            m_Player.Wait(1);
            m_Player.Tap("比赛场");
            m_Player.Run("click Dialog/Options/Option0");
            m_Player.Wait(30);
            Assert.Equal("比赛结果", m_Player.Shown("Dialog/Title"));
            // After the race is run, the pending race in the current city is cleared.
            Assert.False(Me.IsCurCityCarMatch());
        }

        [Fact]
        public void TheTeamTakesAnAdultInGoodHealthOnTheLowestContractKeptOverAReload()
        {
            Start();
            // Age 17 and health 50 each fail the check on their own. Age 20 with health 90 passes,
            // and once the life is a racer the check fails again.
            Me.Age.Value = 17;
            Assert.False(Me.CheckBeCarRacerCondition());
            Me.Age.Value = 20;
            Me.Health.Value = 50;
            Assert.False(Me.CheckBeCarRacerCondition());
            Me.Health.Value = 90;
            Assert.True(Me.CheckBeCarRacerCondition());

            bool backToMain = false;
            // The listener records whether signing raised the back-to-main event.
            App.Make<IEventDispatcher>().AddListener(Life.SignRaceContractBackToMain, (sender, e) => backToMain = true);
            Me.CarRaceSignContract(Me, true);
            m_Player.Wait(0.1f);
            Assert.Equal("ok", m_Player.Execute("click Dialog/Options/Option0"));
            Assert.True(backToMain);
            Assert.True(Me.IsCarRacer());
            Assert.False(Me.CheckBeCarRacerCondition());
            var contract = Me.carRaceCore.Contract;
            Assert.Equal("新秀车手合约", contract.ContractName);
            Assert.InRange(contract.Salary.Value, 150000, 200000);
            // On the rookie contract, the rescind payment equals the salary rolled in the range
            // 150000 to 200000.
            Assert.Equal(contract.Salary.Value, contract.RescindPayment);
            Assert.Equal(500000, contract.RaceBudget.Value);
            Assert.Equal(RacingCarLevel.Di, Me.GetRaceCarInfo().carLevel);
            Assert.Equal(100, Me.GetRaceCarHp().Value);
            Assert.NotNull(Me.StarCore.BusinessCard);

            LifePlayer.SignUpCarRace(Me, Match(EnumRacingMatchLevel.Di, true));
            string saved = JsonConvert.SerializeObject(Me);
            // A second player starts on the same save folder, and the systems are initialised
            // again. The life serialized to JSON before the reload must match the one loaded after
            // it, including the pending race.
            GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(saved, JsonConvert.SerializeObject(Me));
            Assert.True(Me.IsCurCityCarMatch());
        }

        [Fact]
        public void TwoRacesAYearAndThePlacesBringPointsPrizesAndFines()
        {
            SignRacer();
            string mid = Match(EnumRacingMatchLevel.Mid, false);
            string high = Match(EnumRacingMatchLevel.High, true);
            // Signing up for the same race twice fails. A second race of another level succeeds,
            // and a third sign-up fails, which gives the limit of two races a year.
            Assert.True(LifePlayer.SignUpCarRace(Me, mid));
            Assert.False(LifePlayer.SignUpCarRace(Me, mid));
            Assert.True(LifePlayer.SignUpCarRace(Me, high));
            Assert.False(LifePlayer.SignUpCarRace(Me, Match(EnumRacingMatchLevel.Di, true)));
            // Only races in the current city are listed, so just the high race held here appears,
            // not the mid race held elsewhere.
            Assert.Equal(new[] { Database.FindMatch(high).MatchName }, Me.GetCityMatchs().ConvertAll(match => match.Name));

            long cash = Me.Money.Value;
            string midName = Database.FindMatch(mid).MatchName;
            var msg = new RaceEndMsg { TotalTime = TimeSpan.FromSeconds(300), FastestCircleTime = TimeSpan.FromSeconds(70) };
            // First place in the mid race gives 120 points and 80000 cash. The 300-second total is
            // stored as 300000 milliseconds under the race GUID.
            LifePlayer.EndCarRaceAndRecord(Me, 1, midName, msg);
            Assert.Equal(120, Me.carRaceCore.Integral.Value);
            Assert.Equal(cash + 80000, Me.Money.Value);
            Assert.Equal(300000, Me.carRaceCore.CarRaceMatchData.RaceMatchTotalTime[mid]);
            // Recording the same race again in the same year leaves the points at 120.
            LifePlayer.EndCarRaceAndRecord(Me, 1, midName, msg);
            Assert.Equal(120, Me.carRaceCore.Integral.Value);

            // Fifth place in an auto-run high race costs 30 points (120 → 90) and 50000 cash (cash
            // + 80000 → cash + 30000).
            LifePlayer.EndCarRaceAndRecord(Me, 5, Database.FindMatch(high).MatchName, new RaceEndMsg { AutoGame = true });
            Assert.Equal(90, Me.carRaceCore.Integral.Value);
            Assert.Equal(cash + 30000, Me.Money.Value);
            // One top-three finish in two races gives 50.
            Assert.Equal(50, Me.carRaceCore.TopThreeRates());
            Assert.False(Me.IsCurCityCarMatch());

            NextYear();
            // The new year clears this year's races, so the mid race can be signed up for again.
            Assert.Empty(Me.carRaceCore.CarRaceMatchData.YearsMatch);
            Assert.True(LifePlayer.SignUpCarRace(Me, mid));
            LifePlayer.EndCarRaceAndRecord(Me, 2, midName, new RaceEndMsg { TotalTime = TimeSpan.FromSeconds(310), FastestCircleTime = TimeSpan.FromSeconds(65) });
            // The best time for each race is kept. The slower 310-second total leaves 300000, and
            // the faster 65-second lap replaces 70000 with 65000.
            Assert.Equal(300000, Me.carRaceCore.CarRaceMatchData.RaceMatchTotalTime[mid]);
            Assert.Equal(65000, Me.carRaceCore.CarRaceMatchData.RaceMatchCircleTime[mid]);
        }

        [Fact]
        public void PointsSetTheStandingTheWorldRankAndTheContractOfferedAtRenewal()
        {
            SignRacer();
            Assert.Equal(EnumRacingScoreLevel.Di, Me.carRaceCore.RacingScoreLevel);
            Assert.Equal("未进入世界排名", Me.carRaceCore.GetWorldRankDes());
            // 2310 points lift the standing from the lowest to the highest tier, with world rank
            // 12.
            LifePlayer.MakeCarRaceInfluce(Me, EnumRaceResult.Integral, 2310);
            Assert.Equal(EnumRacingScoreLevel.High, Me.carRaceCore.RacingScoreLevel);
            Assert.Equal(12, Me.carRaceCore.WorldRanK);
            Assert.Equal("世界排名第12", Me.carRaceCore.GetWorldRankDes());

            // A raise of 1000000 leaves the salary at 300000.
            LifePlayer.MakeCarRaceInfluce(Me, EnumRaceResult.Salary, 1000000);
            Assert.Equal(300000, Me.carRaceCore.Contract.Salary.Value);

            bool renewal = false;
            App.Make<IEventDispatcher>().AddListener(LifeSpecialSystem.CarRaceRenewalThing, (sender, e) => renewal = true);
            // The budget is cut by 200000 to check that the new year restores it to 500000.
            LifePlayer.ChangeCarRaceBudget(Me, -200000);
            long cash = Me.Money.Value;
            NextYear();
            // Each year pays the 300000 salary into cash and counts down the contract's remaining
            // years.
            Assert.Equal(cash + 300000, Me.Money.Value);
            Assert.Equal(500000, Me.carRaceCore.Contract.RaceBudget.Value);
            Assert.Equal(1, Me.carRaceCore.Contract.SurplusYears);
            Assert.False(renewal);
            NextYear();
            // The renewal event fires only in the year the contract runs out. It has not fired
            // after the first year, when one year is left.
            Assert.True(renewal);

            // Without the true argument, signing offers the renewal contract. After the points
            // above, that is a three-year contract under a different name.
            Me.CarRaceSignContract(Me);
            m_Player.Wait(0.1f);
            Assert.Equal("ok", m_Player.Execute("click Dialog/Options/Option0"));
            Assert.Equal("主力车手合约", Me.carRaceCore.Contract.ContractName);
            Assert.Equal(3, Me.carRaceCore.Contract.SurplusYears);

            cash = Me.Money.Value;
            // Leaving the team takes the rescind payment from cash and ends the racer state. The
            // next year then pays no salary.
            LifePlayer.ChangeCarRaceCareer(Me, EnumCarRacerState.CultivateFollowFleet);
            Assert.Equal(cash - Me.carRaceCore.Contract.RescindPayment, Me.Money.Value);
            Assert.False(Me.IsCarRacer());
            cash = Me.Money.Value;
            NextYear();
            Assert.Equal(cash, Me.Money.Value);
        }

        [Fact]
        public void TheCarsAbilitiesStayWithinLimitsAndResearchEndsWithItsYears()
        {
            SignRacer();
            var performance = Me.GetRaceCarInfo().Performance;
            // A speed change of 5 leaves the speed at 3, not 5.
            LifePlayer.ChangeRaceCarPerformance(Me, 5, EnumEventCarRaceCareer.ChangeCarSpeed);
            Assert.Equal(3, performance.Speed.Value);
            LifePlayer.PromoteCarSpeedAndDurValue(Me, 2);
            LifePlayer.PromoteCarSpeedAndDurValue(Me, 2);
            LifePlayer.PromoteCarSpeedAndDurValue(Me, 2);
            // Three raises of 2 take both the speed and durability limits to 8.
            Assert.Equal(8, performance.Speed.Max);
            Assert.Equal(8, performance.Durability.Max);

            // A two-year research entry adds 1 to spray cooling in each new year. The entry is
            // removed once both years have passed.
            LifePlayer.RecordRaceCarResearchTip(Me, 2, "喷气冷却Lv2", EnumEventCarRaceCareer.ChangeSprayValue, 1);
            NextYear();
            Assert.Equal(1, performance.SprayCool.Value);
            NextYear();
            Assert.Equal(2, performance.SprayCool.Value);
            Assert.Empty(performance.RaceCarTipResearchData);

            // Durability does not go below 0, and repairs add back from there.
            LifePlayer.ChangeCarDurability(Me, -150);
            Assert.Equal(0, Me.GetRaceCarHp().Value);
            LifePlayer.ChangeCarDurability(Me, 30);
            Assert.Equal(30, Me.GetRaceCarHp().Value);
            LifePlayer.PromoteCarQuality(Me, RacingCarLevel.Mid);
            Assert.Equal("进阶赛车", Me.GetRaceCarInfo().CarTypeName);
        }

        [Fact]
        public void AFastCarWinsAndAWornOneIsRepairedUntilItIsGivenUp()
        {
            SignRacer();
            LifePlayer.PromoteCarSpeedAndDurValue(Me, 5);
            // The speed limit is raised by 5 and the speed by 7, which gives a fast car for the
            // first race.
            LifePlayer.ChangeRaceCarPerformance(Me, 7, EnumEventCarRaceCareer.ChangeCarSpeed);
            LifePlayer.SignUpCarRace(Me, Match(EnumRacingMatchLevel.Di, true));
            var data = new CarRaceData(Me.GetCityMatchs()[0]);
            // The race data holds RivalCount rivals for the player's signed-up city race.
            Assert.Equal(CarRaceData.RivalCount, data._alDatas.Count);
            // GameOver returns a task. The wait lets it run on the player's clock before its
            // result is read.
            var race = new CarRace(data).GameOver();
            m_Player.Wait(10);
            var msg = race.GetAwaiter().GetResult();
            Assert.Equal(1, msg.Rank);
            Assert.False(msg.IsGiveUp);
            Assert.InRange(msg.CurHp, 1, 100);
            Assert.True(msg.FastestCircleTime <= msg.TotalTime);

            // Minimum speed, no durability, 10 HP and 40 laps make the car wear out.
            data.Speed = 1;
            data.Durability = 0;
            data.Hp = 10;
            data.CircleCount = 40;
            race = new CarRace(data).GameOver();
            m_Player.Wait(60);
            msg = race.GetAwaiter().GetResult();
            Assert.True(msg.IsGiveUp);
            // The worn car is repaired 4 times and then given up. It finishes seventh with no
            // total time.
            Assert.Equal(4, msg.RelifeTimes);
            Assert.Equal(7, msg.Rank);
            Assert.Null(msg.TotalTime);
        }
    }
}
