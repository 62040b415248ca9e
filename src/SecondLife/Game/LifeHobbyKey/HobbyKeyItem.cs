using SecondLife.Game.LifeItem;
using UnityEngine;

namespace SecondLife.Game.LifeHobbyKey
{
    /// <summary>
    /// 爱好物品
    /// A thing a hobby makes a person wish for: the kind of goods (SelectItemDatabase) and the name of the item,
    /// and how many (count.y is the number wished; in the table, count is the range it is drawn from).
    /// </summary>
    public class HobbyKeyItem
    {
        public EnumItemType SelectItemDatabase;

        public string item;

        public Vector2Int count;
    }
}
