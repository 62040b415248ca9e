/*
 * Builds and shows the talent-market list of employers and open positions, and hires the player
 * when a position is picked. Each open calls CheckRefreshJobInfo, which regenerates three caches
 * (company job ladders, single open positions and star companies) only when the game time has
 * changed since the last roll. LoadCompanies then fills the scroll view from those caches. Company
 * entries open TalentMarketChoosePositionPanel, and single positions go straight to ChooseJob.
 * Reopening the panel within the same game time shows the same offers with the same salaries.
 */
using System.Collections.Generic;
using System.Linq;
using SecondLife.API;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using static SecondLife.Data.LifePlayer;
using static SecondLife.Data.Life;


namespace HotFixUIForm
{

    
    [UIPrefabName("GeneralActivityUIForm")]
    public class TalentMarketChooseCompanyPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Keyed by company name. Each list starts with the job that was rolled, then the rest of
        /// that career's ladder. LoadCompanies reads the first entry for the company's sprite.
        /// </summary>
        private Dictionary<string, List<FindJobInfo>> CompanyJobs = new Dictionary<string, List<FindJobInfo>>();

        public List<StarFindCompanyInfo> StarCompany = new List<StarFindCompanyInfo>();

        /// <summary>
        /// Single open positions, kept free of company/job-name duplicates by JobAddIn.
        /// </summary>
        private List<FindJobInfo> NormalJobs = new List<FindJobInfo>();

        /// <summary>
        /// Game time of the last roll. The value -1 is below any game time, so the first open
        /// regenerates the caches.
        /// </summary>
        private int Time = -1;

        /// <summary>
        /// These properties resolve the service from the CatLib container on every access rather
        /// than holding a reference.
        /// </summary>
        private WingjoyEventSource.Runtime.API.IRepository Repository => CatLib.App.Make<WingjoyEventSource.Runtime.API.IRepository>();
        private SecondLife.API.ILifeDashboard Dashboard => CatLib.App.Make<SecondLife.API.ILifeDashboard>();
        private WingjoyEventSource.Runtime.API.IFixedRandom FixedRandom => CatLib.App.Make<WingjoyEventSource.Runtime.API.IFixedRandom>();
        private WingjoyEventSource.Runtime.API.IMessageBus MessageBus => CatLib.App.Make<WingjoyEventSource.Runtime.API.IMessageBus>();

        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void OnInit(object userData)
        {
            // Sets the static title text and the scroll background sprite once, when the form is
            // created.
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[TalentMarketPanel.Title]");
            Transform.Find("Root/ScrollBg").GetComponent<Image>().sprite = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas").GetSprite("TalentMarket_Background2");
        }

        /// <summary>
        /// 界面打开
        /// </summary>
        /// <param name="userData"></param>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Only the scroll view is cleared here. The caches survive between opens so the offers
            // stay stable within one game time.
            ClearScrollAndCache();

