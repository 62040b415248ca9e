namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛道
    /// A track: its name and the seconds an average car takes for a lap.
    /// </summary>
    public class RaceMapConfig
    {
        public string GUID;

        public string MapName;

        public float LapSeconds;
    }
}
