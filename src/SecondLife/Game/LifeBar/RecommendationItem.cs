using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeBar
{
    /// <summary>
    /// 今日推荐
    /// One of the day's three picks of the coffee bar (an item) or the bar (a drink, with its tags and the strength
    /// drawn for the day), at its discounted price.
    /// </summary>
    public class RecommendationItem
    {
        public string ItemGuid;

        public EnumItemType ItemType;

        public int Price;

        public List<string> TagContent;

        public int AlcoholDegree;

        public RecommendationItem()
        {
        }

        public RecommendationItem(string itemGuid, EnumItemType itemType, int price, List<string> tagContent = null, int alcoholDegree = 0)
        {
            ItemGuid = itemGuid;
            ItemType = itemType;
            Price = price;
            TagContent = tagContent;
            AlcoholDegree = alcoholDegree;
        }
    }
}
