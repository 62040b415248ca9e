/*
 * Drives the game end to end through a GamePlayer. Each test starts a life, either through
 * PlayerSteps or by sending CreateNewLife and NextYear commands on the message bus, then clicks
 * screen paths and reads back both the screen and the LifePlayer's fields. The screen is read as
 * lines of a path, a bracketed kind, then the shown text; Tap, Option and Screen pick paths and
 * texts out of those lines. Click demands the answer ok. Questions are looked up in the
 * QuestionDatabase by the content on screen, so a test can answer right or wrong on purpose. All
 * helpers share m_Player and need a start method to have set it first.
 */
using System;
using System.IO;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using SecondLife.Systems;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// School life from the start: the study cards, the class and university activities, the honours and quitting on
    /// the study screen (the main screen's Job), the middle and high exams and the university choice raised by the
    /// year, joining an art class, choosing the art exam's school, the driving school; and the rules under them (the
    /// school years, the honours, the driving licence).
    /// </summary>
    public class SchoolTests
    {
        /// <summary>
        /// Root of the study screen's paths; the tests append child paths to it, as in Panel +
        /// "Desk/AdBtn".
        /// </summary>
        private const string Panel = "StudyCareerPanel/";

        /// <summary>
        /// A new folder under the temp directory for each instance; xUnit builds a new instance for
        /// every test, so each StartLife saves apart from the others.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        /// <summary>
        /// Set by each start method and replaced in the reload test; every helper reads it, so a
        /// helper called before a life is started has no player to work on.
        /// </summary>
        private GamePlayer m_Player;

        /// <summary>A new life grown to the age given, every year turned as the game turns it.</summary>
        private LifePlayer StartLife(int age)
        {
            // The player starts with no life; the life itself comes from the command below.
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // One NextYear per year of age, so StartLife(5) sends five and leaves the life the
            // year before school starts.
            for (int i = 0; i < age; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            // The commands have built the life; its own player is read back from SelfPlayer.
            return LifePlayer.SelfPlayer;
        }

        /// <summary>From the start: a life of the age given, the main screen's Job (the study screen of a student).</summary>
        private LifePlayer StartAtSchool(int age, Action<LifePlayer> before = null)
        {
            m_Player = PlayerSteps.EnterNewLife(age);
            // Runs after the life is entered and before Job is tapped, so changes it makes, such
            // as entering a university, already show when the study screen opens.
            before?.Invoke(LifePlayer.SelfPlayer);
            // The one second's wait lets the study screen open before the caller reads it.
            m_Player.Run("click MainCanvasPanel/MainButtons/Job", "wait 1");
            return LifePlayer.SelfPlayer;
        }

        /// <summary>Taps the button whose text is label among those whose path starts with prefix.</summary>
        private void Tap(string prefix, string label)
        {
            // First throws when no line matches, so a missing label fails the test here. Example:
            // with label Foo the line "X/Btn(Clone)#2 [Button] Foo" matches by its ending "] Foo".
            var line = m_Player.Screen().First(l => l.StartsWith(prefix) && l.EndsWith("] " + label));
            // The path is what comes before " [", so that example clicks "X/Btn(Clone)#2".
            Click(line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)));
        }

        /// <summary>Closes what else the year brought in front until the screen shows text.</summary>
        private void CloseUntil(string text)
        {
            // At most five closes; each must answer ok, so a screen with nothing to close fails at
            // the click rather than looping.
            for (int i = 0; i < 5 && !Screen().Contains(text); i++)
            {
                Click("Dialog/Close");
            }
            // Reached after five closes as well, so text that never showed fails here.
            Assert.Contains(text, Screen());
        }

        /// <summary>
        /// The lines are joined so one Contains can look for a part of any line, path or text
        /// alike.
        /// </summary>
        private string Screen() => string.Join("\n", m_Player.Screen());

        /// <summary>The path of the dialog option labelled label.</summary>
        private string Option(string label)
        {
            // What else the year brought may stand in front of the dialog: it is closed first.
            for (int i = 0; i < 5 && !m_Player.Screen().Any(l => l.StartsWith("Dialog/Options/") && l.EndsWith("] " + label)) && Screen().Contains("Dialog/Close "); i++)
            {
                Click("Dialog/Close");
            }
            // First throws if the option never showed after the closes.
            var line = m_Player.Screen().First(l => l.StartsWith("Dialog/Options/") && l.EndsWith("] " + label));
            // Cut at the first space, so "Dialog/Options/Option1 [Button] x" gives
            // "Dialog/Options/Option1"; dialog option paths are taken to hold no space.
            return line.Substring(0, line.IndexOf(' '));
        }

        /// <summary>
        /// Any other answer, such as not interactable or inactive, fails the test; to check that a
        /// click is refused, the tests call m_Player.Click directly and look at its answer.
        /// </summary>
        private void Click(string path) => Assert.Equal("ok", m_Player.Click(path));

        /// <summary>Answers the question up on the screen rightly or wrongly, then confirms.</summary>
        private void Answer(bool right)
        {
            // The question text is taken after "] " on Dialog/Text0 and must equal a
            // StudyQuestions entry's Content exactly.
            var database = DatabaseSet.GetDatabase<QuestionDatabase>();
            string content = m_Player.Screen().First(l => l.StartsWith("Dialog/Text0")).Split("] ")[1];
            var question = database.StudyQuestions.First(q => q.Content == content);
            // Before an option is chosen the confirm button refuses, which is checked on the way.
            Assert.Contains("not interactable", m_Player.Click(Option(Constant.OK)));
            // Answer[0] is taken as the right choice and Answer[1] as a wrong one.
            Click(Option(right ? question.Answer[0] : question.Answer[1]));
            Click(Option(Constant.OK));
        }

        /// <summary>
        /// The confirm label the dialogs use; every test confirms with it.
        /// </summary>
        private static class Constant
        {
            public const string OK = "确定";
        }

        [Fact]
        public void AStudyCardIsDoneByAnsweringItsQuestionAndItsResultIsKept()
        {
            // At 8 the life is in the third primary year, and the grade label on the student card
            // says so.
            var self = StartAtSchool(8);
            Assert.Equal(EnumGrade.Primary3, self.CurrentGrade);
            Assert.Contains(Panel + "StudentCard/GradeArea/GradeLabel [Text] 小学三年级", Screen());

            // Book1 is tapped and answered; which card it holds is read from the year's loaded
            // card data.
            Click(Panel + "Desk/TwoBooks/Book1");
            // The year's cards are kept as trigger user data under this key; the test takes
            // Things[0] as the card behind Book1.
            var data = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
            var thing = DatabaseSet.GetDatabase<UniversityDatabase>().GetStudyThingById(data.Things[0]);
            // The first success result names a LifePlayer property, read by reflection as an
            // IntField so its value can be compared after the answer.
            var field = self.GetType().GetProperty(thing.SuccessResults[0].Property).GetValue(self) as IntField;
            int before = field.Value;
            Answer(true);
            Assert.Contains("取得了成功", Screen());
            Click(Option(Constant.OK));
            // The success raised that property above its value before the answer.
            Assert.True(field.Value > before);
            // One card a year: the other card can't be taken.
            Assert.Contains("not interactable", m_Player.Click(Panel + "Desk/TwoBooks/Book2"));

            // The card's result comes back with the life.
            App.Make<IRepository>().Flush();
            // The life is reloaded from the persistent data path, not from m_SaveDir; InitSystems
            // must have finished after the short wait.
            m_Player = GamePlayer.Start(UnityEngine.Application.persistentDataPath, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            var saved = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
            // ChooseIndex 0 is the first card, and Result true is the success kept through the
            // reload.
            Assert.Equal(0, saved.ChooseIndex);
            Assert.True(saved.Result);
        }

        [Fact]
        public void AWrongAnswerFailsTheCardAndAnAdRefreshOffersNewCardsOnce()
        {
            StartAtSchool(8);
            // Book2 is answered wrongly, so the card's Result is stored false.
            Click(Panel + "Desk/TwoBooks/Book2");
            Answer(false);
            Assert.Contains("可惜没能成功", Screen());
            Click(Option(Constant.OK));
            Assert.False(((LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded")).Result);

            // The ad button, confirmed, draws new cards.
            Click(Panel + "Desk/AdBtn");
            Click(Option(Constant.OK));
            var data = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
            // After the refresh, -1 means no card is chosen yet, two new cards lie on the desk,
            // and the behaviour flag records that the ad was used.
            Assert.Equal(-1, data.ChooseIndex);
            Assert.Equal(2, data.Things.Count);
            Assert.True(Life.CurrentLife.IsBehaviorTriggered("YearGetArtClasssItemLookAd"));
            Click(Panel + "Desk/TwoBooks/Book1");
            Answer(true);
            Click(Option(Constant.OK));
            // The refresh was used: the ad button stays hidden.
            Assert.StartsWith("inactive", m_Player.Click(Panel + "Desk/AdBtn"));
        }

        [Fact]
        public void AClassActivityRaisesItsScoreOnceAYearWithOneAdRetry()
        {
            var self = StartAtSchool(8);
            const string window = Panel + "ClassActivityWindow/ClassActivityWindowRoot/";
            // Two rounds: the first is the free activity, the second follows the retry that is
            // offered once and confirmed with OK.
            for (int round = 0; round < 2; round++)
            {
                int math = self.Mathematics.Value;
                Click(Panel + "BtnArea/ClassActivity");
                // Confirm refuses until a subject is chosen.
                Assert.Contains("not interactable", m_Player.Click(window + "ClassActivityConfirm"));
                Click(window + "MidRoot/midBg/MathSubject");
                Click(window + "ClassActivityConfirm");
                // The gain is random; any rise from 3 to 8 passes.
                Assert.InRange(self.Mathematics.Value - math, 3, 8);
                Click(Panel + "BtnArea/ClassActivity");
                // The retry offer comes only after the first round; after the second the same tap
                // brings the yearly refusal checked below.
                if (round == 0)
                {
                    Assert.Contains("要再次参与班级活动吗？", Screen());
                    Click(Option(Constant.OK));
                }
            }
            // A third tap in one year is refused.
            Assert.Contains("今年已经参加过", Screen());
        }

        [Fact]
        public void TheHonoursShowWhatTheScoresEarnAndQuittingIsTalkedOut()
        {
            var self = StartAtSchool(8);
            // With no scores raised, the honours dialog says that none were earned this year.
            Click(Panel + "BtnArea/HonorThisyear");
            Assert.Contains("你今年还没有获得荣誉。", Screen());
            Click("Dialog/Close");

            // With all five scores at 95 three honours are earned; at 80 in Physical the first
            // drops out while the two subject stars stay, so only the first depends on Physical
            // here.
            self.Chinese.Value = self.Mathematics.Value = self.English.Value = self.Science.Value = self.Physical.Value = 95;
            Assert.Equal(new[] { "三好学生", "数学之星", "语文之星" }, self.GetStudyRewardsThisYear().Select(r => r.Name));
            self.Physical.Value = 80;
            Assert.Equal(new[] { "数学之星", "语文之星" }, self.GetStudyRewardsThisYear().Select(r => r.Name));
            Click(Panel + "BtnArea/HonorThisyear");
            // The panel's total counts the two honours the list just held.
            Assert.Contains("ShowHonorPanel/Root/AllRewardContent [Text] 今年共获得二项荣誉", Screen());
            Click("ShowHonorPanel/Root/YearRewardConfirm");

            // Quitting is talked out in a dialog titled by the school stage, in which the father
            // speaks under his appellation.
            Click(Panel + "BtnArea/QuitSchool");
            Assert.Contains("Dialog/Title [Text] 小学", Screen());
            Assert.Contains(self.Father.GetAppellationName(), Screen());
        }

        [Fact]
        public void AUniversityStudentTakesACourseOrACampusEvent()
        {
            var self = StartAtSchool(8, me =>
            {
                // The first university and its first major are entered with full pay, fee 0.
                var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection[0];
                me.SchoolHistory.Add(new SchoolRecord());
                me.SchoolHistory.Add(new SchoolRecord());
                // Two blank records are added first; with the primary record and the university's
                // own record the history counts the four checked below.
                me.EnterUniversity(university, university.SchoolMajors[0], EnumUniversityFeePayway.FULLPAY, 0, true, false);
            });
            // A university student's activity button carries the university label, and its window
            // sits under UniversityActivityWindow.
            Assert.Equal(4, self.SchoolHistory.Count);
            Assert.Contains(Panel + "BtnArea/ClassActivity [Button] 大学活动", Screen());
            const string window = Panel + "UniversityActivityWindow/UniversityActivityWindowRoot/";

            int major = self.ProfessionalCourses.Value;
            Click(Panel + "BtnArea/ClassActivity");
            Click(window + "midBg/MajorSubject");
            Click(window + "UniversityActivityConfirm");
            Assert.InRange(self.ProfessionalCourses.Value - major, 3, 8);

            // The second tap offers the retry, confirmed with OK; the third opens the window again
            // for a campus event.
            Click(Panel + "BtnArea/ClassActivity");
            Click(Option(Constant.OK));
            Click(Panel + "BtnArea/ClassActivity");
            // The campus event is drawn, so its name is read before the click and then found in
            // the activity collection.
            string eventName = m_Player.Screen().First(l => l.StartsWith(window + "Otherroot/OtherSubject")).Split("] ")[1];
            Click(window + "Otherroot/OtherSubject");
            Click(window + "UniversityActivityConfirm");
            Assert.Contains("Dialog/Title [Text] 其他活动", Screen());
            // The event dialog is titled for other activities, and the drawn name is one of the
            // collection's.
            Assert.Contains(DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesActivityCollection, a => a.Name == eventName);
        }

        [Fact]
        public void JoiningAnArtClassMakesAnArtStudentAndTheParentPays()
        {
            // The year after the middle exam the parents may offer the art path (a chance drawn each time).
            m_Player = PlayerSteps.EnterNewLife(15);
            var self = LifePlayer.SelfPlayer;
            // The art offer is a chance, so the event is raised up to 40 times with a short wait
            // each; other dialogs are closed, the offer is left standing.
            for (int i = 0; i < 40 && !Screen().Contains("Dialog/Title [Text] 另一条路"); i++)
            {
                App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.AnotherWayBecomeArt, 0);
                m_Player.Wait(0.1f);
                // Other dialogs are closed, and the art offer is not.
                if (Screen().Contains("Dialog/Close") && !Screen().Contains("另一条路"))
                {
                    Click("Dialog/Close");
                }
            }
            // Accepting opens the training panel after a second.
            Click(Option("我愿意"));
            m_Player.Wait(1);
            const string root = "ArtTrainPanel/TrainWindowRoot/";
            Click(root + "ConfirmTrain");
            // Confirming with nothing chosen is refused with a prompt.
            Assert.Contains("请选择一个项目。", Screen());
            Click("Dialog/Close");

            long money = self.Mother.Money.Value;
            // The second train item is dance; the total shows one item at 9000.
            Click(root + "TrainWindowScroll/Viewport/Content/TrainItem(Clone)#2");
            Assert.Contains(root + "TotalDesc [Text] 已选1项，共9000元", Screen());
            Click(root + "ConfirmTrain");
            Assert.False(CoreHotFix.UI.Has<ArtTrainPanel>());
            Assert.Equal(ArtType.Dance, self.ArtType);
            Assert.Equal(ArtType.Dance, self.JoinArtTrainType);
            Assert.InRange(self.DanceAbility.Value, 5, 10);
            // Choosing dance makes both art types Dance, puts its ability in 5 to 10, and takes
            // the 9000 from the mother's money.
            Assert.Equal(money - 9000, self.Mother.Money.Value);
        }

        /// <summary>A singing student of 16 goes into the next year: its music exam is taken up, and the exam schools are offered.</summary>
        private LifePlayer ToTheExamSchoolChoice()
        {
            m_Player = PlayerSteps.EnterNewLife(16);
            var self = LifePlayer.SelfPlayer;
            // At 16 the art is set to singing directly; NextYear then brings the music exam's
            // prompt behind whatever else the year brought.
            self.ChooseArt(self, ArtType.Sing);
            Click("MainCanvasPanel/MainButtons/NextYear");
            // Accepting the prompt opens the exam school choice after a second.
            CloseUntil("Dialog/Text0 [Text] 即将开始音乐考试");
            Click(Option("准备好了"));
            m_Player.Wait(1);
            return self;
        }

        [Fact]
        public void AnArtStudentChoosesTheExamSchoolAndSingsTheExamToItsEnd()
        {
            var self = ToTheExamSchoolChoice();
            const string content = "SelectSchoolPanel/Root/Scroll/Viewport/Content/";
            // A school not offered for this exam is absent from the lists.
            Assert.DoesNotContain("东海理工大学", Screen());
            Click(content + "KeySchoolScroll/KeyUniversity(Clone)");
            // Cancelling the key school leaves no school chosen.
            Click(Option("取消"));
            Assert.Null(self.ArtSchoolGuid);
            Click(content + "OrdinarySchoolScroll/OrdinaryUniversity(Clone)");
            Click(Option(Constant.OK));
            // The ordinary school, confirmed, is stored by its guid.
            Assert.Equal("uni-central-normal", self.ArtSchoolGuid);
            Assert.Contains("LifeMiddleExamTip/Content [Text] 声乐考试即将开始", Screen());
            Assert.False(CoreHotFix.UI.Has<SingTestPanel>());
            // The sing panel opens only after Ready and a second's wait.
            Click("LifeMiddleExamTip/Ready");
            m_Player.Wait(1);
            Assert.True(CoreHotFix.UI.Has<SingTestPanel>());

            // The song runs to its end: the exam scores the singing, and the player is back on the main screen.
            self.SingAbility.Value = 60;
            // Ability is set while the song plays; thirty seconds later the panel has closed, the
            // exam has scored 60, the ability set, and NextYear is back.
            m_Player.Wait(30);
            Assert.False(CoreHotFix.UI.Has<SingTestPanel>());
            Assert.Equal(60, self.ArtExamSroce);
            Assert.Contains("MainCanvasPanel/MainButtons/NextYear [Button]", Screen());
        }

        [Fact]
        public void AnArtStudentMayCloseTheSchoolChoice()
        {
            var self = ToTheExamSchoolChoice();
            // Closing the choice closes the panel and leaves no school chosen.
            Click("SelectSchoolPanel/Root/Close");
            Assert.False(CoreHotFix.UI.Has<SelectSchoolPanel>());
            Assert.Null(self.ArtSchoolGuid);
        }

        [Fact]
        public void TheMiddleExamComesWithItsYearAndEveryQuestionIsSettledByARisingAnswer()
        {
            m_Player = PlayerSteps.EnterNewLife(13);
            var self = LifePlayer.SelfPlayer;
            // At 13, one NextYear makes the third middle year and brings the exam's prompt.
            Click("MainCanvasPanel/MainButtons/NextYear");
            Assert.Equal(EnumGrade.Middle3, self.CurrentGrade);
            CloseUntil("中考就要开始了");
            Click(Option("准备好了"));
            m_Player.Wait(1);
            const string game = "MiddleExamPanel/Game/TopRoot/QuestinRoot/";
            // Four subjects with two questions each; after each subject a dialog offers Option0 to
            // go on.
            foreach (var subject in new[] { "语文", "数学", "英语", "综合" })
            {
                for (int i = 1; i <= 2; i++)
                {
                    // Each question's title is the subject and its number, so the second math
                    // question reads "数学 第2题".
                    Assert.Equal(subject + " 第" + i + "题", m_Player.Shown(game + "MidTip/MidTitle"));
                    // The first answer to rise to the top line answers the question.
                    Click(game + "MidTip/ConfirmQuestion");
                    // Four seconds let the risen answer settle the question before the next title
                    // is read.
                    m_Player.Wait(4);
                }
                // What else the year brought may cover the subject's end dialog, so it is closed
                // first.
                CloseUntil("Dialog/Options/Option0");
                Click("Dialog/Options/Option0");
            }
            CloseUntil("Dialog/Title [Text] 成绩公布");
            var scores = self.SchoolHistory.Last().Scores;
            // Five scores are kept though four subjects are played; the total shown is the sum of
            // all five.
            Assert.Equal(5, scores.Count);
            Assert.Contains("Dialog/ExamTotal [Text] 总分：" + scores.Sum(), Screen());
            Click("Dialog/Close");
            Assert.False(CoreHotFix.UI.Has<MiddleExamPanel>());
            // The exam's end raises the choice to become an art student.
            Assert.True(Life.CurrentLife.IsBehaviorTriggered(SecondLife.Definition.ConstantVariable.Constant.LocStr.ChooseToBeArtStudent));
        }

        [Fact]
        public void TheHighExamIsAnsweredPaperByPaperAndItsScoreBuysAUniversityPlace()
        {
            // The cash covers the full university fee paid at the end.
            m_Player = PlayerSteps.EnterNewLife(16, cash: 100000);
            var self = LifePlayer.SelfPlayer;
            // Four subjects at 100 give 150 a paper by CalHighExamScore(100, 100), 600 in all,
            // checked below.
            self.Chinese.Value = self.Mathematics.Value = self.English.Value = self.Science.Value = 100;
            Click("MainCanvasPanel/MainButtons/NextYear");
            // What else the year brought stays behind the exam and would stand in front of its end: it is closed first.
            m_Player.CloseDialogs();
            const string start = "StartExamFakePanel(Clone)/Root/ButtonArea/";
            // Start is refused until the read toggle is ticked.
            Assert.Contains("not interactable", m_Player.Click(start + "Button"));
            Click(start + "CheckRead/toggle");
            Click(start + "Button");
            var database = DatabaseSet.GetDatabase<QuestionDatabase>();
            // Four papers of two questions, each answered with its Answer[0]; the answer is tapped
            // by its label among the question's buttons.
            for (int paper = 0; paper < 4; paper++)
            {
                foreach (var item in new[] { "SingleSelectQuestion(Clone)/", "SingleSelectQuestion(Clone)#2/" })
                {
                    string question = "ExamFakePanel(Clone)/Root/QuestionArea/" + item;
                    string content = m_Player.Shown(question + "QuestionContent");
                    Tap(question + "SingeSelectButton(Clone)", database.HighExamQuestions.First(q => q.Content == content).Answer[0]);
                }
                // Answered in full before its clock runs out, the paper is handed in.
                Click("ExamFakePanel(Clone)/Root/ButtonArea/Button");
            }
            // The end dialog may or may not be up, so it is confirmed only if shown.
            if (m_Player.Shown("Dialog/Title") == "考试结束")
            {
                Click(Option(Constant.OK));
            }
            // Four papers of 150 each sum to 600.
            Assert.Equal(600, self.HighScoreSum);
            CloseUntil("Dialog/ExamTotal [Text] 总分：600");
            Click(Option("填报志愿"));
            // At 600 the top scorer dialog may come in front of the application panel.
            if (Screen().Contains("高考状元"))
            {
                Click("Dialog/Close");
            }

            const string panel = "StudentVoluntaryPanel/mainBg/";
            Assert.Equal("总分：600", m_Player.Shown(panel + "Grades/TotalScore"));
            // The major choice is refused until a school is chosen.
            Assert.Contains("not interactable", m_Player.Click(panel + "Procedure/MajorChoose"));
            Click(panel + "Procedure/Chooose");
            // School, major and pay way are tapped in order, each by its label.
            Tap(panel + "SelectSchool/Root/Scroll/", "中原师范学院");
            Tap(panel + "SelectMajor/Root/ChooseMajor/Scroll/", "汉语言文学");
            Click(panel + "Procedure/ChoosePayWay");
            long money = self.Money.Value;
            Tap(panel + "SelectPayway/Root/Scroll/", "全额支付");
            Click(Option(Constant.OK));
            // Full pay enters the first university year at the chosen school and lowers the life's
            // own money.
            Assert.Equal(EnumGrade.University1, self.CurrentGrade);
            Assert.Equal("中原师范学院", self.LifeUniversity.Name);
            Assert.True(money > self.Money.Value);
            Assert.Contains("MainCanvasPanel/MainButtons/NextYear [Button]", Screen());
        }

        [Fact]
        public void TheDrivingSchoolTakesTheFeeThenTheTheoryThenTheRoadTest()
        {
            // The town is one whose city offers the driving test; the life starts with 5000.
            m_Player = PlayerSteps.EnterNewLife(18, cash: 5000, town: p => p.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.DrivingTest));
            var self = LifePlayer.SelfPlayer;
            m_Player.GoTo("驾校");
            const string buttons = "GeneralActivityUIForm#2/Root/Scroll/Viewport/Content/";
            // The second button, the theory test, is refused before enrolment.
            Assert.Contains("not interactable", m_Player.Click(buttons + "GenericButton(Clone)#2"));
            Tap(buttons, "报名");
            Click(Option("是"));
            // With 5000 the fee can't be paid.
            Assert.Contains("你的钱不够支付驾考费用。", Screen());
            Click("Dialog/Close");
            self.MoneyModifyEvent(10000);
            Tap(buttons, "报名");
            Click(Option("是"));
            // 5000 plus the 10000 given, less the fee, leaves 5000, so the fee is 10000.
            Assert.Equal(5000, self.Money.Value);
            Click("Dialog/Close");

            Tap(buttons, "科目一");
            Click(Option("准备好了"));
            var database = DatabaseSet.GetDatabase<QuestionDatabase>();
            // Five theory questions: the first answered with Answer[1], the other four with
            // Answer[0], giving four right.
            for (int i = 0; i < 5; i++)
            {
                string content = m_Player.Shown("Dialog/Text2");
                // Each question's text is read from Dialog/Text2 and matched exactly in
                // DriveTheoryQuestions.
                Click(Option(database.DriveTheoryQuestions.First(q => q.Content == content).Answer[i == 0 ? 1 : 0]));
            }
            Assert.Contains("五道题中你答对了4道，恭喜你通过了考试！", Screen());
            Click("Dialog/Close");
            // Four right passes the theory, and CheckDriveTest then answers true.
            Assert.True(self.CheckDriveTest());

            // The road test: the engine starts, and switching it off again fails the test (the wheel and the pedals
            // want a held press, which the player has not).
            Tap(buttons, "路考");
            Click(Option("我知道了，开始考试"));
            // The first press starts the engine; the second, after three seconds, switches it off.
            Click("DriveTestPanel/GameView/EngineBoard/StartEngine");
            m_Player.Wait(3);
            Click("DriveTestPanel/GameView/EngineBoard/StartEngine");
            m_Player.Wait(3);
            // Switching the engine off fails the road test: no car licence, and the panel closes.
            Assert.Contains("违规关闭发动机", Screen());
            Assert.False(self.CheckHadCertificate(EnumCertificate.Car));
            Assert.False(CoreHotFix.UI.Has<DriveTestPanel>());
        }

        [Fact]
        public void ASchoolLifeGoesUpAYearAtATimeFromSixToTheEndOfHighSchool()
        {
            // StartLife(5) leaves no grade; the sixth year starts Primary1 with one school record.
            var self = StartLife(5);
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Equal(EnumGrade.Primary1, self.CurrentGrade);
            Assert.Single(self.SchoolHistory);
            // Six more years reach Middle1, whose record is the middle school.
            for (int i = 0; i < 6; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.Middle1, self.CurrentGrade);
            Assert.Equal(SchoolStage.MiddleSchool, self.SchoolHistory.Last().Stage);
            // Three more years reach High1, with a third record.
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.High1, self.CurrentGrade);
            Assert.Equal(3, self.SchoolHistory.Count);
            // Three more years end high school: no grade, and no honours that year.
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
            Assert.Empty(self.GetStudyRewardsThisYear());
        }

        /// <summary>What the driving school's play doesn't reach: a theory test of three right fails; a road test passed gives the licence.</summary>
        [Fact]
        public void TheTheoryFailsAtThreeRightAndAPassedRoadTestGivesTheLicence()
        {
            var self = StartLife(18);
            self.MoneyModifyEvent(20000);
            // Registering the drive certificate sets the tests going.
            LifePlayer.RegisterCertificate(self, self, EnumCertificate.Drive);
            // Three right fails the theory; four passes, as in the play test's four of five.
            Assert.False(LifePlayer.CertificateTest(self, EnumCertificate.Drive, 3));
            // After the failed try, CheckDriveTheoryTest still answers true.
            Assert.True(self.CheckDriveTheoryTest());
            Assert.True(LifePlayer.CertificateTest(self, EnumCertificate.Drive, 4));
            // A passed road test gives the car licence, and CheckDriveTest then answers false.
            LifePlayer.DriveTestFinish(self, true);
            Assert.True(self.CheckHadCertificate(EnumCertificate.Car));
            Assert.False(self.CheckDriveTest());
        }

        [Fact]
        public void TheExamsDrawTheirPapersScoreThemAndTheUniversityIsPaidAsChosen()
        {
            var self = StartLife(18);
            foreach (var subject in new[] { EnumSubject.Chinese, EnumSubject.Math, EnumSubject.English, EnumSubject.Science })
            {
                // Each high exam draw gives two distinct questions, and the middle draw for count
                // 2 gives two.
                Assert.Equal(2, DatabaseSet.GetHighExamQuestion(subject).Select(q => q.Content).Distinct().Count());
                Assert.Equal(2, DatabaseSet.GetMiddleExamQuestion(subject, 2).Count);
            }
            // CalHighExamScore(100, 100) gives the full paper of 150.
            Assert.Equal(150, AlgorithmHelper.CalHighExamScore(100, 100));
            // With the middle argument at 1 the middle exam scores 80, and at 5 it scores 100.
            Assert.Equal(80, AlgorithmHelper.CalMiddleExamScore(100, 1, 100));
            Assert.Equal(100, AlgorithmHelper.CalMiddleExamScore(100, 5, 100));

            // 140 in each of four papers shows no top scorer; 145 in each shows one after a short
            // wait.
            self.CalHighSchoolScores(140, 140, 140, 140);
            LifePlayer.ShowMidHighExamNumOne(self, false);
            Assert.DoesNotContain("状元", Screen());
            self.CalHighSchoolScores(145, 145, 145, 145);
            LifePlayer.ShowMidHighExamNumOne(self, false);
            m_Player.Wait(0.1f);
            Assert.Contains("高考状元", Screen());

            var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection[1];
            var major = university.SchoolMajors[0];
            // The family pays through the parent with the higher favorability; OrderByDescending
            // keeps the order on a tie, so the father pays then.
            var parent = new[] { self.Father, self.Mother }.OrderByDescending(p => p.Favorability.Value).First();
            long money = parent.Money.Value;
            // The fee is the annual price times the major's years.
            long fee = major.AnnualTuitionCost.GetMedicinePrice() * major.Years;
            self.EnterUniversity(university, major, EnumUniversityFeePayway.FULLPAYMetByFamily, fee, true, false);
            Assert.Equal(money - fee, parent.Money.Value);
            Assert.Equal(EnumGrade.University1, self.CurrentGrade);
            Assert.False(self.IsArtMajor);
            // After as many years as the major lasts, the grade ends at no grade.
            for (int i = 0; i < major.Years; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
        }

        [Fact]
        public void TheYearThatStartsPrimaryAndThenMiddleSchoolSaysSo()
        {
            // At 5, the next year starts primary school and its dialog tells it.
            m_Player = PlayerSteps.EnterNewLife(5);
            Assert.True(NextYearTells("你上小学了"));
            // Four more years reach the fifth primary year at 10.
            for (int i = 0; i < 4; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            // The sixth primary year at 11 tells no middle start; the year after, at 12, tells
            // primary's end together with the city's name.
            Assert.False(NextYearTells("读初一"));
            Assert.True(NextYearTells("你小学毕业了，升入" + LifePlayer.SelfPlayer.CurrentCityName));
        }

        /// <summary>Taps NextYear and closes what the year brought: whether one of its dialogs told the text.</summary>
        private bool NextYearTells(string text)
        {
            // NextYear is tapped and given three seconds to bring its dialogs.
            m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            bool told = false;
            // The loop runs while a close button is shown, one second after each close.
            while (m_Player.Shown("Dialog/Close") != null)
            {
                // told is or-ed, so text on any of the dialogs counts.
                told |= m_Player.Shows(text);
                m_Player.Run("click Dialog/Close", "wait 1");
            }
            return told;
        }

        [Fact]
        public void AYearThatBringsAnHonourPutsTheRedPointOnJobUntilItIsTapped()
        {
            var self = StartAtSchool(8);
            // The red point object under Job is found once and read each time.
            var red = CoreHotFix.UI.Get<MainCanvasPanel>().Transform.Find("MainButtons/Job/RedPoint").gameObject;
            // Returning to the main screen shows the red point off.
            Click(Panel + "Return");
            Assert.False(red.activeSelf);
            self.Chinese.Value = self.Mathematics.Value = self.English.Value = self.Science.Value = self.Physical.Value = 95;
            m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            // A year with every score at 95 earns an honour and lights the red point; tapping Job
            // turns it off again.
            Assert.True(red.activeSelf);
            m_Player.CloseDialogs();
            m_Player.Run("click MainCanvasPanel/MainButtons/Job");
            Assert.False(red.activeSelf);
        }

        /// <summary>The middle exam's answers rise as bubbles: the right one tapped in flight pops, and another rises to answer.</summary>
        [Fact]
        public void AMiddleExamBubbleIsTappedInFlight()
        {
            m_Player = PlayerSteps.EnterNewLife(13);
            Click("MainCanvasPanel/MainButtons/NextYear");
            CloseUntil("中考就要开始了");
            Click(Option("准备好了"));
            m_Player.Wait(1);
            const string question = "MiddleExamPanel/Game/TopRoot/QuestinRoot/";
            // The first question's right answer is looked up by its content.
            string content = m_Player.Shown(question + "QuestionContent");
            string right = DatabaseSet.GetDatabase<QuestionDatabase>().MiddleExamQuestions.First(q => q.Content == content).Answer[0];
            Click(question + "MidTip/ConfirmQuestion");
            // The right answer is tapped while it flies; it pops and leaves the screen.
            Tap("MiddleExamPanel/Game/FlyRoot/MiddleExamAnswerItem(Clone)", right);
            Assert.DoesNotContain(m_Player.Screen(), l => l.EndsWith("] " + right));
            m_Player.Wait(4);
            // Four seconds later another answer has risen and settled it, and the second Chinese
            // question shows.
            Assert.Equal("语文 第2题", m_Player.Shown(question + "MidTip/MidTitle"));
        }
    }
}
