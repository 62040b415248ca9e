/*
 * Career tests drive the game the same two ways. UI tests enter a life of 22 with PlayerSteps and
 * drive the job, talent-market and prison screens by scene path, or by Tap on shown text. Rule
 * tests start with entrance: false and call LifePlayer, the career's things and the databases
 * directly. Hire and WorkAt both give job index 0 of a career at a salary of 70000 through
 * PlayerGetJobEvent. WorkAt also sends RefreshIdentityButton so that the main screen's Job button
 * leads to that job's screen. Sending CommandNextYear pays the salary, counts work years, replaces
 * projects and serves prison terms.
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
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The working life from the start: finding a job in the talent market, the job screens (ProfessionPanel,
    /// ProfessionHidenPanel) and the year's honours shown by ShowHonorPanel; and the rules of the job (salary, work
    /// things, promotion, resigning, the save).
    /// </summary>
    public class CareerTests
    {
        /// <summary>
        /// Career id used both to hire and to look the career up in CareerDatabase.
        /// </summary>
        private const string Accountant = "career_accountant";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        /// <summary>
        /// Read again on every use, so these follow the life created last.
        /// </summary>
        private static LifePlayer Me => LifePlayer.SelfPlayer;

        private static Career Career => DatabaseSet.GetDatabase<CareerDatabase>().FindCareer(Accountant);

        /// <summary>A new life of 22, hired as the accountant's first job at 70,000 a year.</summary>
        private void Hire()
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // The age is set before hiring. The third argument of PlayerGetJobEvent is the job's
            // index in the career; 0 is the first job, and index 2 is used later as the top one.
            Me.Age.Value = 22;
            LifePlayer.PlayerGetJobEvent(Me, Accountant, 0, "信达会计师事务所", 70000);
        }

        private static void NextYear()
        {
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
        }

        /// <summary>A new life of 22 from the start, hired as the career's first job, the main screen's Job button tapped.</summary>
        private void WorkAt(string careerId, string company)
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            LifePlayer.PlayerGetJobEvent(Me, careerId, 0, company, 70000);
            // The main screen's Job button changes with the identity only once this message is
            // sent; the click that follows depends on it.
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            // Gives the job screen a second to open before its paths are read.
            m_Player.Wait(1);
        }

        [Fact]
        public void TheTalentMarketHiresForAPositionWhoseRequirementsAreMet()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            // IQ and EQ are raised first so that any listed position's requirements are met.
            Me.IQ.Value = 100;
            Me.EQ.Value = 100;
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            m_Player.Wait(1);
            m_Player.Tap("找工作");
            // A dialog may or may not cover the market, so it is closed only when its Close button
            // is shown.
            if (m_Player.Shown("Dialog/Close") != null)
            {
                m_Player.Run("click Dialog/Close");
            }
            // Screen lines read "path [Type] text". Ending with "] " plus a job name matches a row
            // whose text is that name. Only jobs with no Major are taken as open.
            var open = DatabaseSet.GetDatabase<CareerDatabase>().Tables.SelectMany(c => c.Jobs).Where(j => string.IsNullOrEmpty(j.Major)).Select(j => "] " + j.Name).ToList();
            string position = m_Player.Screen().Find(l => l.Contains("TalentMarketJobItem") && open.Exists(l.EndsWith));
            // When no open job is listed at first, a listed company is tapped and its first job
            // row is used instead.
            if (position == null)
            {
                var companies = DatabaseSet.GetDatabase<CareerDatabase>().Tables.SelectMany(c => c.CompanyNames).ToList();
                m_Player.Tap(companies.First(name => m_Player.Screen().Exists(l => l.Contains("TalentMarketCompanyItem") && l.EndsWith("] " + name))));
                position = m_Player.Screen().Find(l => l.Contains("TalentMarketJobItem(Clone) ["));
            }
            // Cutting at " [" leaves just the scene path to click.
            position = position.Substring(0, position.IndexOf(" [", StringComparison.Ordinal));
            // The same position is applied for twice. It is refused with IQ and EQ at 0, leaving
            // NoJob, then granted with both at 100, giving Occupation and the job label.
            Me.IQ.Value = 0;
            Me.EQ.Value = 0;
            m_Player.Run("click " + position);
            m_Player.Wait(1);
            Assert.StartsWith("很遗憾", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            Assert.Equal(EnumLifeStatus.NoJob, Me.LifeStatus);

            Me.IQ.Value = 100;
            Me.EQ.Value = 100;
            m_Player.Run("click " + position);
            m_Player.Wait(1);
            Assert.StartsWith("恭喜你被", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            Assert.Equal(EnumLifeStatus.Occupation, Me.LifeStatus);
            Assert.Equal(Me.GetJobInfo(), m_Player.Shown("MainCanvasPanel/MainButtons/Proffession/ProffessionLabel"));
        }

        [Fact]
        public void FurtherStudyAtTheTalentMarketOpensTheApplicationWithTheScoresOfALifeWithoutTheExam()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            m_Player.Wait(1);
            m_Player.Tap("进修");
            // With no exam taken, the application shows a total of 0 and 0 schools to choose.
            Assert.Equal("总分：0", m_Player.Shown("StudentVoluntaryPanel/mainBg/Grades/TotalScore"));
            m_Player.Run("click StudentVoluntaryPanel/mainBg/Procedure/Chooose");
            Assert.Equal("可报考0所学校", m_Player.Shown("StudentVoluntaryPanel/mainBg/SelectSchool/Root/Upper/CanReadNum"));
        }

        [Fact]
        public void TheJobScreenDoesAWorkThingOnceAndRefusesASecondRaiseAndAnEarlyPromotion()
        {
            WorkAt(Accountant, "信达会计师事务所");
            // The first desk button whose path contains "/Thing" is taken, then cut down to its
            // path.
            string thing = m_Player.Screen().Find(l => l.StartsWith("ProfessionPanel/Desk/") && l.Contains("/Thing") && l.Contains(" [Button] "));
            thing = thing.Substring(0, thing.IndexOf(" [", StringComparison.Ordinal));
            m_Player.Run("click " + thing);
            m_Player.Run("click Dialog/Options/Option0");
            var confirm = m_Player.Screen().Find(l => l.StartsWith("Dialog/") && l.EndsWith("[Button] 确定"));
            // A confirm button only sometimes follows the choice; "wait 0" stands in as a command
            // that does nothing when it is absent.
            m_Player.Run(confirm != null ? "click " + confirm.Substring(0, confirm.IndexOf(" [", StringComparison.Ordinal)) : "wait 0");
            m_Player.Wait(1);
            // Done or failed (a roll), the thing is not offered again this year.
            Assert.StartsWith("not interactable", m_Player.Execute("click " + thing));

            // The first raise request may or may not open a dialog. The second request must be
            // refused for this year, and the promotion request is refused for too few years in the
            // job.
            m_Player.Run("click ProfessionPanel/BtnArea/UpSalary");
            m_Player.Run(m_Player.Shown("Dialog/Close") != null ? "click Dialog/Close" : "wait 0");
            m_Player.Run("click ProfessionPanel/BtnArea/UpSalary");
            Assert.Equal("你今年已经申请过加薪了。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click ProfessionPanel/BtnArea/UpPosition");
            Assert.Equal("升职申请没有通过：你在这个职位上的年限还不够。", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void AWorkThingDoneWellBringsTheYearsHonourThatShowHonorPanelShows()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            LifePlayer.PlayerGetJobEvent(Me, Accountant, 0, "信达会计师事务所", 70000);
            // Result 1 on the accountant's first thing earns one honour at the next year's turn.
            Career.Things[0].HandleResult(1);
            NextYear();
            var honors = Me.GetCareerRewardsThisYear();
            Assert.Equal(new[] { "优秀员工" }, honors.ConvertAll(h => h.Name));

            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "click ProfessionPanel/Info/PropertyRooot/Honor/PhoneIcon");
            m_Player.Wait(1);
            var screen = string.Join("\n", m_Player.Screen());
            // The honour panel shows the yearly total format filled with "一" and one reward label
            // per honour.
            Assert.Contains("ShowHonorPanel/Root/AllRewardContent [Text] " + string.Format(CoreMain.Loc.GS("[ShowYearRewardUIGroupLogic.totalHonorThisYearFormat]"), "一"), screen);
            Assert.Contains("RewardIcon/RewardLabel [Text] 优秀员工", screen);
            // Confirming returns "ok" and closes the panel. The list is empty again once another
            // year has passed.
            Assert.Equal("ok", m_Player.Execute("click ShowHonorPanel/Root/YearRewardConfirm"));
            m_Player.Wait(1);
            Assert.False(CoreHotFix.UI.Has<ShowHonorPanel>());

            NextYear();
            Assert.Empty(Me.GetCareerRewardsThisYear());
        }

        [Fact]
        public void AProjectStepPlayedByHandTakesOneTapAndItsFinishGivesTheComprehensionItTells()
        {
            WorkAt("career_researcher", "中科新材研究所");
            var project = Me.CareerPathData.CurrentJobData.CareerProject;
            // Both project values are set 10 short of their targets, so a single card can finish
            // the project.
            project.CurProjectValue1 = project.ProjectValue1 - 10;
            project.CurProjectValue2 = project.ProjectValue2 - 10;
            const string window = "ProfessionHidenPanel/DoCareerProjectWindow/";
            m_Player.Run("click ProfessionHidenPanel/Desk/ProjectRoot/Step1Root/StartStep1", "click " + window + "ChooseCard/RefreshCard",
                "click " + window + "ChooseCard/SelfWorkingCard", "click Dialog/Options/Option0");
            m_Player.Wait(3);
            // After three seconds no dialog title is left, exactly one card has been chosen, and
            // the finish text names the comprehension gain for this career.
            Assert.Null(m_Player.Shown("Dialog/Title"));
            Assert.Single(project.CardChoosed);
            string told = m_Player.Shown("ProfessionHidenPanel/Desk/ProjectFinish/FinishResultDesc");
            Assert.Contains("职业感悟+" + Me.GetComprehensionValue("career_researcher") + "，", told);

            // A company benefit chosen from the first row of the benefits window leaves a result
            // description.
            m_Player.Run("click " + window + "CloseProjectWindow", "click ProfessionHidenPanel/Info/CompanyBenefit",
                "click ProfessionHidenPanel/CompanyBenefitsWindow/BenefitsRoot/CompanyBenefitItem(Clone)");
            m_Player.Wait(1);
            Assert.False(string.IsNullOrEmpty(Me.GetChooseBenefitResultDesc()));
        }

        [Fact]
        public void TheYearPaysTheSalaryAndPromotionWaitsForTheYearsAndTheComprehensionOfTheJob()
        {
            Hire();
            Me.IQ.Value = 50;
            Me.EQ.Value = 30;
            // With IQ 50 and EQ 30 the next job's requirements are not reached. Resigning is
            // refused, and promotion gives NoWorkTime before any year has been worked.
            Assert.False(Job.IsJobRequirementReached(Me, Career.Jobs[1], Career));
            Assert.False(Me.Resignation());
            Assert.Equal(LifePlayer.EnumPromotionResult.NoWorkTime, LifePlayer.AskForPromotion(Me, true));

            Career.Things[0].HandleResult(0);
            // Result 0 on a thing adds no comprehension.
            Assert.Equal(0, Me.GetComprehensionValue(Accountant));
            long cash = Me.Money.Value;
            NextYear();
            // The turn of the year pays exactly the 70000 salary and counts one year in the job.
            // That is still NoEnoughExp until two successes on the second thing make the promotion
            // succeed.
            Assert.Equal(cash + 70000, Me.Money.Value);
            Assert.Equal(1, Me.CareerPathData.CurrentJobWorkTime());
            Assert.Equal(LifePlayer.EnumPromotionResult.NoEnoughExp, LifePlayer.AskForPromotion(Me, true));

            Career.Things[1].HandleResult(1);
            Career.Things[1].HandleResult(1);
            Assert.Equal(LifePlayer.EnumPromotionResult.Success, LifePlayer.AskForPromotion(Me, true));
            Assert.Equal("会计", Me.CareerPathData.CurrentJobData.Name);
            Assert.True(Me.CareerPathData.CurrentJobData.Salary >= 100000);
            // After a promotion the new job's work time starts again from 0, and its salary is at
            // least 100000.
            Assert.Equal(0, Me.CareerPathData.CurrentJobWorkTime());

            string saved = JsonConvert.SerializeObject(Me);
            // Restarts on the same save directory. The player's JSON must come back unchanged once
            // InitSystems has succeeded.
            GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(saved, JsonConvert.SerializeObject(Me));

            // Resigning now works and clears the current job, so the next year pays nothing.
            Assert.True(Me.Resignation());
            Assert.Null(Me.CareerPathData.CurrentJobData);
            cash = Me.Money.Value;
            NextYear();
            Assert.Equal(cash, Me.Money.Value);
        }

        [Fact]
        public void TheTopJobCantBePromotedAndTheNextJobAsksItsIQ()
        {
            Hire();
            Me.IQ.Value = 30;
            Me.EQ.Value = 100;
            NextYear();
            Career.Things[1].HandleResult(1);
            Career.Things[1].HandleResult(1);
            Career.Things[1].HandleResult(1);
            // Three successes and a year's work give NoThisJob with IQ 30 when the second argument
            // is false. Hiring at job index 2 gives TopLevel.
            Assert.Equal(LifePlayer.EnumPromotionResult.NoThisJob, LifePlayer.AskForPromotion(Me, false));

            LifePlayer.PlayerGetJobEvent(Me, Accountant, 2, "信达会计师事务所", 250000);
            Assert.Equal(LifePlayer.EnumPromotionResult.TopLevel, LifePlayer.AskForPromotion(Me, false));
        }

        [Fact]
        public void AProjectJobPlaysCardsOnItsProjectAndAFinishedOrExpiredProjectGivesWayToANewOne()
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            LifePlayer.PlayerGetJobEvent(Me, "career_researcher", 0, "中科新材研究所", 100000);
            var project = Me.CareerPathData.CurrentJobData.CareerProject;
            // A new project job starts with three cards offered and a business card phone number
            // set.
            Assert.Equal(3, project.CurCards.Count);
            Assert.NotNull(Me.CareerPathData.BusinessCard.PhoneNumber);

            // A hand-built card: a ResourceCost of -8 lowers ResourceNum by 8, and Value1Result 30
            // sets the first value to 30. The chosen card records the project's total progress at
            // the time it was played.
            var card = new CareerCard { Title = "请教专家", ResourceCost = -8, Value1Result = 30, Value2Result = 30 };
            int resources = project.ResourceNum;
            LifePlayer.UseCareerCard(Me, Me.CareerPathData.CurrentJobData, card, 1);
            Assert.Equal(resources - 8, project.ResourceNum);
            Assert.Equal(30, project.CurProjectValue1);
            Assert.Equal(project.GetTotalProgress(), project.CardChoosed[0].Progress);
            Assert.True(Life.CurrentLife.IsBehaviorTriggered("CareerChooseOneCard"));

            var play = LifePlayer.GetCareerPlay("career_researcher");
            var template = play.Projects.Find(t => t.Name == project.Name);
            // Finishing the template and clearing finished projects sets CareerCoreValue to
            // exactly the template's reward. The next year then brings a new project with no cards
            // chosen.
            LifePlayer.FinishProject(Me, template, 1);
            LifePlayer.ClearFinshedCareerProject();
            Assert.Equal(template.CoreValueReward, Me.CareerCoreValue);
            NextYear();
            var next = Me.CareerPathData.CurrentJobData.CareerProject;
            Assert.NotSame(project, next);
            Assert.Empty(next.CardChoosed);

            // The new project stays for YearLimit turns. For example, with YearLimit 2 it is
            // checked twice, and after the second NextYear it has been replaced.
            for (int year = next.YearLimit; year > 0; year--)
            {
                Assert.Same(next, Me.CareerPathData.CurrentJobData.CareerProject);
                NextYear();
            }
            Assert.NotSame(next, Me.CareerPathData.CurrentJobData.CareerProject);
        }

        [Fact]
        public void ACompanyBenefitChangesTheAttributesItNamesAndBigCompaniesOfferMore()
        {
            Hire();
            var database = DatabaseSet.GetDatabase<CompanyBenefitsDatabase>();
            // Without the big-company flag no BigCompanyOnly benefit is offered. With the flag,
            // every benefit in the table is offered.
            Assert.DoesNotContain(database.GetCompanyBenefits(10, false), b => b.BigCompanyOnly);
            Assert.Equal(database.Tables.Count, database.GetCompanyBenefits(10, true).Count);

            var benefit = database.Tables.Find(b => b.GUID == "benefit_dinner");
            Me.Mood.Value = 50;
            LifePlayer.UseCompanyBenefit(Me, benefit);
            // The dinner benefit raises mood from 50 to somewhere between 53 and 56. Its
            // description states the actual gain.
            Assert.InRange(Me.Mood.Value, 53, 56);
            Assert.Equal("心情+" + (Me.Mood.Value - 50), Me.GetChooseBenefitResultDesc());
        }

        [Fact]
        public void ThePrisonersJobButtonLeadsToTheOfficeWhereACommutationCostsItsPoints()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            // Imprisoned for 3 years and given 50 points, the Job button opens the prison career
            // panel instead of a job screen.
            App.Make<IMessageBus>().SendCommand(new CommandPlayerInPrison { TargetID = Me.ID, Title = "盗窃罪", PrisonTerm = 3 });
            Me.EventPrisonScore(50);
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            Assert.Equal("剩余刑期：3年", m_Player.Shown("PrisonCareerPanel/MainBg/MidBg/SurLabel"));
            m_Player.Run("click PrisonCareerPanel/MainBg/MidBg/PrisonOfficeBtn");
            Assert.Equal("监狱办公室", m_Player.Shown("PrisonActivityUIForm/MainBg/Title/TitleLabel"));
            const string commute = "PrisonActivityUIForm/MainBg/Scroll/Viewport/Content/PlaygroundBtn(Clone)";
            m_Player.Run("click " + commute, "click Dialog/Options/Option0", "click Dialog/Close");
            // One commutation takes 50 points down to 20. A second one is refused because 20
            // points are not enough.
            Assert.Equal(20, Me.InPrisonData.Score);
            m_Player.Run("click " + commute);
            Assert.Equal("你目前的分数不足，你无法减刑", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void ThePrisonMarketSellsForPointsAndTheLabourPlaygroundAndClassroomTakeOneTurnAYear()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            App.Make<IMessageBus>().SendCommand(new CommandPlayerInPrison { TargetID = Me.ID, Title = "盗窃罪", PrisonTerm = 3 });
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            const string content = "PrisonActivityUIForm/MainBg/Scroll/Viewport/Content/";
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "click PrisonCareerPanel/MainBg/DownBg/PrisonMarketBtn",
                "click " + content + "ItemBtn(Clone)", "click Dialog/Options/Option0", "click Dialog/Options/Option1");
            // The first exchange is refused while the score is 0. The price is then read from the
            // dialog's second text after its prefix, and the score drops by exactly that price.
            Assert.StartsWith("你的监狱分数不足以兑换", m_Player.Shown("Dialog/Text0"));
            Me.EventPrisonScore(50);
            m_Player.Run("click Dialog/Close", "click " + content + "ItemBtn(Clone)");
            int price = int.Parse(m_Player.Shown("Dialog/Text1").Substring("需要分数：".Length));
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Options/Option1");
            Assert.StartsWith("你使用了" + price + "点监狱分数兑换了1", m_Player.Shown("Dialog/Text0"));
            Assert.Equal(50 - price, Me.InPrisonData.Score);

            m_Player.Run("click Dialog/Close", "click PrisonActivityUIForm/Return");
            // Each facility pairs its button with the row clone it lists. The work, playground and
            // classroom each allow one turn, after which the second row is not interactable. The
            // score label keeps matching InPrisonData.Score.
            foreach (var (facility, row) in new[] { ("WorkBtn", "WorkBtn(Clone)"), ("PlayGroundBtn", "PlaygroundBtn(Clone)"), ("MultiMediaClassroomBtn", "PlaygroundBtn(Clone)") })
            {
                m_Player.Run("click PrisonCareerPanel/MainBg/DownBg/" + facility, "click " + content + row, "click Dialog/Close");
                Assert.StartsWith("not interactable", m_Player.Execute("click " + content + row + "#2"));
                Assert.Equal(Me.InPrisonData.Score.ToString(), m_Player.Shown("PrisonActivityUIForm/MainBg/Title/ScoreBg/ScoreLabel"));
                m_Player.Run("click PrisonActivityUIForm/Return");
            }
        }

        [Fact]
        public void PrisonPointsAndTermStayAboveNothingAndTheYearsLaboursAndClassesComeFromThePrisonTable()
        {
            Hire();
            var prison = Me.InPrisonData;
            prison.CurPrisonterm = 3;
            Me.EventPrisonScore(30);
            Me.EventPrisonScore(-50);
            // The score stops at 0 when 50 is taken from 30, and the term stops at 0 when 5 is
            // taken from 3.
            Assert.Equal(0, prison.Score);
            Me.EventPrisonTime(-5);
            Assert.Equal(0, prison.CurPrisonterm);

            var database = DatabaseSet.GetDatabase<PrisonDatabase>();
            var works = database.GetYearWorkData();
            // The year's labours are three different reforms, and each rate lies within its
            // reform's SuccessRate range, from x to y.
            Assert.Equal(3, works.Select(w => w.Guid).Distinct().Count());
            foreach (var work in works)
            {
                var reform = database.Reforms.Find(r => r.Guid == work.Guid);
                Assert.InRange(work.Rect, reform.SuccessRate.x, reform.SuccessRate.y);
            }
            var classes = database.GetYearMulMediaData().ResArranges;
            // Every class of the year is one of its multimedia entry's lessons. A favourability of
            // 80 picks a warm call description.
            Assert.All(classes, c => Assert.Contains(c.Name, database.Multimedias.Find(m => m.GUID == c.Guid).Lessons));
            Me.Favorability.Value = 80;
            Assert.Contains(database.GetCallDesc(Me), database.CallWarmDescriptions);
        }

        [Fact]
        public void APrisonerIsFreedAtTheEndOfTheTermWithActivityAndAssetBack()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 22);
            App.Make<IMessageBus>().SendCommand(new CommandPlayerInPrison { TargetID = Me.ID, Title = "盗窃罪", PrisonTerm = 2 });
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            // A 2-year term: after the first year the Asset button is disabled and the location
            // ends with the prison. After the second year the player is free, and the location
            // shows the area's full name again.
            m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            m_Player.CloseDialogs();
            Assert.StartsWith("not interactable", m_Player.Execute("click MainCanvasPanel/MainButtons/Asset"));
            Assert.EndsWith("监狱", m_Player.Shown("MainCanvasPanel/MainButtons/LocationBg/LocationLabel"));
            m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            m_Player.CloseDialogs();
            Assert.False(Me.IsPrisoner());
            Assert.Equal(Me.CurrentArea.FullAreaName, m_Player.Shown("MainCanvasPanel/MainButtons/LocationBg/LocationLabel"));
            // The Asset screen and the Activity button are used again after release.
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1", "click GeneralActivityUIForm/Return", "click MainCanvasPanel/MainButtons/Activity");
        }

        [Fact]
        public void TheProjectJobOpensAtItsProgressOnALaterStart()
        {
            WorkAt("career_researcher", "中科新材研究所");
            const string window = "ProfessionHidenPanel/DoCareerProjectWindow/";
            m_Player.Run("click ProfessionHidenPanel/Desk/ProjectRoot/Step1Root/StartStep1", "click " + window + "ChooseCard/SelfWorkingCard", "click Dialog/Options/Option0");
            // One card played by hand must leave a progress above 0 to compare after the restart.
            int progress = Me.CareerPathData.CurrentJobData.CareerProject.GetTotalProgress();
            Assert.True(progress > 0);

            // Starting on persistentDataPath with the default entrance loads the game from there
            // with its screens. The job screen must then show the same progress.
            m_Player = GamePlayer.Start(UnityEngine.Application.persistentDataPath);
            m_Player.CloseDialogs();
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            Assert.Equal($"进度：{progress}%", m_Player.Shown("ProfessionHidenPanel/Desk/ProjectRoot/Step1Root/Step1Progress"));
        }
    }
}
