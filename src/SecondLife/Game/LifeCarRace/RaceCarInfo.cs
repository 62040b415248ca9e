using SecondLife.Data;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车信息
    /// The racer's car: its name and type, its class, what is left of its durability (0 to 100, worn in races and
    /// repaired for money) and its performance.
    /// </summary>
    public class RaceCarInfo
    {
        public const int HpMax = 100;

        public string CarName;

        public string CarTypeName;

        public RacingCarLevel carLevel;

        public OnIntChanged CurDurableLifeValue = new OnIntChanged(HpMax, 0, HpMax);

        public RaceCarPerformance Performance = new RaceCarPerformance();
    }
}
