namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛车品质
    /// A car class, reached when speed plus durability come to needAbility, and the name of its type.
    /// </summary>
    public class RacingCarQuality
    {
        public RacingCarLevel racingCarLevel;

        public int needAbility;

        public string TypeName;
    }
}
