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
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色：职业
    /// The player's working life: the jobs held (the last one the current job while employed), the comprehension of
    /// each career, the honours of the year, and the rules of hiring, raises, promotions and resigning.
    /// </summary>
    public partial class LifePlayer
    {
        /// <summary>The chance of a raise before comprehension and EQ count, in percent.</summary>
        private const int RaiseBaseChance = 20;

        /// <summary>The comprehension a year of work adds, before the IQ's share.</summary>
        private const int YearComprehension = 5;

        [JsonProperty]
        public CareerPath CareerPathData { get; private set; } = new CareerPath();

        /// <summary>The major of the player's university; empty for none.</summary>
        [JsonProperty]
        public string MajorName { get; internal set; }

        /// <summary>The comprehension (职业领悟) of the career, 0 for one never worked in.</summary>
        public int GetComprehensionValue(string careerId)
        {
            return CareerPathData.GetComprehension(careerId);
        }

        /// <summary>The honours the career gave at the turn of this year.</summary>
        public List<LifeReward> GetCareerRewardsThisYear()
        {
            return CareerPathData.RewardsYear == Life.CurrentLife.GameTime ? new List<LifeReward>(CareerPathData.Rewards) : new List<LifeReward>();
        }

        /// <summary>A yearly salary in the range, both ends included.</summary>
        public static long GetRandomJobSalary(Vector2Int salaryRange)
        {
            return App.Make<IFixedRandom>().Range(salaryRange.x, salaryRange.y, true);
        }

        /// <summary>
        /// The jobs the talent market offers the player this time: up to bigCount at the big companies of the player's
        /// city, the rest at a career's own companies, count in all, each of one company once.
        /// </summary>
        public List<FindJobInfo> FindAvailableJobs(int count = 6, int bigCount = 2)
        {
            var random = App.Make<IFixedRandom>();
            var careers = DatabaseSet.GetDatabase<CareerDatabase>().Tables;
            var bigCompanies = DatabaseSet.GetDatabase<CityCompanyDatabase>().Tables.FindAll(company => company.CityName == CurrentCityName);
            var jobs = new List<FindJobInfo>();
            for (int tries = 0; jobs.Count < count && tries < count * 10; tries++)
            {
                bool big = jobs.Count(job => job.IsBigCompany) < bigCount && bigCompanies.Count > 0;
                var bigCompany = big ? bigCompanies.GetRandomElement(random) : null;
                var career = big ? bigCompany.Careers.GetRandomElement(random) : careers.GetRandomElement(random);
                string company = big ? bigCompany.Name : career.CompanyNames.GetRandomElement(random);
                var job = career.Jobs.GetRandomElement(random);
                if (jobs.All(other => other.Company != company))
                {
                    jobs.Add(new FindJobInfo(career, job, company, GetRandomJobSalary(job.SalaryRange), big));
                }
            }
            return jobs;
        }

        /// <summary>The player takes the job of the career at the company for the yearly salary.</summary>
        public static void PlayerGetJobEvent(LifePlayer player, string careerGuid, int jobId, string company, long salary)
        {
            var career = DatabaseSet.GetDatabase<CareerDatabase>().FindCareer(careerGuid);
            var job = career.Jobs[jobId];
            var jobData = new JobData
            {
                CareerId = careerGuid,
                JobId = jobId,
                Name = job.Name,
                CompanyName = company,
                Salary = salary,
                CareerType = career.CareerType,
                JobPlace = new List<string> { player.CurrentCityName },
            };
            player.CareerPathData.JobData.Add(jobData);
            player.CareerPathData.CurrentJobData = jobData;
            player.CareerPathData.BusinessCard = BusinessCard.Create(player, company);
            player.StartCareerProject(jobData);
            player.SaveCareerEvent("Hire");
        }

        public void PlayerGetJobEvent(string careerGuid, int jobId, string company, long salary)
        {
            PlayerGetJobEvent(this, careerGuid, jobId, company, salary);
        }

        /// <summary>
        /// The player asks for a raise: granted by a chance that grows with the comprehension of the job and the EQ,
        /// the salary then rises by 5% to 15%. True when granted; with record, the history tells of it.
        /// </summary>
        public static bool AskRaiseMoney(LifePlayer player, bool record)
        {
            var jobData = player.CareerPathData.CurrentJobData;
            if (jobData == null)
            {
                return false;
            }
            var random = App.Make<IFixedRandom>();
            double chance = RaiseBaseChance + Math.Min(1, player.CareerPathData.GetCurComprehensionPercent()) * 50 + player.EQ.Value / 5.0;
            bool granted = random.Range(0, 100) < chance;
            if (granted)
            {
                jobData.Salary += (long)Math.Round(jobData.Salary * random.Range(0.05, 0.15, true));
                player.SaveCareerEvent("Raise");
            }
            if (record)
            {
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(granted ? "[Career.RaiseHistory]" : "[Career.RaiseFailHistory]"), jobData.CompanyName, jobData.Salary.MoneyFormat()));
            }
            return granted;
        }

        /// <summary>
        /// The player asks for the next job of the career: refused at the top, before the years the job asks, without
        /// full comprehension of the job, or without the IQ and EQ the next job asks; else promoted, at the next
        /// job's salary when it is more, and a project-based job starts a new project (NewProject). With record, the
        /// history tells of a promotion.
        /// </summary>
        public static EnumPromotionResult AskForPromotion(LifePlayer player, bool record)
        {
            var path = player.CareerPathData;
            var jobData = path.CurrentJobData;
            if (jobData == null)
            {
                return EnumPromotionResult.NoThisJob;
            }
            var career = path.GetCareer();
            var job = path.GetJob();
            if (job.Id + 1 >= career.Jobs.Count)
            {
                return EnumPromotionResult.TopLevel;
            }
            if (jobData.WorkYears < job.NeedWorkYears)
            {
                return EnumPromotionResult.NoWorkTime;
            }
            if (path.GetComprehension(jobData.CareerId) < job.Comprehension)
            {
                return EnumPromotionResult.NoEnoughExp;
            }
            var next = career.Jobs[job.Id + 1];
            if (player.IQ.Value < next.NeedIQ || player.EQ.Value < next.NeedEQ)
            {
                return EnumPromotionResult.NoThisJob;
            }
            jobData.JobId = next.Id;
            jobData.Name = next.Name;
            jobData.WorkYears = 0;
            jobData.Salary = Math.Max(jobData.Salary, GetRandomJobSalary(next.SalaryRange));
            bool newProject = jobData.CareerProject != null;
            if (newProject)
            {
                player.StartCareerProject(jobData);
            }
            player.SaveCareerEvent("Promotion");
            if (record)
            {
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Career.PromotionHistory]"), jobData.CompanyName, next.Name));
            }
            return newProject ? EnumPromotionResult.NewProject : EnumPromotionResult.Success;
        }

        /// <summary>The player leaves the job; refused in the year the player was hired. True when the player left.</summary>
        public bool Resignation()
        {
            var jobData = CareerPathData.CurrentJobData;
            if (jobData == null || jobData.HiredYear == Life.CurrentLife.GameTime)
            {
                return false;
            }
            CareerPathData.CurrentJobData = null;
            SaveCareerEvent("Resign");
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Career.ResignHistory]"), jobData.CompanyName, jobData.Name));
            return true;
        }

        /// <summary>
        /// A work thing of the current career ended: the comprehension changes by value and a thing done well counts
        /// for the year's honours. Returns its event, not saved yet.
        /// </summary>
        internal EventCareer CareerThingDone(int value, bool doneWell)
        {
            CareerPathData.AddComprehension(CareerPathData.CurrentJobData.CareerId, value);
            CareerPathData.DoneWellThisYear |= doneWell;
            return CreateCareerEvent("Thing");
        }

        /// <summary>
        /// The turn of the year for a working player: the salary is paid into the cash, the year counts in the job,
        /// the comprehension grows with the IQ, and the career's honours go to a player who did the year's work thing
        /// well.
        /// </summary>
        internal void CareerNextYear(int gameTime)
        {
            var path = CareerPathData;
            var jobData = path.CurrentJobData;
            path.Rewards.Clear();
            path.RewardsYear = gameTime;
            if (jobData == null)
            {
                return;
            }
            Money.Value += jobData.Salary;
            if (IsPlayerSelf)
            {
                Life.CurrentLife.RecordBill(EnumBillEntry.Salary, jobData.Salary);
            }
            jobData.WorkYears++;
            CareerProjectNextYear(jobData);
            path.AddComprehension(jobData.CareerId, YearComprehension + IQ.Value / 20);
            if (path.DoneWellThisYear)
            {
                int comprehension = path.GetComprehension(jobData.CareerId);
                path.Rewards.AddRange(path.GetCareer().Honors.Where(honor => comprehension >= honor.MinComprehension)
                    .Select(honor => new LifeReward { Name = honor.Name, BackGround = honor.BackGround }));
            }
            path.DoneWellThisYear = false;
            SaveCareerEvent("Year");
        }

        private void SaveCareerEvent(string action)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(CreateCareerEvent(action));
            App.Make<IEventStore>().Save(events);
            if (action != "Year")
            {
                string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, ID).LifeEventDispatcherRaiseEvent();
            }
        }

        private EventCareer CreateCareerEvent(string action)
        {
            var jobData = CareerPathData.CurrentJobData;
            var ev = WingjoyEventsFactory.CreateEvent<EventCareer>(ID);
            ev.FillData(action, jobData?.CareerId, jobData?.JobId ?? -1, jobData?.Salary ?? 0,
                jobData == null ? 0 : CareerPathData.GetComprehension(jobData.CareerId));
            return ev;
        }

        /// <summary>The answer to a request for promotion; the hidden-profession screen names some of them otherwise.</summary>
        public enum EnumPromotionResult
        {
            Success,
            NoThisJob,
            NoEnoughExp,
            NoWorkTime,
            TopLevel,
            NewProject,
            Illegal = NoThisJob,
            LackOfExp = NoEnoughExp,
            LackOfCareerYear = NoWorkTime,
        }

        /// <summary>
        /// 职业生涯
        /// The jobs a player has held, the current one (null while not employed), the comprehension and core value of
        /// each career worked in, the business card, the honours given at the turn of the year, and what the last
        /// project and company benefit came to.
        /// </summary>
        public class CareerPath
        {
            public List<JobData> JobData = new List<JobData>();

            public JobData CurrentJobData;

            public Dictionary<string, int> Comprehensions = new Dictionary<string, int>();

            /// <summary>The core value (学术声望 …) of each project-based career worked in.</summary>
            public Dictionary<string, int> CoreValues = new Dictionary<string, int>();

            public BusinessCard BusinessCard;

            /// <summary>What finishing the last project came to.</summary>
            public string ProjectResultDesc;

            /// <summary>The company benefit about to be taken, and what the last one taken came to.</summary>
            public string BenefitGuid;

            public string BenefitResultDesc;

            /// <summary>Whether a work thing of this year went well.</summary>
            public bool DoneWellThisYear;

            public List<LifeReward> Rewards = new List<LifeReward>();

            /// <summary>The year (Life.GameTime) the rewards were given.</summary>
            public int RewardsYear = -1;

            public Career GetCareer()
            {
                return CurrentJobData == null ? null : DatabaseSet.GetDatabase<CareerDatabase>().FindCareer(CurrentJobData.CareerId);
            }

            public Job GetJob()
            {
                return GetCareer()?.Jobs[CurrentJobData.JobId];
            }

            /// <summary>The full years in the current job.</summary>
            public int CurrentJobWorkTime()
            {
                return CurrentJobData?.WorkYears ?? 0;
            }

            /// <summary>The comprehension of the current career as a share of what the current job asks.</summary>
            public double GetCurComprehensionPercent()
            {
                var job = GetJob();
                return job == null || job.Comprehension <= 0 ? 1 : (double)GetComprehension(CurrentJobData.CareerId) / job.Comprehension;
            }

            public int GetComprehension(string careerId)
            {
                return careerId != null && Comprehensions.TryGetValue(careerId, out int value) ? value : 0;
            }

            internal void AddComprehension(string careerId, int value)
            {
                Comprehensions[careerId] = Math.Max(0, GetComprehension(careerId) + value);
            }

            public int GetCoreValue(string careerId)
            {
                return CoreValues.TryGetValue(careerId, out int value) ? value : 0;
            }

            internal void AddCoreValue(string careerId, int value)
            {
                CoreValues[careerId] = GetCoreValue(careerId) + value;
            }
        }

        /// <summary>
        /// 工作
        /// A job held: the career and job, its name, the company, the yearly salary, the career's kind, the cities it
        /// is done in, the full years worked in it and the year (Life.GameTime) of hiring.
        /// </summary>
        public class JobData
        {
            public string CareerId;

            public int JobId;

            public string Name;

            public string CompanyName;

            public long Salary;

            public EnumCareerType CareerType;

            public List<string> JobPlace = new List<string>();

            public int WorkYears;

            public int HiredYear = Life.CurrentLife?.GameTime ?? 0;

            /// <summary>The play and project template of a project-based job, and its project (null for other jobs).</summary>
            public string CareerPlayId;

            public string CareerProjectId;

            public CareerProject CareerProject;

            public int FinishedProjects;
        }
    }
}
