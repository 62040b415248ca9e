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
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// School life: the study cards, the class and university activities, the honours and quitting on the study
    /// screen, joining an art class, choosing the art exam's school, and the rules under them (the school years, the
    /// honours, the driving licence).
    /// </summary>
    public class SchoolTests
    {
        private const string Panel = "StudyCareerPanel/";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        /// <summary>A new life grown to the age given, every year turned as the game turns it.</summary>
        private LifePlayer StartLife(int age)
        {
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            for (int i = 0; i < age; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            return LifePlayer.SelfPlayer;
        }

        private void OpenStudyCareer()
        {
            CoreHotFix.UI.Open<StudyCareerPanel>(OpenMode.TopSwitch, LifePlayer.SelfPlayer);
            m_Player.Wait(1);
        }

        private string Screen() => string.Join("\n", m_Player.Screen());

        /// <summary>The path of the dialog option labelled label.</summary>
        private string Option(string label)
        {
            var line = m_Player.Screen().First(l => l.StartsWith("Dialog/Options/") && l.EndsWith("] " + label));
            return line.Substring(0, line.IndexOf(' '));
        }

        private void Click(string path) => Assert.Equal("ok", m_Player.Click(path));

        /// <summary>Answers the question up on the screen rightly or wrongly, then confirms.</summary>
        private void Answer(bool right)
        {
            var database = DatabaseSet.GetDatabase<QuestionDatabase>();
            string content = m_Player.Screen().First(l => l.StartsWith("Dialog/Text0")).Split("] ")[1];
            var question = database.StudyQuestions.First(q => q.Content == content);
            Assert.Contains("not interactable", m_Player.Click(Option(Constant.OK)));
            Click(Option(right ? question.Answer[0] : question.Answer[1]));
            Click(Option(Constant.OK));
        }

        private static class Constant
        {
            public const string OK = "确定";
        }

        [Fact]
        public void AStudyCardIsDoneByAnsweringItsQuestionAndItsResultIsKept()
        {
            var self = StartLife(8);
            Assert.Equal(EnumGrade.Primary3, self.CurrentGrade);
            OpenStudyCareer();
            Assert.Contains(Panel + "StudentCard/GradeArea/GradeLabel [Text] 小学三年级", Screen());

            Click(Panel + "Desk/TwoBooks/Book1");
            var data = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
            var thing = DatabaseSet.GetDatabase<UniversityDatabase>().GetStudyThingById(data.Things[0]);
            var field = self.GetType().GetProperty(thing.SuccessResults[0].Property).GetValue(self) as IntField;
            int before = field.Value;
            Answer(true);
            Assert.Contains("取得了成功", Screen());
            Click(Option(Constant.OK));
            Assert.True(field.Value > before);
            // One card a year: the other card can't be taken.
            Assert.Contains("not interactable", m_Player.Click(Panel + "Desk/TwoBooks/Book2"));

            // The card's result comes back with the life.
            App.Make<IRepository>().Flush();
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            var saved = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
            Assert.Equal(0, saved.ChooseIndex);
            Assert.True(saved.Result);
        }

        [Fact]
        public void AWrongAnswerFailsTheCardAndAnAdRefreshOffersNewCardsOnce()
        {
            StartLife(8);
            OpenStudyCareer();
            Click(Panel + "Desk/TwoBooks/Book2");
            Answer(false);
            Assert.Contains("可惜没能成功", Screen());
            Click(Option(Constant.OK));
            Assert.False(((LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded")).Result);

            Click(Panel + "Desk/AdBtn");
            Click(Option(Constant.OK));
            var data = (LocalStudyThingData)Life.CurrentLife.GetTriggerBehaviorUserData("StudyCanDoThingsLoaded");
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
            var self = StartLife(8);
            OpenStudyCareer();
            const string window = Panel + "ClassActivityWindow/ClassActivityWindowRoot/";
            for (int round = 0; round < 2; round++)
            {
                int math = self.Mathematics.Value;
                Click(Panel + "BtnArea/ClassActivity");
                Assert.Contains("not interactable", m_Player.Click(window + "ClassActivityConfirm"));
                Click(window + "MidRoot/midBg/MathSubject");
                Click(window + "ClassActivityConfirm");
                Assert.InRange(self.Mathematics.Value - math, 3, 8);
                Click(Panel + "BtnArea/ClassActivity");
                if (round == 0)
                {
                    Assert.Contains("要再次参与班级活动吗？", Screen());
                    Click(Option(Constant.OK));
                }
            }
            Assert.Contains("今年已经参加过", Screen());
        }

        [Fact]
        public void TheHonoursShowWhatTheScoresEarnAndQuittingIsTalkedOut()
        {
            var self = StartLife(8);
            OpenStudyCareer();
            Click(Panel + "BtnArea/HonorThisyear");
            Assert.Contains("你今年还没有获得荣誉。", Screen());
            Click("Dialog/Close");

            self.Chinese.Value = self.Mathematics.Value = self.English.Value = self.Science.Value = self.Physical.Value = 95;
            Assert.Equal(new[] { "三好学生", "数学之星", "语文之星" }, self.GetStudyRewardsThisYear().Select(r => r.Name));
            self.Physical.Value = 80;
            Assert.Equal(new[] { "数学之星", "语文之星" }, self.GetStudyRewardsThisYear().Select(r => r.Name));
            Click(Panel + "BtnArea/HonorThisyear");
            Assert.Contains("ShowHonorPanel/Root/AllRewardContent [Text] 今年共获得二项荣誉", Screen());
            Click("ShowHonorPanel/Root/YearRewardConfirm");

            Click(Panel + "BtnArea/QuitSchool");
            Assert.Contains("Dialog/Title [Text] 小学", Screen());
            Assert.Contains(self.Father.GetAppellationName(), Screen());
        }

        [Fact]
        public void AUniversityStudentTakesACourseOrACampusEvent()
        {
            var self = StartLife(8);
            var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection[0];
            self.SchoolHistory.Add(new SchoolRecord());
            self.SchoolHistory.Add(new SchoolRecord());
            self.EnterUniversity(university, university.SchoolMajors[0], EnumUniversityFeePayway.FULLPAY, 0, true, false);
            Assert.Equal(4, self.SchoolHistory.Count);
            OpenStudyCareer();
            Assert.Contains(Panel + "BtnArea/ClassActivity [Button] 大学活动", Screen());
            const string window = Panel + "UniversityActivityWindow/UniversityActivityWindowRoot/";

            int major = self.ProfessionalCourses.Value;
            Click(Panel + "BtnArea/ClassActivity");
            Click(window + "midBg/MajorSubject");
            Click(window + "UniversityActivityConfirm");
            Assert.InRange(self.ProfessionalCourses.Value - major, 3, 8);

            Click(Panel + "BtnArea/ClassActivity");
            Click(Option(Constant.OK));
            Click(Panel + "BtnArea/ClassActivity");
            string eventName = m_Player.Screen().First(l => l.StartsWith(window + "Otherroot/OtherSubject")).Split("] ")[1];
            Click(window + "Otherroot/OtherSubject");
            Click(window + "UniversityActivityConfirm");
            Assert.Contains("Dialog/Title [Text] 其他活动", Screen());
            Assert.Contains(DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesActivityCollection, a => a.Name == eventName);
        }

        [Fact]
        public void JoiningAnArtClassMakesAnArtStudentAndTheParentPays()
        {
            var self = StartLife(15);
            CoreHotFix.UI.Open<ArtTrainPanel>(OpenMode.Cover, Life.CurrentLife.GetArtAvailableTrainings(self.JoinArtTrainType));
            m_Player.Wait(1);
            const string root = "ArtTrainPanel/TrainWindowRoot/";
            Click(root + "ConfirmTrain");
            Assert.Contains("请选择一个项目。", Screen());
            Click("Dialog/Close");

            long money = self.Mother.Money.Value;
            Click(root + "TrainWindowScroll/Viewport/Content/TrainItem(Clone)#2");
            Assert.Contains(root + "TotalDesc [Text] 已选1项，共9000元", Screen());
            Click(root + "ConfirmTrain");
            Assert.False(CoreHotFix.UI.Has<ArtTrainPanel>());
            Assert.Equal(ArtType.Dance, self.ArtType);
            Assert.Equal(ArtType.Dance, self.JoinArtTrainType);
            Assert.InRange(self.DanceAbility.Value, 5, 10);
            Assert.Equal(money - 9000, self.Mother.Money.Value);
        }

        [Fact]
        public void AnArtStudentChoosesTheExamSchoolAndGoesToTheExam()
        {
            var self = StartLife(17);
            self.ChooseArt(self, ArtType.Sing);
            CoreHotFix.UI.Open<SelectSchoolPanel>(OpenMode.TopSwitch);
            m_Player.Wait(1);
            const string content = "SelectSchoolPanel/Root/Scroll/Viewport/Content/";
            Assert.DoesNotContain("东海理工大学", Screen());
            Click(content + "KeySchoolScroll/KeyUniversity(Clone)");
            Click(Option("取消"));
            Assert.Null(self.ArtSchoolGuid);
            Click(content + "OrdinarySchoolScroll/OrdinaryUniversity(Clone)");
            Click(Option(Constant.OK));
            Assert.Equal("uni-central-normal", self.ArtSchoolGuid);
            Assert.Contains("LifeMiddleExamTip/Content [Text] 声乐考试即将开始", Screen());
            Assert.False(CoreHotFix.UI.Has<SingTestPanel>());
            Click("LifeMiddleExamTip/Ready");
            m_Player.Wait(1);
            Assert.True(CoreHotFix.UI.Has<SingTestPanel>());
        }

        [Fact]
        public void ASchoolLifeGoesUpAYearAtATimeFromSixToTheEndOfHighSchool()
        {
            var self = StartLife(5);
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Equal(EnumGrade.Primary1, self.CurrentGrade);
            Assert.Single(self.SchoolHistory);
            for (int i = 0; i < 6; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.Middle1, self.CurrentGrade);
            Assert.Equal(SchoolStage.MiddleSchool, self.SchoolHistory.Last().Stage);
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.High1, self.CurrentGrade);
            Assert.Equal(3, self.SchoolHistory.Count);
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
            Assert.Empty(self.GetStudyRewardsThisYear());
        }

        [Fact]
        public void TheDrivingLicenceTakesTheFeeTheTheoryAndTheRoadTestInTurn()
        {
            var self = StartLife(18);
            self.MoneyModifyEvent(20000);
            Assert.False(self.CheckDriveTheoryTest());
            LifePlayer.RegisterCertificate(self, self, EnumCertificate.Drive);
            Assert.Equal(10000, self.Money.Value);
            Assert.True(self.HadRegisterDriveTest);
            Assert.False(self.CheckDriveTest());

            Assert.False(LifePlayer.CertificateTest(self, EnumCertificate.Drive, 3));
            Assert.True(self.CheckDriveTheoryTest());
            Assert.True(LifePlayer.CertificateTest(self, EnumCertificate.Drive, 4));
            Assert.False(self.CheckDriveTheoryTest());
            Assert.True(self.CheckDriveTest());

            LifePlayer.DriveTestFinish(self, false);
            Assert.False(self.CheckHadCertificate(EnumCertificate.Car));
            LifePlayer.DriveTestFinish(self, true);
            Assert.True(self.CheckHadCertificate(EnumCertificate.Car));
            Assert.False(self.CheckDriveTest());
            Assert.Equal(5, DatabaseSet.GetDatabase<QuestionDatabase>().GetDriveTheoryQuestions().Distinct().Count());
        }

        [Fact]
        public void TheExamsDrawTheirPapersScoreThemAndTheUniversityIsPaidAsChosen()
        {
            var self = StartLife(18);
            foreach (var subject in new[] { EnumSubject.Chinese, EnumSubject.Math, EnumSubject.English, EnumSubject.Science })
            {
                Assert.Equal(2, DatabaseSet.GetHighExamQuestion(subject).Select(q => q.Content).Distinct().Count());
                Assert.Equal(2, DatabaseSet.GetMiddleExamQuestion(subject, 2).Count);
            }
            Assert.Equal(150, AlgorithmHelper.CalHighExamScore(100, 100));
            Assert.Equal(80, AlgorithmHelper.CalMiddleExamScore(100, 1, 100));
            Assert.Equal(100, AlgorithmHelper.CalMiddleExamScore(100, 5, 100));

            self.CalHighSchoolScores(140, 140, 140, 140);
            Assert.Equal(560, self.HighScoreSum);
            LifePlayer.ShowMidHighExamNumOne(self, false);
            Assert.DoesNotContain("状元", Screen());
            self.CalHighSchoolScores(145, 145, 145, 145);
            LifePlayer.ShowMidHighExamNumOne(self, false);
            m_Player.Wait(0.1f);
            Assert.Contains("高考状元", Screen());

            var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection[1];
            var major = university.SchoolMajors[0];
            var parent = new[] { self.Father, self.Mother }.OrderByDescending(p => p.Favorability.Value).First();
            long money = parent.Money.Value;
            long fee = major.AnnualTuitionCost.GetMedicinePrice() * major.Years;
            self.EnterUniversity(university, major, EnumUniversityFeePayway.FULLPAYMetByFamily, fee, true, false);
            Assert.Equal(money - fee, parent.Money.Value);
            Assert.Equal(EnumGrade.University1, self.CurrentGrade);
            Assert.False(self.IsArtMajor);
            for (int i = 0; i < major.Years; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(EnumGrade.NoGrade, self.CurrentGrade);
        }
    }
}
