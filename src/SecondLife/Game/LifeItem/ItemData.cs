using System;
using SecondLife.Data;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 持有物品
    /// Items of one kind that the life holds: the item (its type and GUID in the item table), the name it was
    /// bought under, how many and the section of the bag it is kept in.
    /// </summary>
    public class ItemData
    {
        public string GUID;

        public EnumItemType ItemType;

        public string Name;

        public int HoldCount;

        /// <summary>A note on the items kept with them (empty for none).</summary>
        public string Des;

        public EnumBackpackItemType backpackItemType;

        /// <summary>True for what was got in prison, the only things usable there.</summary>
        public bool IsPrison;

        /// <summary>What one cost when they were got.</summary>
        public int Price;
        /// <summary>How many of them are kept in the strongbox (Life.HoldBoxItem).</summary>
        public int BoxHoldCount;
        /// <summary>The year of the life (Life.GameTime) they were last got in.</summary>
        public int GetTime;
        /// <summary>The section of the bag's list they are counted in.</summary>
        public EnumBackpack Backpack => (EnumBackpack)Enum.Parse(typeof(EnumBackpack), backpackItemType.ToString());
        /// <summary>Whether they may be given away (as a gift or to charity): not what was got in prison.</summary>
        public virtual bool IsCanGive => !IsPrison;
        /// <summary>The years food and medicine keep (0: they keep for ever).</summary>
        public int ShelfLife
        {
            get
            {
                switch (ItemType)
                {
                    case EnumItemType.Snacks:
                    case EnumItemType.Drinks:
                        return 2;
                    case EnumItemType.DryGoods:
                    case EnumItemType.Drugstore:
                        return 3;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>The years left before they go off (ShelfLife above 0 only).</summary>
        public int YearsLeft => GetTime + ShelfLife - Life.CurrentLife.GameTime;
        /// <summary>True once food or medicine has gone off.</summary>
        public bool IsExpired()
        {
            return ShelfLife > 0 && YearsLeft <= 0;
        }
        /// <summary>A holding of the kind that items of this type are kept as (a bag as BagData …).</summary>
        public static ItemData Create(EnumItemType itemType)
        {
            switch (itemType)
            {
                case EnumItemType.Bags:
                    return new BagData();
                case EnumItemType.StrongBox:
                    return new StrongBoxData();
                case EnumItemType.Digital:
                    return new DigitalProductItemData();
                case EnumItemType.Lucky:
                    return new LuckyData();
                case EnumItemType.Book:
                    return new BookData();
                case EnumItemType.Card:
                    return new CardItemData();
                default:
                    return new ItemData();
            }
        }
        /// <summary>The section of the bag that items of this type go to.</summary>
        public static EnumBackpackItemType GetBackpackItemType(EnumItemType itemType)
        {
            switch (itemType)
            {
                case EnumItemType.Snacks:
                case EnumItemType.Drinks:
                case EnumItemType.DryGoods:
                    return EnumBackpackItemType.Food;
                case EnumItemType.Book:
                    return EnumBackpackItemType.Books;
                case EnumItemType.Drugstore:
                    return EnumBackpackItemType.Medicine;
                case EnumItemType.Clothing:
                    return EnumBackpackItemType.Cloths;
                case EnumItemType.Bags:
                case EnumItemType.StrongBox:
                case EnumItemType.Digital:
                    return EnumBackpackItemType.Equip;
                default:
                    return EnumBackpackItemType.Sundry;
            }
        }
    }
}
