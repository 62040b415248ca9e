using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;

namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 成就任务中心
    /// The diamonds (the currency that outlives a life) and the progress that tasks count: how many times each
    /// EnumTaskJudge has happened; the special tasks (each claimed once) and the day's daily tasks (drawn anew
    /// each day, their progress counted from the draw). All are kept in PlayerPrefs.
    /// </summary>
    public class AchivementTaskCenter
    {
        private const string DiamondKey = "DiamondNum";

        private const string ProgressKey = "AchivementTaskProgress";

        private readonly Dictionary<EnumTaskJudge, int> m_Progress;

        public AchivementTaskCenter()
        {
            DiamondNum = long.Parse(PlayerPrefs.GetString(DiamondKey, "0"));
            var json = PlayerPrefs.GetString(ProgressKey, null);
            m_Progress = json == null
                ? new Dictionary<EnumTaskJudge, int>()
                : JsonConvert.DeserializeObject<Dictionary<EnumTaskJudge, int>>(json);
        }

        /// <summary>The day's daily tasks, and the special tasks claimed.</summary>
        private DailyTasks m_DailyTasks;

        private List<int> m_ClaimedSpecialTasks;

        private static TaskDatabase Tasks => DatabaseSet.GetDatabase<TaskDatabase>();

        /// <summary>The road tests passed.</summary>
        public AchievementRecord DriveTestTime { get; } = new AchievementRecord(nameof(DriveTestTime));

        /// <summary>The times the player went on the super brain and won it.</summary>
        public AchievementRecord JoinSuperbrainTime { get; } = new AchievementRecord(nameof(JoinSuperbrainTime));

        public AchievementRecord GetSuperbrainChampTime { get; } = new AchievementRecord(nameof(GetSuperbrainChampTime));

        /// <summary>The diamonds the player holds.</summary>
        public long DiamondNum { get; private set; }

        /// <summary>
        /// Counts one more time that judge happened (args say what it was about: the market function and item type,
        /// the stage reached …) and saves the count; a special or daily task of the judge that reaches its need with
        /// it is told (TaskFinish).
        /// </summary>
        public void TaskCheck(EnumTaskJudge judge, params object[] args)
        {
            m_Progress.TryGetValue(judge, out var times);
            m_Progress[judge] = times + 1;
            PlayerPrefs.SetString(ProgressKey, JsonConvert.SerializeObject(m_Progress));
            PlayerPrefs.Save();
            LoadTasks();
            var tasks = Tasks.SpecialTasks.Concat(Tasks.DailyTasks.Where(t => m_DailyTasks.Tasks.Exists(d => d.ID == t.ID)));
            if (tasks.Any(t => t.Judge == judge && GetTaskProgress(t) == t.Need))
            {
                Constant.UIMsg.TaskFinish.LifeEventDispatcherRaiseEvent();
            }
        }

        /// <summary>How many times the judge has happened.</summary>
        public int GetProgress(EnumTaskJudge judge)
        {
            return m_Progress.TryGetValue(judge, out var times) ? times : 0;
        }

        /// <summary>
        /// Adds num diamonds (a negative num spends them), saves them and tells the open panels (UI message
        /// RefreshDiamondNum, with the new number); with showTip a dialog tells the player how many were gained.
        /// </summary>
        public void ChangeDiamondNum(long num, bool showTip = false)
        {
            DiamondNum += num;
            PlayerPrefs.SetString(DiamondKey, DiamondNum.ToString());
            PlayerPrefs.Save();
            CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshDiamondNum, DiamondNum);
            if (showTip)
            {
                DialogFactory.Dialog()
                    .SetTitle("钻石")
                    .AddText($"获得{num}钻石")
                    .AddOption(Constant.LocStr.OK)
                    .Show();
            }
        }

        /// <summary>Draws the day's daily tasks when the day has none yet (the first look on a new day).</summary>
        public UniTask PanelCheckRefreshTasks()
        {
            LoadTasks();
            if (m_DailyTasks.Date != DateTime.Now.ToString("yyyy-MM-dd"))
            {
                DrawDailyTasks();
            }
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The tasks of the list saved under key (Constant.DBKey.SpecialTasksData or DailyTasksData), each with
        /// whether it is done and whether its reward was claimed.
        /// </summary>
        public Dictionary<TaskUnion, KeyValuePair<bool, bool>> GetTasksData(string key)
        {
            LoadTasks();
            var result = new Dictionary<TaskUnion, KeyValuePair<bool, bool>>();
            if (key == Constant.DBKey.SpecialTasksData)
            {
                foreach (var task in Tasks.SpecialTasks)
                {
                    result[task] = new KeyValuePair<bool, bool>(GetTaskProgress(task) >= task.Need, m_ClaimedSpecialTasks.Contains(task.ID));
                }
                return result;
            }
            foreach (var daily in m_DailyTasks.Tasks)
            {
                var task = Tasks.DailyTasks.Find(t => t.ID == daily.ID);
                result[task] = new KeyValuePair<bool, bool>(GetTaskProgress(task) >= task.Need, daily.Claimed);
            }
            return result;
        }

        /// <summary>How many times the task's judge has happened: in all for a special task, since the draw for a daily one.</summary>
        public int GetTaskProgress(TaskUnion task)
        {
            LoadTasks();
            m_Progress.TryGetValue(task.Judge, out var times);
            var daily = m_DailyTasks.Tasks.Find(t => t.ID == task.ID);
            return Tasks.DailyTasks.Contains(task) && daily != null ? times - daily.Base : times;
        }

        /// <summary>
        /// Claims the diamonds of a done task not claimed yet (the panel counts them up itself, so no refresh
        /// message is sent) and tells the top bar (ManualGetTaskReward); false when it can't be claimed.
        /// </summary>
        public bool GetTaskReward(TaskUnion task)
        {
            LoadTasks();
            var daily = m_DailyTasks.Tasks.Find(t => t.ID == task.ID);
            bool isDaily = Tasks.DailyTasks.Contains(task);
            bool claimed = isDaily ? daily == null || daily.Claimed : m_ClaimedSpecialTasks.Contains(task.ID);
            if (claimed || GetTaskProgress(task) < task.Need)
            {
                return false;
            }
            if (isDaily)
            {
                daily.Claimed = true;
            }
            else
            {
                m_ClaimedSpecialTasks.Add(task.ID);
            }
            SaveTasks();
            DiamondNum += task.DiamondAward;
            PlayerPrefs.SetString(DiamondKey, DiamondNum.ToString());
            PlayerPrefs.Save();
            Constant.UIMsg.ManualGetTaskReward.LifeEventDispatcherRaiseEvent();
            return true;
        }

        /// <summary>Draws new daily tasks in place of the day's (the reward of a refresh ad) and tells the task panel (TasksAdRefresh).</summary>
        public void AdRefreshTasks()
        {
            LoadTasks();
            DrawDailyTasks();
            Constant.UIMsg.TasksAdRefresh.LifeEventDispatcherRaiseEvent();
        }

        /// <summary>Plays the diamond ad; once watched, its diamonds are given with a tip.</summary>
        public UniTask WatchDiamondAd()
        {
            CustomHelper.ShowReward("钻石", () => ChangeDiamondNum(Tasks.AdDiamondAward, true));
            return UniTask.CompletedTask;
        }

        private void DrawDailyTasks()
        {
            var drawn = Tasks.DailyTasks.GetRandomSpecificNumElement(Tasks.DailyTaskCount, null, true);
            m_DailyTasks = new DailyTasks { Date = DateTime.Now.ToString("yyyy-MM-dd") };
            foreach (var task in drawn)
            {
                m_Progress.TryGetValue(task.Judge, out var times);
                m_DailyTasks.Tasks.Add(new DailyTask { ID = task.ID, Base = times });
            }
            SaveTasks();
        }

        private void LoadTasks()
        {
            if (m_DailyTasks != null)
            {
                return;
            }
            var daily = PlayerPrefs.GetString(Constant.DBKey.DailyTasksData, null);
            m_DailyTasks = daily == null ? new DailyTasks() : JsonConvert.DeserializeObject<DailyTasks>(daily);
            var special = PlayerPrefs.GetString(Constant.DBKey.SpecialTasksData, null);
            m_ClaimedSpecialTasks = special == null ? new List<int>() : JsonConvert.DeserializeObject<List<int>>(special);
        }

        private void SaveTasks()
        {
            PlayerPrefs.SetString(Constant.DBKey.DailyTasksData, JsonConvert.SerializeObject(m_DailyTasks));
            PlayerPrefs.SetString(Constant.DBKey.SpecialTasksData, JsonConvert.SerializeObject(m_ClaimedSpecialTasks));
            PlayerPrefs.Save();
        }

        /// <summary>The day's daily tasks: the day they were drawn and each task.</summary>
        private class DailyTasks
        {
            public string Date;

            public List<DailyTask> Tasks = new List<DailyTask>();
        }

        /// <summary>A daily task: its ID, the count of its judge when it was drawn, and whether it was claimed.</summary>
        private class DailyTask
        {
            public int ID;

            public int Base;

            public bool Claimed;
        }
    }
}
