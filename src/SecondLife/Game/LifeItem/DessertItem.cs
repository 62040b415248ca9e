using System.Collections.Generic;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 甜品
    /// A dessert; its tags show on its shop tile and are what a gift of it pleases.
    /// </summary>
    public class DessertItem : Item
    {
        /// <summary>The words on the item's shop tile (two or three show).</summary>
        public List<string> TagContent = new List<string>();
    }
}
