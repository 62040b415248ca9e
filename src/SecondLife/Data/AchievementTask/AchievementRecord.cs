using UnityEngine;

namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 成就记录
    /// How many times, over all lives, something worth an achievement happened; kept in PlayerPrefs under its key.
    /// </summary>
    public class AchievementRecord
    {
        private readonly string m_Key;

        public AchievementRecord(string key)
        {
            m_Key = "AchievementRecord." + key;
        }

        public int Times => PlayerPrefs.GetInt(m_Key, 0);

        /// <summary>Counts one more time, saved.</summary>
        public void Record()
        {
            PlayerPrefs.SetInt(m_Key, Times + 1);
            PlayerPrefs.Save();
        }
    }
}
