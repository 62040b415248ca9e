namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业
    /// A career of the career table, its jobs ranked from the lowest.
    /// </summary>
    public class Career
    {
        public string GUID;
    }
}
