namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业卡牌
    /// A card played on a step of a career project: its title and text, the project resources it takes (negative) or
    /// brings (positive), and what it adds to the project's two values.
    /// </summary>
    public class CareerCard
    {
        public string Title;

        public string Content;

        public int ResourceCost;

        public int Value1Result;

        public int Value2Result;
    }
}
