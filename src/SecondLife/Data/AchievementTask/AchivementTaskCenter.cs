using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;

namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 成就任务中心
    /// The diamonds (the currency that outlives a life) and the progress that tasks count: how many times each
    /// EnumTaskJudge has happened. Both are kept in PlayerPrefs.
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

        /// <summary>The diamonds the player holds.</summary>
        public long DiamondNum { get; private set; }

        /// <summary>
        /// Counts one more time that judge happened (args say what it was about: the market function and item type,
        /// the stage reached …) and saves the count.
        /// </summary>
        public void TaskCheck(EnumTaskJudge judge, params object[] args)
        {
            m_Progress.TryGetValue(judge, out var times);
            m_Progress[judge] = times + 1;
            PlayerPrefs.SetString(ProgressKey, JsonConvert.SerializeObject(m_Progress));
            PlayerPrefs.Save();
        }

        /// <summary>How many times the judge has happened.</summary>
        public int GetProgress(EnumTaskJudge judge)
        {
            return m_Progress.TryGetValue(judge, out var times) ? times : 0;
        }

        /// <summary>
        /// Adds num diamonds (a negative num spends them), saves them and tells the open panels (UI message
        /// RefreshDiamondNum); with showTip a dialog tells the player how many were gained.
        /// </summary>
        public void ChangeDiamondNum(long num, bool showTip = false)
        {
            DiamondNum += num;
            PlayerPrefs.SetString(DiamondKey, DiamondNum.ToString());
            PlayerPrefs.Save();
            CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshDiamondNum);
            if (showTip)
            {
                DialogFactory.Dialog()
                    .SetTitle("钻石")
                    .AddText($"获得{num}钻石")
                    .AddOption(Constant.LocStr.OK)
                    .Show();
            }
        }
    }
}
