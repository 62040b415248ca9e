using System.Collections.Generic;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 零食
    /// A snack or drink of the snack shop and the supermarket; its tags show on its shop tile.
    /// </summary>
    public class SnacksItem : Item
    {
        /// <summary>The words on the item's shop tile (two or three show).</summary>
        public List<string> TagContent = new List<string>();
    }
}
