using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色：学业
    /// The school life of a player: the schools gone to (SchoolHistory, one for each stage), the school year, the
    /// subject scores and the university courses, the art the player trains in, the exam scores, and the licences.
    /// A child starts primary school at 6; each turn of the year moves a student on a school year, to the next school
    /// after the last year of one, and out of school after university.
    /// </summary>
    public partial class LifePlayer
    {
        /// <summary>The age a child starts primary school at.</summary>
        private const int SchoolStartAge = 6;

        /// <summary>The upper bound of a score or an ability.</summary>
        private const int ScoreMax = 100;

        /// <summary>What registering at the driving school costs.</summary>
        public const long DriveRegisterFee = 10000;

        /// <summary>The right answers of the five theory questions that pass the driving theory test.</summary>
        public const int DriveTheoryPassCount = 4;

        /// <summary>The most a middle exam (five subjects of 100) and a high exam (four papers of 150) can score, and the share of it that makes the first.</summary>
        private const int MiddleExamMaxScore = 500;

        private const int HighExamMaxScore = 600;

        private const double NumOneShare = 0.95;

        /// <summary>How much a school of each tier weighs its important study cards (ImportantRate).</summary>
        private const int OrdinaryImportantRate = 30;

        private const int KeyImportantRate = 60;

        /// <summary>Where the player is on the way to each licence.</summary>
        [JsonProperty]
        private Dictionary<EnumCertificate, EnumCertificateState> m_Certificates = new Dictionary<EnumCertificate, EnumCertificateState>();

        /// <summary>The schools the player went to, the present one last.</summary>
        [JsonProperty]
        public List<SchoolRecord> SchoolHistory { get; private set; } = new List<SchoolRecord>();

        /// <summary>The school year; NoGrade out of school.</summary>
        [JsonProperty]
        public EnumGrade CurrentGrade { get; private set; }

        [JsonProperty]
        public IntField Chinese { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField Mathematics { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField English { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>Science at primary school, the combined subject (综合) after it.</summary>
        [JsonProperty]
        public IntField Science { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>PE (体育).</summary>
        [JsonProperty]
        public IntField Physical { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>The university's major courses, electives and general courses.</summary>
        [JsonProperty]
        public IntField ProfessionalCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField ElectiveCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField GeneralCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField SingAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField DanceAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField ActAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>How much the school weighs the important study cards: the chance, in percent, that a card is one.</summary>
        [JsonProperty]
        public IntField ImportantRate { get; private set; } = new IntField(OrdinaryImportantRate, 0, ScoreMax);

        /// <summary>The art the player is a student of.</summary>
        [JsonProperty]
        public ArtType ArtType { get; private set; }

        /// <summary>The art of the training class the player joined.</summary>
        [JsonProperty]
        public ArtType JoinArtTrainType { get; private set; }

        /// <summary>Whether the university major is an art major.</summary>
        [JsonProperty]
        public bool IsArtMajor { get; private set; }

        /// <summary>The university the art exam was sat for, and its score.</summary>
        [JsonProperty]
        public string ArtSchoolGuid { get; private set; }

        [JsonProperty]
        public int ArtExamSroce { get; private set; }

        /// <summary>The scores of the high exam; null before it.</summary>
        [JsonProperty]
        public IntField HighChinese { get; private set; }

        [JsonProperty]
        public IntField HighMathematics { get; private set; }

        [JsonProperty]
        public IntField HighEnglish { get; private set; }

        [JsonProperty]
        public IntField HighScience { get; private set; }

        /// <summary>The high exam's total; 0 before it.</summary>
        public int HighScoreSum => (HighChinese?.Value ?? 0) + (HighMathematics?.Value ?? 0) + (HighEnglish?.Value ?? 0) + (HighScience?.Value ?? 0);

        /// <summary>True while the player goes to school or university.</summary>
        public bool IsStudent => CurrentGrade != EnumGrade.NoGrade;

        public bool HadRegisterDriveTest => GetCertificateState(EnumCertificate.Drive) >= EnumCertificateState.Registered;

        /// <summary>Whether the player may sit the driving theory test: registered and not passed it yet.</summary>
        public bool CheckDriveTheoryTest()
        {
            return GetCertificateState(EnumCertificate.Drive) == EnumCertificateState.Registered;
        }

        /// <summary>Whether the player may sit the road test: passed the theory and has no licence yet.</summary>
        public bool CheckDriveTest()
        {
            return GetCertificateState(EnumCertificate.Drive) == EnumCertificateState.TheoryPassed;
        }

        public bool CheckHadCertificate(EnumCertificate certificate)
        {
            return GetCertificateState(certificate) == EnumCertificateState.Obtained;
        }

        public EnumCertificateState GetCertificateState(EnumCertificate certificate)
        {
            return m_Certificates.TryGetValue(certificate, out var state) ? state : EnumCertificateState.None;
        }

        /// <summary>The payer pays the driving school's fee and the player is registered for the licence.</summary>
        public static void RegisterCertificate(LifePlayer payer, LifePlayer player, EnumCertificate certificate)
        {
            payer.MoneyModifyEvent(-DriveRegisterFee);
            player.SaveCertificate(certificate, EnumCertificateState.Registered, true);
        }

        /// <summary>The theory test of the licence with this many right answers: true when it passes.</summary>
        public static bool CertificateTest(LifePlayer player, EnumCertificate certificate, int rightCount)
        {
            bool passed = rightCount >= DriveTheoryPassCount;
            player.SaveCertificate(certificate, passed ? EnumCertificateState.TheoryPassed : player.GetCertificateState(certificate), passed);
            return passed;
        }

        /// <summary>The road test ended: passed, the player holds the driving licence.</summary>
        public static void DriveTestFinish(LifePlayer player, bool passed)
        {
            player.SaveCertificate(EnumCertificate.Drive, passed ? EnumCertificateState.Obtained : player.GetCertificateState(EnumCertificate.Drive), passed);
        }

        private void SaveCertificate(EnumCertificate certificate, EnumCertificateState state, bool passed)
        {
            m_Certificates[certificate] = state;
            var ev = WingjoyEventsFactory.CreateEvent<EventCertificate>(ID);
            ev.FillData(certificate, state, passed);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>
        /// The year's class or university activity: a study raises the subject's score, play the mood, talking with
        /// classmates and clubs the EQ, exercise PE and health, rest the mood and health.
        /// </summary>
        public void StudyActivity(EnumSchoolActivity activity, EnumSubject subject)
        {
            var events = new List<IEvent>();
            switch (activity)
            {
                case EnumSchoolActivity.Study:
                case EnumSchoolActivity.Course:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, SubjectField(subject), 3, 8, -1, -1));
                    break;
                case EnumSchoolActivity.ClassContact:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Mood), 3, 8, -1, -1));
                    break;
                case EnumSchoolActivity.ClassCommunicate:
                case EnumSchoolActivity.SocialActivity:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(EQ), 2, 5, -1, -1));
                    break;
                case EnumSchoolActivity.ClassWifit:
                case EnumSchoolActivity.PhysicalExercise:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Physical), 3, 8, -1, -1));
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Health), 1, 3, -1, -1));
                    break;
                case EnumSchoolActivity.Rest:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Mood), 3, 8, -1, -1));
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Health), 1, 3, -1, -1));
                    break;
                default:
                    throw new ArgumentException("Not an activity of its own: " + activity, nameof(activity));
            }
            var ev = WingjoyEventsFactory.CreateEvent<EventStudyActivity>(ID);
            ev.FillData(activity, subject);
            events.Add(ev);
            SaveEvents(events);
        }

        /// <summary>The score of the subject, by the subject's name as a player attribute.</summary>
        public static string SubjectField(EnumSubject subject)
        {
            switch (subject)
            {
                case EnumSubject.Chinese:
                    return nameof(Chinese);
                case EnumSubject.Math:
                    return nameof(Mathematics);
                case EnumSubject.English:
                    return nameof(English);
                case EnumSubject.Science:
                    return nameof(Science);
                case EnumSubject.Physical:
                    return nameof(Physical);
                case EnumSubject.Major:
                    return nameof(ProfessionalCourses);
                case EnumSubject.Elective:
                    return nameof(ElectiveCourses);
                case EnumSubject.General:
                    return nameof(GeneralCourses);
                default:
                    throw new ArgumentException("A subject with no score of its own: " + subject, nameof(subject));
            }
        }

        /// <summary>
        /// The honours the present scores earn this year: each honour of the table whose subject reaches its score (for
        /// AllSubjects, every subject of the stage does); none out of school.
        /// </summary>
        public List<LifeReward> GetStudyRewardsThisYear()
        {
            if (!IsStudent)
            {
                return new List<LifeReward>();
            }
            bool university = CurrentGrade >= EnumGrade.University1;
            var subjects = university
                ? new[] { EnumSubject.Major, EnumSubject.Elective, EnumSubject.General }
                : new[] { EnumSubject.Chinese, EnumSubject.Math, EnumSubject.English, EnumSubject.Science, EnumSubject.Physical };
            return DatabaseSet.GetDatabase<UniversityDatabase>().StudyRewards.FindAll(reward =>
                reward.Subject == EnumSubject.AllSubjects
                    ? subjects.All(s => GetIntField(SubjectField(s)).Value >= reward.MinScore)
                    : subjects.Contains(reward.Subject) && GetIntField(SubjectField(reward.Subject)).Value >= reward.MinScore);
        }

        /// <summary>The school year in words (小学三年级, 初二, 大一 …).</summary>
        public string GetGradeDescribe()
        {
            var grade = CurrentGrade;
            if (grade >= EnumGrade.Primary1 && grade <= EnumGrade.Primary6)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.PrimaryGradeFormat]"), (grade - EnumGrade.Primary1 + 1).ArabToChinese());
            }
            if (grade >= EnumGrade.Middle1 && grade <= EnumGrade.Middle3)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.MiddleGradeFormat]"), (grade - EnumGrade.Middle1 + 1).ArabToChinese());
            }
            if (grade >= EnumGrade.High1 && grade <= EnumGrade.High3)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.HighGradeFormat]"), (grade - EnumGrade.High1 + 1).ArabToChinese());
            }
            if (grade == EnumGrade.HighRepeat)
            {
                return CoreMain.Loc.GS("[LifePlayer.HighRepeatGrade]");
            }
            if (grade >= EnumGrade.University1)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.UniversityGradeFormat]"), (grade - EnumGrade.University1 + 1).ArabToChinese());
            }
            return CoreMain.Loc.GS("[InfoUIGroupLogic.noDiploma]");
        }

        /// <summary>The player becomes an art student of this art.</summary>
        public void ChooseArt(LifePlayer player, ArtType artType)
        {
            player.ArtType = artType;
            var ev = WingjoyEventsFactory.CreateEvent<EventChooseArt>(player.ID);
            ev.FillData(artType);
            player.SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Records that the player joined an art training class of this art.</summary>
        internal void JoinArtTraining(ArtType artType)
        {
            JoinArtTrainType = artType;
            var ev = WingjoyEventsFactory.CreateEvent<EventJoinArtTraining>(ID);
            ev.FillData(artType);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Records the university the art exam is sat for.</summary>
        internal void SelectArtSchool(string schoolGuid)
        {
            ArtSchoolGuid = schoolGuid;
            var ev = WingjoyEventsFactory.CreateEvent<EventSelectArtSchool>(ID);
            ev.FillData(schoolGuid);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Changes the attribute of this name by a number drawn from min to max, as an event.</summary>
        public void ModifyIntField(string propertyName, int min, int max)
        {
            LifeEventHelper.ModifyPropertyValueEvent(this, propertyName, min, max);
        }

        /// <summary>
        /// The school part of the turn of the year: a child of 6 starts primary school, a student goes up a year, after
        /// the last year of a school to the next school, and after the last year of university out of school.
        /// </summary>
        internal void SchoolNextYear(IFixedRandom random)
        {
            var grade = CurrentGrade;
            if (grade == EnumGrade.NoGrade)
            {
                if (SchoolHistory.Count == 0 && Age.Value == SchoolStartAge)
                {
                    foreach (var subject in new[] { Chinese, Mathematics, English, Science, Physical })
                    {
                        subject.Value = IQ.Value / 2 + random.Range(0, 20, true);
                    }
                    EnterSchool(SchoolStage.PrimarySchool, EnumGrade.Primary1);
                }
                return;
            }
            if (grade == EnumGrade.Primary6)
            {
                EnterSchool(SchoolStage.MiddleSchool, EnumGrade.Middle1);
            }
            else if (grade == EnumGrade.Middle3)
            {
                EnterSchool(SchoolStage.HighSchool, EnumGrade.High1);
            }
            else if (grade == EnumGrade.High3 || grade == EnumGrade.HighRepeat)
            {
                CurrentGrade = EnumGrade.NoGrade;
            }
            else if (grade >= EnumGrade.University1)
            {
                var record = SchoolHistory[SchoolHistory.Count - 1];
                int years = DatabaseSet.GetDatabase<UniversityDatabase>().FindMajor(record.UniversityGuid, record.MajorID)?.Years ?? 4;
                CurrentGrade = grade - EnumGrade.University1 + 1 >= years ? EnumGrade.NoGrade : grade + 1;
            }
            else
            {
                CurrentGrade = grade + 1;
            }
        }

        /// <summary>The player starts the school of this stage, in the city where the player lives.</summary>
        private void EnterSchool(SchoolStage stage, EnumGrade grade)
        {
            SchoolHistory.Add(new SchoolRecord
            {
                Name = string.Format(CoreMain.Loc.GS("[LifePlayer.SchoolNameFormat." + stage + "]"), CurrentCityName),
                Stage = stage,
            });
            CurrentGrade = grade;
            ImportantRate.Value = OrdinaryImportantRate;
        }

        /// <summary>
        /// The player goes to the university to study the major from its first year (the university weighs its
        /// important cards by its tier); with skip, the player leaves school instead.
        /// </summary>
        public void EnterUniversity(University university, Major major, EnumUniversityFeePayway payWay, long moneyFee, bool isSelf, bool skip)
        {
            if (skip)
            {
                CurrentGrade = EnumGrade.NoGrade;
                return;
            }
            SchoolHistory.Add(new SchoolRecord
            {
                Name = university.Name,
                Stage = SchoolStage.CellegeStudent,
                UniversityGuid = university.GUID,
                MajorID = major.ID,
                MajorName = major.Name,
            });
            PayUniversityFee(major, payWay, moneyFee);
            CurrentGrade = EnumGrade.University1;
            IsArtMajor = major.IsArtMajor;
            ImportantRate.Value = university.Level == EnumUniversityLevel.Key ? KeyImportantRate : OrdinaryImportantRate;
            ProfessionalCourses.Value = ElectiveCourses.Value = GeneralCourses.Value = IQ.Value / 2;
        }

        /// <summary>
        /// The tuition is paid as chosen: by the student, by the fonder living parent, by a student loan the student
        /// takes for the major's years, or not at all with the scholarship.
        /// </summary>
        private void PayUniversityFee(Major major, EnumUniversityFeePayway payWay, long moneyFee)
        {
            switch (payWay)
            {
                case EnumUniversityFeePayway.FULLPAYMetByScholarship:
                case EnumUniversityFeePayway.None:
                    return;
                case EnumUniversityFeePayway.FULLPAYMetByFamily:
                    var parent = new[] { Father, Mother }.Where(p => p != null && !p.IsDead).OrderByDescending(p => p.Favorability.Value).FirstOrDefault() ?? this;
                    parent.MoneyModifyEvent(-moneyFee);
                    return;
                case EnumUniversityFeePayway.FULLPAYMetByLoan:
                    Life.CurrentLife.PlayerBank.Loan(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.applyForLoan]"), moneyFee, major.Years);
                    MoneyModifyEvent(-moneyFee);
                    return;
                default:
                    MoneyModifyEvent(-moneyFee);
                    return;
            }
        }

        /// <summary>
        /// A top score of the middle exam (isMiddle) or the high exam, 95 in a hundred of the most there is, makes the
        /// player the city's first (状元): a dialog and a line of the history say so.
        /// </summary>
        public static void ShowMidHighExamNumOne(LifePlayer player, bool isMiddle)
        {
            var scores = player.SchoolHistory.Count > 0 ? player.SchoolHistory[player.SchoolHistory.Count - 1].Scores : new List<int>();
            int total = isMiddle ? scores.Sum() : player.HighScoreSum;
            int max = isMiddle ? MiddleExamMaxScore : HighExamMaxScore;
            if (total < max * NumOneShare)
            {
                return;
            }
            string text = string.Format(CoreMain.Loc.GS(isMiddle ? "[LifePlayer.MiddleExamNumOneFormat]" : "[LifePlayer.HighExamNumOneFormat]"), player.CurrentCityName, total);
            DialogFactory.Dialog().SetTitle(Constant.LocStr.ExamTip).AddText(text).Show();
            Life.CurrentLife.HistoryRecordAdd(text);
        }

        /// <summary>The middle exam's scores, kept with the middle school.</summary>
        public void RecordMiddleScore(int chinese, int math, int english, int science, int physics)
        {
            SchoolHistory[SchoolHistory.Count - 1].Scores = new List<int> { chinese, math, english, science, physics };
        }

        /// <summary>The high exam's scores, kept with the high school.</summary>
        public void CalHighSchoolScores(int chinese, int math, int english, int science)
        {
            HighChinese = new IntField(chinese, 0, int.MaxValue);
            HighMathematics = new IntField(math, 0, int.MaxValue);
            HighEnglish = new IntField(english, 0, int.MaxValue);
            HighScience = new IntField(science, 0, int.MaxValue);
            SchoolHistory[SchoolHistory.Count - 1].Scores = new List<int> { chinese, math, english, science };
        }

        private void SaveEvents(List<IEvent> newEvents)
        {
            var events = WingjoyEventCache.GetEventList();
            events.AddRange(newEvents);
            App.Make<IEventStore>().Save(events);
        }
    }
}
