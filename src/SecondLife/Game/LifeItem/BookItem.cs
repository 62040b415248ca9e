using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 书籍
    /// A book of the book stores and the supermarket; its tags show on its shop tile.
    /// </summary>
    public class BookItem : Item
    {
        /// <summary>The words on the item's shop tile (two or three show).</summary>
        public List<string> TagContent = new List<string>();
        /// <summary>The ages (from, to) at which it can be read.</summary>
        public Vector2Int UsageRange = new Vector2Int(0, 200);
    }
}
