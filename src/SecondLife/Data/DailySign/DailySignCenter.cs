using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using CatLib;
using SecondLife.Data.AchievementTask;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePlayerTalent;
using SecondLife.Game.LifeTalent;
using SecondLife.Game.LifeTombstone;
using SecondLife.Helper;

namespace SecondLife.Data.DailySign
{
    /// <summary>
    /// 每日签到
    /// The seven-day sign-in: each new calendar day offers the next day of the week's rewards, once. The state is kept
    /// in PlayerPrefs, so it outlives a life.
    /// </summary>
    public class DailySignCenter
    {
        private const string SaveKey = "DailySign";

        private const int DaysInWeek = 7;

        private readonly SignState m_State;

        public DailySignCenter()
        {
            var json = PlayerPrefs.GetString(SaveKey, null);
            m_State = json == null ? new SignState() : JsonConvert.DeserializeObject<SignState>(json);
        }

        /// <summary>The days of this week offered so far (1 to 7), each with whether its reward has been claimed.</summary>
        public Dictionary<int, bool> DayRewardGetStateDic => m_State.Days;

        /// <summary>
        /// True when the sign panel should be shown: the first check on a calendar day offers the next day of the week
        /// (a new week starts after day 7) and answers true; every later check that day answers false.
        /// </summary>
        public UniTask<bool> CheckShowSign()
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            if (m_State.LastSignDate == today)
            {
                return UniTask.FromResult(false);
            }
            if (m_State.Days.Count >= DaysInWeek)
            {
                m_State.Days.Clear();
            }
            m_State.Days[m_State.Days.Count + 1] = false;
            m_State.LastSignDate = today;
            PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(m_State));
            PlayerPrefs.Save();
            return UniTask.FromResult(true);
        }

        /// <summary>Debug: offers the next day of the week at once, as if a day had passed since the last sign-in.</summary>
        public void DebugSetSignDay()
        {
            m_State.LastSignDate = null;
            CheckShowSign();
        }

        /// <summary>
        /// Claims the rewards of the day of this week: diamonds, a talent, or a tombstone style unlocked for the
        /// current life. False when the day is not offered yet or was claimed.
        /// </summary>
        public bool GetSignReward(int day)
        {
            if (!m_State.Days.TryGetValue(day, out bool claimed) || claimed)
            {
                return false;
            }
            m_State.Days[day] = true;
            PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(m_State));
            PlayerPrefs.Save();
            var union = DatabaseSet.GetDatabase<SignDatabase>().SignDayUnions.Find(u => u.ID == day);
            foreach (var effect in union.SignEffectValues)
            {
                switch (effect.Para)
                {
                    case CustomSignEffTalent talent:
                        App.Make<TalentCenter>().AddTalent(talent.IsBigTalent, talent.TalentGuid);
                        break;
                    case CustomSignEffTombstone tombstone:
                        int idx = DatabaseSet.GetDatabase<TombstoneTypeDataBase>().TombstoneTypeItems.FindIndex(t => t.GUID == tombstone.TombstoneGuid);
                        if (idx >= 0 && Life.CurrentLife != null)
                        {
                            LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, idx, EnumTombstoneEvent.UnlockTombStone);
                        }
                        break;
                    default:
                        App.Make<AchivementTaskCenter>().ChangeDiamondNum(effect.Num);
                        break;
                }
            }
            return true;
        }

        /// <summary>What is saved: the day the sign-in was last offered and this week's days.</summary>
        private class SignState
        {
            public string LastSignDate;

            public Dictionary<int, bool> Days = new Dictionary<int, bool>();
        }
    }
}
