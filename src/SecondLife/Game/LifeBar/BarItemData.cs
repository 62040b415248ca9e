using System.Collections.Generic;

namespace SecondLife.Game.LifeBar
{
    /// <summary>
    /// 酒吧菜单项
    /// A line of the bar's menu of the day: the drink or snack (GUID), its price, the strength drawn for the day
    /// (ExtraData: a drink's alcohol, a snack's sobering) and a drink's tags.
    /// </summary>
    public class BarItemData
    {
        public bool IsDrink;

        public string GUID;

        public int Price;

        public int ExtraData;

        public List<string> Tags;
    }
}
