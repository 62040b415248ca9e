namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 升级项目
    /// An upgrade offered at the ability's value NeedValue: its cost, the years it takes (0: done at once, by one)
    /// and what it adds when its research ends.
    /// </summary>
    public class LevelUpProjectConfigure
    {
        public string Name;

        public int Cost;

        public int NeedTime;

        public int NeedValue;

        public int Value;
    }
}