            // 这里先查询职业是否于当前时间不同，如果是则刷新。否则不刷新职业信息
            CheckRefreshJobInfo();
            LoadCompanies();
        }
        
        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // Puts the content's top padding back to 20 before assets are released, so the next
            // open starts from that layout.
            SetContentTopPadding(20);
            CustomHelper.ClearAssetsInPlace(this);
        }

        /// <summary>
        /// Returns false and adds nothing when the same company already lists a job with the same
        /// name. The random rolls below depend on that false result to retry.
        /// </summary>
        private bool JobAddIn(FindJobInfo job)
        {
            FindJobInfo _ = NormalJobs.Find(j => j.Company == job.Company && j.Job.Name == job.Job.Name);
            if (NormalJobs.Exists(j => j.Company == job.Company && j.Job.Name == job.Job.Name))
            {
                return false;
            }

            NormalJobs.Add(job);
            return true;
        }

        /// <summary>
        /// Regenerates the caches only when Dashboard.GameTime differs from the stored Time. It
        /// rolls company ladders, then guaranteed entry jobs, then extra random jobs, and finally
        /// star companies.
        /// </summary>
        private void CheckRefreshJobInfo()
        {
            if (Time != Dashboard.GameTime)
            {
                Time = Dashboard.GameTime;
                CompanyJobs.Clear();
                NormalJobs.Clear();
                StarCompany.Clear();

                // Players aged 60 or over get no company ladders, only the general and star offers
                // below.
                if (SelfPlayer.Age.Value < 60)
                {
                    // Only jobs whose career requires the player's own major are kept. The list is
                    // then shuffled so the picks vary.
                    var jobs = SelfPlayer.FindAvailableJobs().FindAll(jobInfo => jobInfo.Career.RequireMajor == SelfPlayer.MajorName);
                    jobs.RealRandomList();
                    var b = false;
                    var n = 2;
                    // The loop takes at most one big-company job through the first branch and at
                    // most two more jobs through n. A second big company falls into the n branch.
                    // The loop breaks early only when the big slot is filled while n is exactly 0.
                    // A company already in CompanyJobs is skipped by AddCareerJobs but still uses
                    // up a slot.
                    foreach (var job in jobs)
                    {
                        if (job.IsBigCompany && !b)
                        {
                            AddCareerJobs(job.Career, job, job.Company);
                            b = true;
                        }
                        else if (n-- > 0)
                        {
                            AddCareerJobs(job.Career, job, job.Company);
                        }

                        if (b && n == 0)
                        {
                            break;
                        }
                    }
                }

                // Sets how many extra random positions are added after the two guaranteed ones.
                var runAwayCount = FixedRandom.Range(3, 5);
                var maxChecks = 10;

                var cityCompanyDatabase = DatabaseSet.GetDatabase<CityCompanyDatabase>();
                var careerDatabase = DatabaseSet.GetDatabase<CareerDatabase>();
                // Adds two positions that need no major. Each one flips between a city company and
                // a career's company list, tries up to maxChecks picks and repeats the flip until
                // a pick is added.
                for (var i = 0; i < 2; i++)
                {
                    var n = false;
                    do
                    {
                        if (FixedRandom.Value < 0.5f)
                        {
                            for (var j = 0; j < maxChecks; j++)
                            {
                                var cityCompany = cityCompanyDatabase.Tables.GetRandomElement(null);
                                var career = cityCompany.Careers.GetRandomElement(null);
                                // Only the first job of the career is offered here, and only when
                                // its Major is empty.
                                var job = career.Jobs[0];
                                if (string.IsNullOrEmpty(job.Major) && JobAddIn(new FindJobInfo(career, job, cityCompany.Name, GetRandomJobSalary(job.SalaryRange), true)))
                                {
                                    n = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            for (var k = 0; k < maxChecks; k++)
                            {
                                var career = careerDatabase.Tables.GetRandomElement(null);
                                var job = career.Jobs[0];
                                if (string.IsNullOrEmpty(job.Major) && JobAddIn(new FindJobInfo(career, job, career.CompanyNames.GetRandomElement(null), GetRandomJobSalary(job.SalaryRange), false)))
                                {
                                    n = true;
                                    break;
                                }
                            }
                        }
                    }
                    while (!n);
                }

                // These extra positions can be any job level and ignore major. When a pick is a
                // duplicate, i is decremented so the same slot is rolled again.
                for (var i = 0; i < runAwayCount; i++)
                {
                    if (FixedRandom.Value < 0.5f)
                    {
                        var cityCompany = cityCompanyDatabase.Tables.GetRandomElement(null);
                        var career = cityCompany.Careers.GetRandomElement(null);
                        var job = career.Jobs.GetRandomElement(null);
                        if (!JobAddIn(new FindJobInfo(career, job, cityCompany.Name, GetRandomJobSalary(job.SalaryRange), true)))
                        {
                            --i;
                        }
                    }
                    else
                    {
                        var career = careerDatabase.Tables.GetRandomElement(null);
                        var job = career.Jobs.GetRandomElement(null);
                        if (!JobAddIn(new FindJobInfo(career, job, career.CompanyNames.GetRandomElement(null), GetRandomJobSalary(job.SalaryRange), false)))
                        {
                            --i;
                        }
                    }
                }

                // Art majors always draw star companies. Everyone else draws them behind a 25
                // chance gate from CustomHelper.SatisfyProbility.
                if (SelfPlayer.IsArtMajor)
                {
                    FetchStarCompany();
                }
                else
                {
                    if (CustomHelper.SatisfyProbility(25f))
                    {
                        FetchStarCompany();
                    }
                }
            }
        }

        /// <summary>
        /// Adds whatever StarCareerDatabase.DrawCompanys returns for the player, unless the player
        /// has any prison record.
        /// </summary>
        private void FetchStarCompany()
        {
            // 被捕状态，不能抽取娱乐公司职业
            if (SelfPlayer.InPrisonData.InPrisonRecords.Count > 0)
            {
                return;
            }

            var starCareerDatabase = DatabaseSet.GetDatabase<StarCareerDatabase>();
            StarCompany.AddRange(starCareerDatabase.DrawCompanys(SelfPlayer));
        }

        /// <summary>
        /// Does nothing when the company already has a list. Otherwise career.Jobs is indexed by
        /// Job.Id, so each Id is used as the job's position in the ladder. For example, a rolled Id
        /// 2 in a five-job career gives the order 2, 1, 0, 3, 4. Each added job gets its own salary
        /// rolled from its SalaryRange.
        /// </summary>
        private void AddCareerJobs(Career career, FindJobInfo jobInfo, string company)
        {
            if (CompanyJobs.ContainsKey(company))
            {
                return;
            }

            CompanyJobs.Add(company, new List<FindJobInfo>
            {
                jobInfo
            });
            for (var curJobId = jobInfo.Job.Id - 1; curJobId >= 0; --curJobId)
            {
                var curJob = career.Jobs[curJobId];
                CompanyJobs[company].Add(new FindJobInfo(career, curJob, company, GetRandomJobSalary(curJob.SalaryRange), jobInfo.IsBigCompany));
            }

            for (var curJobId = jobInfo.Job.Id + 1; curJobId < career.Jobs.Count; ++curJobId)
            {
                var curJob = career.Jobs[curJobId];
                CompanyJobs[company].Add(new FindJobInfo(career, curJob, company, GetRandomJobSalary(curJob.SalaryRange), jobInfo.IsBigCompany));
            }
        }

        /// <summary>
        /// async void: the caller does not wait, and each sprite load is awaited in turn, so
        /// entries appear in cache order.
        /// </summary>
        private async void LoadCompanies()
        {
            // With nothing to offer, an NPC dialog explains this and the panel closes itself
            // without building any rows.
            if (CompanyJobs.Count == 0 && NormalJobs.Count == 0 && StarCompany.Count == 0)
            {
                DialogFactory.Dialog(EnumDialogType.NpcToPlayer)
                  .SetTitle(CoreMain.Loc.GS("[TalentMarket.FindJob]"))
                  .AddText(CoreMain.Loc.GS("[TalentMarket.FindNoJod]"))
                  .Show(EnumDialogPriorityType.Low, sfxAudio: EnumSfxAudio.SFX_NPC_GENERIC_CLOSE_OPEN);
                CoreHotFix.UI.Close<TalentMarketChooseCompanyPanel>();
                return;
            }

            // Under-60 non-art players who got no matching company are told so, but the general
            // positions below are still listed.
            if (CompanyJobs.Count == 0 && SelfPlayer.Age.Value < 60 && !SelfPlayer.IsArtMajor)
            {
                DialogFactory.Dialog(EnumDialogType.NpcToPlayer)
                  .SetTitle(CoreMain.Loc.GS("[TalentMarket.FindJob]"))
                  .AddText(CoreMain.Loc.GS("[TalentMarket.FindNoJodToCompeny]"))
                  .Show(EnumDialogPriorityType.Low, sfxAudio: EnumSfxAudio.SFX_NPC_GENERIC_CLOSE_OPEN);
            }

            // The choose-company header appears only when there is at least one company row.
            if (CompanyJobs.Count != 0)
            {
                var tipGO = Object.Instantiate(DatabaseSet.GetAsset<GameObject>("Tip"), m_ScrollScrollRect.content);
                tipGO.transform.Find("TipIcon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_ChooseCompanyTipIcon");
                var tipLabel = tipGO.transform.Find("TipLabel").GetComponent<TextMeshProUGUI>();
                tipLabel.text = CoreMain.Loc.GS("[TalentMarketPanel.ChooseCompany]");
                tipLabel.color = Color.black;
            }

            foreach (var companyInfo in CompanyJobs)
            {
                var job = companyInfo.Value.First();
                // A company whose first job has no sprite gets no row at all.
                if (job.GetCompanySprite() is var sprite && sprite != null)
                {
                    await CustomHelper.LoadSprite(sprite, null, null,
                        sp =>
                        {
                            LoadTalentMarketCompany(sp, companyInfo.Key,
                                () => CoreHotFix.UI.Open<TalentMarketChoosePositionPanel>(OpenMode.TopSwitch, companyInfo));
                        }, default(System.Threading.CancellationToken), this);
                }
            }

            foreach (var companyInfo in StarCompany)
            {
                if (companyInfo.GetIcon() is var sprite && sprite != null)
                {
                    await CustomHelper.LoadSprite(sprite, null, null, sp => LoadTalentMarketCompany(sp, companyInfo.Name, () => CoreHotFix.UI.Open<TalentMarketChoosePositionPanel>(OpenMode.TopSwitch, companyInfo)), default(System.Threading.CancellationToken), this);
                }
                else
                {
                    // Star companies without an icon still get a row, with a null sprite.
                    LoadTalentMarketCompany(null, companyInfo.Name, () => CoreHotFix.UI.Open<TalentMarketChoosePositionPanel>(OpenMode.TopSwitch, companyInfo));
                }
            }

            // The choose-position header is always added, even when NormalJobs is empty.
            var tip_GO = Object.Instantiate(DatabaseSet.GetAsset<GameObject>("Tip"), m_ScrollScrollRect.content);
            tip_GO.transform.Find("TipIcon").GetComponent<Image>().sprite = iconAtlas.GetSprite("Img_ChoosePositonTipIcon");
            var tip_Label = tip_GO.transform.Find("TipLabel").GetComponent<TextMeshProUGUI>();
            tip_Label.text = CoreMain.Loc.GS("[TalentMarketPanel.ChoosePosition]");
            tip_Label.color = Color.black;
            foreach (var job in NormalJobs)
            {
                LoadTalentMarketJob(job, chosen => ChooseJob(chosen), true);
            }
        }

        /// <summary>
        /// Requirements are checked against the selected job and its career. When they are met,
        /// PlayerGetJobEvent records the hire with the career GUID, job Id, company and rolled
        /// salary. The hire is then announced and logged to history, the identity button is
        /// refreshed, and every form is closed before the main canvas opens. When they are not met,
        /// only a failure dialog and a history entry are produced, and the panel stays open.
        /// </summary>
        private void ChooseJob(FindJobInfo jobInfo)
        {
            if (Job.IsJobRequirementReached(SelfPlayer, jobInfo.Job, jobInfo.Career))
            {
                PlayerGetJobEvent(SelfPlayer, jobInfo.Career.GUID, jobInfo.Job.Id, jobInfo.Company, jobInfo.Salary);
                DialogFactory.Dialog(EnumDialogType.NpcToPlayer)
                .SetTitle(jobInfo.Company)
                .AddText(string.Format(CoreMain.Loc.GS("[TalentMarketPanel.FindJobSuccessFormat]"), jobInfo.Company, jobInfo.Job.Name, jobInfo.Salary.MoneyFormat()))
                .Show(EnumDialogPriorityType.Low, sfxAudio: EnumSfxAudio.SFX_NPC_GENERIC_CLOSE_OPEN);
                CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[TalentMarketPanel.FindJobSucHistoryFormat]"), jobInfo.Company, jobInfo.Job.Name, jobInfo.Salary.MoneyFormat()));
                CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
                CoreHotFix.UI.CloseAll();
                CoreHotFix.UI.Open<MainCanvasPanel>();
                return;
            }

            DialogFactory.Dialog(EnumDialogType.NpcToPlayer)
            .SetTitle(jobInfo.Company)
            .AddText(string.Format(CoreMain.Loc.GS("[TalentMarketPanel.FindJobFailFormat]"), jobInfo.Company, jobInfo.Job.Name))
            .Show(EnumDialogPriorityType.Low, sfxAudio: EnumSfxAudio.SFX_NPC_GENERIC_CLOSE_OPEN);
            CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[TalentMarketPanel.FindJobFailHistoryFormat]"), jobInfo.Company, jobInfo.Job.Name));
        }
        
        /// <summary>
        /// Assumes the scroll content carries a VerticalLayoutGroup.
        /// </summary>
        private void SetContentTopPadding(int value)
        {
            m_ScrollScrollRect.content.GetComponent<VerticalLayoutGroup>().padding.top = value;
        }
    }
}
