namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 报名赛事
    /// A race the racer signed up for this year (or ran, in the history): the race of the calendar, its name, city and
    /// tier, whether it was run, and the place the racer came in (1 first).
    /// </summary>
    public class CarRaceMatch
    {
        public string Guid;

        public string Name;

        public string CityName;

        public EnumRacingMatchLevel RacingMatchLevel;

        public EnumCarRaceMatchState MatchState;

        public int RankNum;
    }
}
