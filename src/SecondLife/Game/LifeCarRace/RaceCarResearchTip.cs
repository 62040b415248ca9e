namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 研发项目
    /// An upgrade under research: its name, what it changes and by how much, and the years left until it is done.
    /// </summary>
    public class RaceCarResearchTip
    {
        public string name;

        public EnumEventCarRaceCareer eventCarRaceCareer;

        public int years;

        public int value;
    }
}
