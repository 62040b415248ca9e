namespace SecondLife.Game.LifeDream
{
    /// <summary>
    /// 梦境结果
    /// What a dream item does to the dreamer: changes the property (an attribute of LifePlayer, or Money) by Value.
    /// </summary>
    public class DreamResult
    {
        public string Property;

        public int Value;
    }
}
