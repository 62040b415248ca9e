namespace SecondLife.Game.LifeYearData
{
    /// <summary>
    /// 年度数据
    /// Data that holds for one year of the life: Init draws its values when the year first asks for it.
    /// </summary>
    public interface IYearData
    {
        void Init();
    }
}
