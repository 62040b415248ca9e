using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.Helper;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using CatLib;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色：职业项目
    /// The projects of a project-based job (the hidden-profession screen): the cards played on a project's steps,
    /// the team's resources, finishing a project and the comprehension and core value it brings, and the company's
    /// benefits.
    /// </summary>
    public partial class LifePlayer
    {
        /// <summary>The core value (学术声望 …) of the current career.</summary>
        public int CareerCoreValue => CareerPathData.CurrentJobData == null ? 0 : CareerPathData.GetCoreValue(CareerPathData.CurrentJobData.CareerId);

        /// <summary>How the career is played; null for a career without projects.</summary>
        public static CareerPlayTemplate GetCareerPlay(string careerId)
        {
            return DatabaseSet.GetDatabase<CareerPlayDatabase>().FindPlayByCareer(careerId);
        }

        /// <summary>The card is played on the step of the job's project: its resources and values are added.</summary>
        public static void UseCareerCard(LifePlayer player, JobData jobData, CareerCard careerCard, int stepIndex)
        {
            var project = jobData.CareerProject;
            project.ResourceNum += careerCard.ResourceCost;
            string.Format("Player{0}RefreshCareerProjectResource", player.ID).LifeEventDispatcherRaiseEvent(project.ResourceNum);
            var play = GetCareerPlay(jobData.CareerId);
            player.WorkOnProject(careerCard.Title, careerCard.Value1Result, careerCard.Value2Result,
                string.Format("{0}带领团队{1}，{2}+{3}，{4}+{5}。\n", project.ManagerName, careerCard.Title, play.ProjectValueName1,
                    careerCard.Value1Result, play.ProjectValueName2, careerCard.Value2Result));
        }

        /// <summary>The player works the step alone: all the team's resources go, the values rise by value1 and value2.</summary>
        public static void UseSelfWorkingCard(LifePlayer player, int value1, int value2, int stepIndex)
        {
            var project = player.CareerPathData.CurrentJobData.CareerProject;
            project.ResourceNum = 0;
            var play = GetCareerPlay(player.CareerPathData.CurrentJobData.CareerId);
            player.WorkOnProject("亲自上阵", value1, value2,
                string.Format("你亲自上阵，{0}+{1}，{2}+{3}。\n", play.ProjectValueName1, value1, play.ProjectValueName2, value2));
        }

        /// <summary>The team's resources change by value (a cost is negative), saved.</summary>
        public static void ModifyCareerProjectResourceNum(LifePlayer player, int value)
        {
            var project = player.CareerPathData.CurrentJobData.CareerProject;
            project.ResourceNum += value;
            SaveCareerProject(player, "Resource");
            string.Format("Player{0}RefreshCareerProjectResource", player.ID).LifeEventDispatcherRaiseEvent(project.ResourceNum);
        }

        /// <summary>One more project finished in the job.</summary>
        public static void CareerProjectFinish(JobData jobData)
        {
            jobData.FinishedProjects++;
        }

        /// <summary>The project of the template is finished: the career's core value grows by what it brings; the history tells of it.</summary>
        public static void FinishProject(LifePlayer player, CareerProjectTemplate template, int stepIndex)
        {
            var path = player.CareerPathData;
            var play = GetCareerPlay(path.CurrentJobData.CareerId);
            path.AddCoreValue(path.CurrentJobData.CareerId, template.CoreValueReward);
            path.ProjectResultDesc = string.Format("项目「{0}」顺利完成，{1}+{2}", template.Name, play.CoreValueName, template.CoreValueReward);
            Life.CurrentLife.HistoryRecordAdd(path.ProjectResultDesc);
            CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshSelfCoreValue);
        }

        /// <summary>The self player is done with the finished project: a new one comes with the next year.</summary>
        public static void ClearFinshedCareerProject()
        {
            var player = SelfPlayer;
            player.CareerPathData.CurrentJobData.CareerProject.Finished = true;
            SaveCareerProject(player, "Finish");
        }

        /// <summary>The comprehension of the current career grows by exp, saved.</summary>
        public static void CareerExp(LifePlayer player, int exp)
        {
            var path = player.CareerPathData;
            path.AddComprehension(path.CurrentJobData.CareerId, exp);
            SaveCareerProject(player, "Exp");
            string.Format(Constant.UIMsg.RefreshComprehensionFormat, player.ID, path.CurrentJobData.CareerId)
                .LifeEventDispatcherRaiseEvent(path.GetComprehension(path.CurrentJobData.CareerId));
        }

        /// <summary>What finishing the last project came to.</summary>
        public string GetCareerProjectFinishiResultDesc()
        {
            return CareerPathData.ProjectResultDesc;
        }

        /// <summary>The benefit about to be taken, so that its result can be told.</summary>
        public void PreRecordBenefitResult(string benefitGuid)
        {
            CareerPathData.BenefitGuid = benefitGuid;
        }

        /// <summary>The player takes the company's benefit: its results change the player's attributes, saved.</summary>
        public static void UseCompanyBenefit(LifePlayer player, CompanyBenefit benefit)
        {
            var events = WingjoyEventCache.GetEventList();
            var changes = new List<string>();
            foreach (var result in benefit.Results)
            {
                var ev = LifeEventHelper.ModifyIntProperty(player, result.Property, result.Min, result.Max, -1, -1);
                events.Add(ev);
                changes.Add(string.Format("{0}{1:+#;-#;0}", CoreMain.Loc.GS("[LifePlayer." + result.Property + "]"), ev.Value));
            }
            App.Make<IEventStore>().Save(events);
            player.CareerPathData.BenefitResultDesc = string.Join("\n", changes);
            Life.CurrentLife.HistoryRecordAdd(string.Format("你享受了公司福利「{0}」。", benefit.Title));
        }

        /// <summary>What the last benefit taken came to, a line an attribute.</summary>
        public string GetChooseBenefitResultDesc()
        {
            return CareerPathData.BenefitResultDesc;
        }

        /// <summary>A new project for the job, of its career's play (none for a career without projects).</summary>
        internal void StartCareerProject(JobData jobData)
        {
            var play = GetCareerPlay(jobData.CareerId);
            if (play == null)
            {
                return;
            }
            var template = play.Projects.GetRandomElement(App.Make<IFixedRandom>());
            jobData.CareerPlayId = play.GUID;
            jobData.CareerProjectId = template.GUID;
            jobData.CareerProject = CareerProject.Create(play, template);
        }

        /// <summary>
        /// The turn of the year for the project: a year less to go; a finished or expired project gives way to a new
        /// one, and the screen is told whether it expired.
        /// </summary>
        private void CareerProjectNextYear(JobData jobData)
        {
            var project = jobData.CareerProject;
            if (project == null)
            {
                return;
            }
            project.YearLimit--;
            if (project.Finished || project.YearLimit <= 0)
            {
                bool expired = !project.Finished;
                StartCareerProject(jobData);
                string.Format("Player{0}RefreshCareerProject", ID).LifeEventDispatcherRaiseEvent(expired);
            }
        }

        private void WorkOnProject(string cardTitle, int value1, int value2, string procedure)
        {
            var project = CareerPathData.CurrentJobData.CareerProject;
            int pre1 = project.CurProjectValue1;
            int pre2 = project.CurProjectValue2;
            project.CurProjectValue1 += value1;
            project.CurProjectValue2 += value2;
            project.ProcedureDesc.Add(procedure);
            project.CardChoosed.Add(new CareerProject.CardChooseProgress { CardTitle = cardTitle, Progress = project.GetTotalProgress() });
            Life.CurrentLife.TriggerBehavior("CareerChooseOneCard");
            SaveCareerProject(this, "Card");
            string.Format("Player{0}RefreshCareerProjectValue1", ID).LifeEventDispatcherRaiseEvent(new KeyValuePair<int, int>(pre1, project.CurProjectValue1));
            string.Format("Player{0}RefreshCareerProjectValue2", ID).LifeEventDispatcherRaiseEvent(new KeyValuePair<int, int>(pre2, project.CurProjectValue2));
            string.Format("Player{0}ProcedureDescRefresh", ID).LifeEventDispatcherRaiseEvent(new List<string> { procedure });
            string.Format("Player{0}CareerCardChoose", ID).LifeEventDispatcherRaiseEvent();
        }

        internal static void SaveCareerProject(LifePlayer player, string action)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(player.CreateCareerEvent(action));
            App.Make<IEventStore>().Save(events);
        }
    }
}
