using UnityEngine;

namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 成就计数
    /// How many times the player has done a thing the achievements count (passed the road test …), over all lives,
    /// kept in PlayerPrefs under its key.
    /// </summary>
    public class AchievementRecord
    {
        private readonly string m_Key;

        public AchievementRecord(string key)
        {
            m_Key = "AchievementRecord." + key;
        }

        public int Times => PlayerPrefs.GetInt(m_Key, 0);

        /// <summary>Counts the thing once more.</summary>
        public void Record()
        {
            PlayerPrefs.SetInt(m_Key, Times + 1);
            PlayerPrefs.Save();
        }
    }
}
