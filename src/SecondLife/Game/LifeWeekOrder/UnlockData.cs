using SecondLife.Data;
using SecondLife.Game.LifeDatabase;

namespace SecondLife.Game.LifeWeekOrder
{
    /// <summary>
    /// 解锁数据
    /// What the playthroughs have unlocked: a reward of WeekOrderUnlockDatabase is unlocked once the current life's
    /// week order reaches its need.
    /// </summary>
    public class UnlockData
    {
        /// <summary>Talents may be picked on the star map before a new life.</summary>
        public bool UnLockTalent => IsUnlocked(EnumWeekOrderUnlock.Talent);

        /// <summary>The tombstone may be changed.</summary>
        public bool UnLockTombStoneChange => IsUnlocked(EnumWeekOrderUnlock.TombStoneChange);

        private static bool IsUnlocked(EnumWeekOrderUnlock unlock)
        {
            var info = DatabaseSet.GetDatabase<WeekOrderUnlockDatabase>().UnlockInfos.Find(i => i.Unlock == unlock);
            return Life.CurrentLife.CurrentWeekOrder >= info.WeekOrderNeed;
        }
    }
}
