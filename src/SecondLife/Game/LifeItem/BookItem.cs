using System.Collections.Generic;
using UnityEngine;
using SecondLife.Game.LifeEvent;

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

        /// <summary>What the reader is told of the book when reading it on the store's shelf.</summary>
        public string DialogContent;

        /// <summary>What reading the book does to the reader.</summary>
        public List<LifeResult> BonusResult = new List<LifeResult>();
    }
}
