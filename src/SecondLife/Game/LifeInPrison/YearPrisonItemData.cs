using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 本年监狱商店
    /// The goods of the prison market this year: each item, its price in prison points and how many are left.
    /// </summary>
    public class YearPrisonItemData
    {
        public List<PrisonItem> ResArranges = new List<PrisonItem>();

        public class PrisonItem
        {
            public EnumItemType ItemType;

            public string ItemGuid;

            public int Score;

            public int SurNumber;
        }
    }
}
