using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 物品
    /// A row of the item table: what a shop sells and the bag holds. Items sort by their GUID.
    /// </summary>
    public class Item : IComparable<Item>
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Desc;

        public EnumItemType ItemType;

        /// <summary>The unit the item is counted in when it is not the usual one of its type (DescriptionDatabase.ItemUnit).</summary>
        public string SpecialUnit;

        public ItemPrice Price;

        /// <summary>The least and most a shop has of it in a year.</summary>
        public Vector2Int CanBuyNumEachYear;

        public bool IsSpecialUnit => !string.IsNullOrEmpty(SpecialUnit);

        public int CompareTo(Item other)
        {
            return string.CompareOrdinal(GUID, other?.GUID);
        }
    }
}
