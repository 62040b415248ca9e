using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeStore
{
    /// <summary>
    /// 书店库存
    /// The book store's goods of the period: the books for sale (with their prices and stock) and the books on the
    /// reading shelf, kept by their GUIDs.
    /// </summary>
    public class BookStore : StoreBase
    {
        public BookStore(EnumItemType itemType) : base(itemType)
        {
        }

        /// <summary>The GUIDs of the books on the shelf, to read in the store.</summary>
        public List<string> bookShelfBooksGUIDs { get; set; } = new List<string>();
    }
}
