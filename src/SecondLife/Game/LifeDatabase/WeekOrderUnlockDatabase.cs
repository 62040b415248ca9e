using System.Collections.Generic;
using SecondLife.Game.LifeWeekOrder;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 周目解锁数据库
    /// What each playthrough count unlocks (table Data/WeekOrderUnlockDatabase.json).
    /// </summary>
    public class WeekOrderUnlockDatabase
    {
        public List<WeekOrderUnlockInfo> UnlockInfos = new List<WeekOrderUnlockInfo>();

        /// <summary>One reward: unlocked once the week order reaches WeekOrderNeed.</summary>
        public class WeekOrderUnlockInfo
        {
            public int WeekOrderNeed;

            public EnumWeekOrderUnlock Unlock;

            public string Desc;

            /// <summary>The picture while locked, and once unlocked.</summary>
            public AssetReferenceSprite Icon;

            public AssetReferenceSprite UnlockIcon;
        }
    }
}
