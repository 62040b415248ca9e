using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeAchievement
{
    /// <summary>
    /// 成就卡组
    /// A set of the collection book: its name, its icon and its achievement cards.
    /// </summary>
    public class AchievementUnion
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public List<AchievementCard> AchievementCards = new List<AchievementCard>();
    }
}
