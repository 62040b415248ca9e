using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeBar
{
    /// <summary>
    /// 酒吧商品
    /// What the bar serves (a drink or a snack): its name, icon, text and price, what it does to the one who has it,
    /// and its alcohol, from which each day's strength is drawn (a snack's sobers).
    /// </summary>
    public class BarItem
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Desc;

        public ItemPrice Price;

        public List<LifeResult> Results = new List<LifeResult>();

        /// <summary>The least and most alcohol (degrees) of a drink, or how much a snack sobers.</summary>
        public Vector2Int AlcoholContent;
    }
}
