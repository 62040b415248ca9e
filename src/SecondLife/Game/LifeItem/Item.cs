using System.Collections.Generic;
using System;
using SecondLife.Game.LifeEvent;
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

        /// <summary>Whether it makes a gift (to a person or to charity).</summary>
        public bool IsPresent = true;
        /// <summary>What using one does to the player (none: it is not used up).</summary>
        public List<LifeResult> Results = new List<LifeResult>();
        public bool IsSpecialUnit => !string.IsNullOrEmpty(SpecialUnit);

        public int CompareTo(Item other)
        {
            return string.CompareOrdinal(GUID, other?.GUID);
        }
    }
}
