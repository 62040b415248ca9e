/*
 * Drives the star career two ways: through the screen, with GamePlayer's scripted clicks and waits
 * read back via Shown and Screen, and through direct calls on the current player's StarCore. Each
 * test first starts a life, either with PlayerSteps.EnterNewLife or with SignStar, which
 * hand-builds a contract. Board tests then call Land, which opens one schedule-board cell the way
 * StarCareerPanel would. The assertions compare what the dialogs show with the money, heat, orders
 * and yearly schedule the model holds afterwards.
 */
using System;
using System.IO;
using CatLib;
using HotFixPlayer;
using HotFixUIForm;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeStarCareer;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The star's job screen (StarCareerPanel) from the start, and its schedule board (GridData), landed on as
    /// StarCareerPanel does: the company, the order
    /// cells and the company's requirement, the chances; and the star's year.
    /// </summary>
    public class StarCareerTests
    {
        /// <summary>
        /// Set at the start of every test by SignStar or PlayerSteps.EnterNewLife; xUnit builds a
        /// new instance for each test, so it is never shared.
        /// </summary>
        private GamePlayer m_Player;

        /// <summary>
        /// Reads LifePlayer.SelfPlayer at each use, so it only means the new player after a life
        /// has been created.
        /// </summary>
        private static LifePlayer Me => LifePlayer.SelfPlayer;

        /// <summary>A new life, a star under contract whose company asks for a communication order.</summary>
        private void SignStar()
        {
            // A new GUID folder under the temp path on each call, so every test plays from an
            // empty save.
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // Set only after CommandCreateNewLife, because that command makes the player whose
            // StarCore is changed here; the contract is assigned directly rather than signed
            // through the screen.
            Me.StarCore.StarState = EnumStarState.Employee;
            // The requirement asks for a communication order and rewards 30 heat; the order-cell
            // test expects exactly order.Heat + 30 once that order is taken.
            Me.StarCore.Contract = new StarCareer
            {
                CompanyName = "星光娱乐", ContractLv = EnumContractLv.Normal, Salary = 100000,
                CompanyReq = new CompanyReq { ReqDesc = "参加一次交流通告", SchedulePlace = EnumSchedulePlace.CommunicationOrder, RewardHeat = 30 },
            };
        }

        /// <summary>
        /// number is the board cell, and both other constructor arguments are 0. The tests show
        /// cell 0 is the company, cell 6 a communication-order cell and cell 10 a place that raises
        /// an ability. The one-second wait lets the cell's panel or dialog come up before anything
        /// is read.
        /// </summary>
        private GridData Land(int number)
        {
            var grid = new GridData(number, 0, 0);
            grid.ShowPlaceThing();
            m_Player.Wait(1);
            return grid;
        }

        [Fact]
        public void AnArtGraduateSignsAsAnArtistWithAnEntertainmentCompanyOfTheJobFair()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22, cash: 100000);
            // An art graduate: enrolled in an art major and left school.
            var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection.Find(u => u.SchoolMajors.Exists(m => m.IsArtMajor));
            Me.EnterUniversity(university, university.SchoolMajors.Find(m => m.IsArtMajor), EnumUniversityFeePayway.FULLPAY, 60000, true, false);
            Me.EnterUniversity(null, null, EnumUniversityFeePayway.None, 0, true, true);
            // The big company's answer to this year's try, a roll, is pinned: it takes the player.
            Life.CurrentLife.TriggerBehavior("BigCompanyContractResult_star_company_tianyu", true);
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            m_Player.Wait(1);
            // Finds the company by the name at the end of its screen line; the clickable path is
            // the text before " [".
            var company = m_Player.Screen().Find(l => l.Contains("TalentMarketCompanyItem") && (l.EndsWith("] 天宇传媒") || l.EndsWith("] 星光娱乐")));
            m_Player.Run("click " + company.Substring(0, company.IndexOf(" [", StringComparison.Ordinal)), "wait 1",
                "click GeneralActivityUIForm#2/Root/Scroll/Viewport/Content/TalentMarketJobItem(Clone)");
            Assert.Equal("签订合同", m_Player.Shown("Dialog/Title"));
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.True(Me.IsStar());
            Assert.EndsWith(Me.StarCore.Contract.CompanyName, company);
            Assert.Contains("MainCanvasPanel/MainButtons/Job [Button]", m_Player.Screen());
        }

        [Fact]
        public void TheStarsJobScreenRefusesAFaceItCantPayForAndPlaysTheYearsSchedule()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            // A trainee contract with the first company, followed by RefreshIdentityButton, so
            // that the main Job button opens StarCareerPanel.
            LifePlayer.SignContract(Me, DatabaseSet.GetDatabase<StarCareerDatabase>().Companys[0], EnumContractLv.Trainee);
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            // The company requirement window is closed first, since it covers the desk on opening;
            // Option1 of the face dialog is then refused for lack of weight, and WeightFace stays
            // null.
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "click StarCareerPanel/CompanyReqWindow/CloseCompanyReq", "click StarCareerPanel/Desk/Face",
                "click Dialog/Options/Option1");
            Assert.Equal("你的咖力不足。", m_Player.Shown("Dialog/Text0"));
            Assert.Null(Me.StarCore.WeightFace);

            m_Player.Run("click Dialog/Close", "click StarCareerPanel/Desk/Schedule", "click StarCareerPanel/ScheduleWindow/Board/Trriger");
            // Ten seconds for the board's roll and move; afterwards the Move label starts with
            // "前进" and the piece has left index 0.
            m_Player.Wait(10);
            Assert.StartsWith("前进", m_Player.Shown("StarCareerPanel/ScheduleWindow/Board/Mid/Move"));
            Assert.NotEqual(0, Me.StarCore.PieceIndex);
        }

        [Fact]
        public void AnOrderCellPaysTheTakenOrderMeetsTheCompanysRequirementAndIsRefusedTheSecondTime()
        {
            SignStar();
            var grid = Land(6);
            Assert.Equal("交流通告", m_Player.Shown("LifeStarOrder/Title"));
            // Check is true while the cell is still open and false once the order has been taken
            // and the grid is Done.
            Assert.True(ConfirmPlaceData.Check());
            Assert.Equal("ok", m_Player.Execute("click LifeStarOrder/Order0"));

            var order = Assert.Single(Me.StarCore.Orders);
            Assert.True(grid.Done);
            Assert.False(ConfirmPlaceData.Check());
            // The whole cash is the order's pay, and the heat is the order's heat plus the
            // requirement's 30; the requirement is then cleared.
            Assert.Equal(order.Pay, Me.Money.Value);
            Assert.Equal(order.Heat + 30, Me.StarCore.Heat.Value);
            Assert.Null(Me.StarCore.Contract.CompanyReq);

            // Landing again on cell 6 while a communication order is held is refused: the grid
            // still ends Done, and the cash is unchanged.
            grid = Land(6);
            Assert.Equal("当前已经有交流通告了，接单失败", m_Player.Shown("Dialog/Text0"));
            Assert.Equal("ok", m_Player.Execute("click Dialog/Close"));
            Assert.True(grid.Done);
            Assert.Equal(order.Pay, Me.Money.Value);
        }

        [Fact]
        public void TheCompanyCellOffersARaiseAndEveryPlaceRecordsTheYearsSchedule()
        {
            SignStar();
            var grid = Land(0);
            Assert.Equal("你来到了星光娱乐，经纪人问你今天有什么需要。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal("ok", m_Player.Execute("click Dialog/Options/Option0"));

            Assert.True(grid.Done);
            // The year's schedule is stored as a JSON string under ScheduleYearKey and read back
            // as ScheduleData.
            var schedule = JsonConvert.DeserializeObject<ScheduleData>((string)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.ScheduleYearKey));
            Assert.Equal(EnumSchedulePlace.Company, schedule.Place);
            Assert.Equal("尝试加薪", schedule.FirstContent);
            long salary = Me.StarCore.Contract.Salary;
            // The raise succeeds exactly when the salary ends above the 100000 set in SignStar,
            // and only then does the second text start with "你工作努力".
            Assert.Equal(salary > 100000, schedule.SecondContent.StartsWith("你工作努力"));

            grid = Land(10);
            Assert.Equal("ok", m_Player.Execute("click Dialog/Close"));
            Assert.True(grid.Done);
            // Cell 10 records its place as well, and leaves the best ability at 3 or more.
            Assert.True(Me.StarCore.GetBestAbility(Me) >= 3);
        }

        [Fact]
        public void TheHeatSetsTheLevelAndTheYearPaysTheContractAndEndsTheOrders()
        {
            SignStar();
            Assert.Equal(EnumStarHeat.Unknown, Me.StarCore.StarHeatLv);
            Me.StarCore.TakeOrder(Me, new StarOrder { Name = "饮料代言", IsCommercial = true, Pay = 200000, Heat = 120 });
            // 120 heat taken from Unknown lands on HeathTwo, and a commercial order counts as an
            // endorsement.
            Assert.Equal(EnumStarHeat.HeathTwo, Me.StarCore.StarHeatLv);
            Assert.True(Me.StarCore.CheckHadOrder(EnumCommercialOrder.Endorsement));

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            // 200000 paid by the order plus the contract's 100000 salary at the year's end gives
            // 300000; the year also ends the endorsement.
            Assert.Equal(300000, Me.Money.Value);
            Assert.False(Me.StarCore.CheckHadOrder(EnumCommercialOrder.Endorsement));
        }

        [Fact]
        public void TheStarsLabelsFollowTheHeatTheWorkAndTheWeightWhileTheJobScreenIsOpen()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            LifePlayer.SignContract(Me, DatabaseSet.GetDatabase<StarCareerDatabase>().Companys[0], EnumContractLv.Trainee);
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "click StarCareerPanel/CompanyReqWindow/CloseCompanyReq");
            Me.StarCore.TakeOrder(Me, new StarOrder { Name = "饮料代言", IsCommercial = true, Pay = 200000, Heat = 120 });
            Assert.EndsWith("(120)", m_Player.Shown("StarCareerPanel/Info/Heat"));
            Assert.Contains("饮料代言", m_Player.Shown("StarCareerPanel/BusinessCard/MasterWork"));
            int weight = Me.StarCore.StarWeight.Value;
            // The weight label follows the change while the panel is open: with weight w it reads
            // w + 100, then w + 50 once the Car face has been chosen.
            LifePlayer.ModifyStarCoreFieldEvent(Me, "StarWeight", 100);
            Assert.Equal("当前咖力：" + (weight + 100), m_Player.Shown("StarCareerPanel/Desk/StarWeightDesc"));
            LifePlayer.ChooseFaceEffect(Me, EnumFaceEffect.Car);
            Assert.Equal("当前咖力：" + (weight + 50), m_Player.Shown("StarCareerPanel/Desk/StarWeightDesc"));
        }

        /// <summary>A freelance star hired from the star's screen (找工作) is a star no more: the Job button opens the new job's screen.</summary>
        [Fact]
        public void AFreelanceStarHiredAtTheTalentMarketReachesTheJobsScreen()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            LifePlayer.SignContract(Me, DatabaseSet.GetDatabase<StarCareerDatabase>().Companys[0], EnumContractLv.Trainee);
            // Terminating the contract leaves the player freelance; IQ and EQ at 100 are set so
            // that a job can accept the player.
            LifePlayer.StarTermination(Me);
            Me.IQ.Value = Me.EQ.Value = 100;
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "click StarCareerPanel/BtnArea/Quit", "wait 1");
            // Each job tile of the talent market is tried in turn, stopping at the first that
            // hires; a refusal's dialog is closed before the next tile.
            foreach (var job in m_Player.Screen().FindAll(l => l.Contains("/TalentMarketJobItem(Clone)")).ConvertAll(l => l.Split(" [")[0]))
            {
                m_Player.Run("click " + job);
                if (Me.GetJobInfo() != null)
                {
                    break;
                }
                m_Player.Run("click Dialog/Close");
            }
            m_Player.CloseDialogs();
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "wait 1");
            // The part of GetJobInfo after '·' must end a business-card line of the profession
            // screen.
            Assert.Contains(m_Player.Screen(), l => l.StartsWith("Profession") && l.Contains("/BusinessCard/") && l.EndsWith("] " + Me.GetJobInfo().Split('·')[1]));
        }
    }
}
