/*
 * Shows a list of job offers the player can apply for, and handles the application. Each time the
 * panel opens, the cached scroll items are cleared and a new set of offers is fetched from the
 * player. Each offer is rendered by the base form with a callback into ChooseJob. A successful
 * application stores the job on the player, shows a dialog, records history and returns to the
 * main canvas. A failed one only shows a dialog and records history.
 */
using TMPro;
using SecondLife.Data;
using static SecondLife.Data.Life;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using CancellationToken = System.Threading.CancellationToken;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;
using CatLib;
using SecondLife.Game.LifeCareer;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static SecondLife.Data.LifePlayer;

namespace HotFixUIForm
{
	[UIPrefabName("GeneralActivityUIForm")]
    /// <summary>
    /// 找工作界面
    /// </summary>
    public class FindJobsPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// The title is set once at init, while OnOpen rebuilds only the list.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Loc.GS("[FindJobsPanel.canChooseJob]");
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Clearing first means each open shows a newly drawn set rather than appending to the
            // previous items.
            ClearScrollAndCache();
            LoadItems();
        }

        private void LoadItems()
        {
            // The first argument is drawn from the IFixedRandom service between 3 and 5 each time
            // the panel opens, so reopening can give a different set.
            var list = SelfPlayer.FindAvailableJobs(App.Make<IFixedRandom>().Range(3, 5, false), 2);
            foreach (var jobInfo in list)
            {
                LoadTalentMarketJob(jobInfo, jobSelected =>
                {
                    ChooseJob(jobSelected);
                }, true);
            }
        }

        //应聘工作
        private void ChooseJob(SecondLife.Data.LifePlayer.FindJobInfo jobInfo)
        {
            // The requirement check uses both the selected job and its career, so the same job can
            // pass or fail depending on which career it belongs to.
            if (Job.IsJobRequirementReached(SelfPlayer, jobInfo.Job, jobInfo.Career))
            {
                SelfPlayer.PlayerGetJobEvent(jobInfo.Career.GUID, jobInfo.Job.Id, jobInfo.Company, jobInfo.Salary);
                var title = string.Format(Loc.GS("[FindJobsPanel.foundJobDesc]"), jobInfo.Company, jobInfo.Job.Name);
                DialogFactory.Dialog().SetTitle(Loc.GS("[FindJobsPanel.foundJob]")).AddText(title).Show(EnumDialogPriorityType.Single);
                CurrentLife.HistoryRecordAdd(title);
                // The identity button is told to refresh before every form is closed, so the main
                // canvas shows the new job.
                CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
                CoreHotFix.UI.CloseAll(closePanelLock: false);
                // Closing all forms and then opening MainCanvasPanel returns the player to the
                // main screen once hired.
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
            }
            else
            {
                // On failure the panel stays open, so another offer from the same list can still
                // be tried.
                DialogFactory.Dialog().SetTitle(ConstantVariable.Constant.LocStr.BadNew).AddText(string.Format(Loc.GS("[TalentMarketPanel.FindJobFailFormat]"), jobInfo.Company,jobInfo.Job.Name)).Show(EnumDialogPriorityType.Single);
                CurrentLife.HistoryRecordAdd(string.Format(Loc.GS("[TalentMarketPanel.FindJobFailHistoryFormat]"), jobInfo.Company,jobInfo.Job.Name));
            }
        }
    }
}
