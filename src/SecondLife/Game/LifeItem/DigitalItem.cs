using SecondLife.API;
using UnityEngine;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 数码产品
    /// A digital product of the digital store. A limited-edition phone is sold under its name with a generated
    /// model number (a number of StartGenerationArea) and the suffix.
    /// </summary>
    public class DigitalItem : Item
    {
        public EnumDigitalItem DigitalItemType;

        public EnumDigitalTimeStyle TimeStyle;

        public Vector2Int StartGenerationArea;

        public string PossibleSuffix;
    }
}
