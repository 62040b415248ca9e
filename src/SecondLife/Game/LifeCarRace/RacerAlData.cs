namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 对手车手
    /// A rival in a race: the driver's name and the speed and durability of the car.
    /// </summary>
    public class RacerAlData
    {
        public string PlayerName;

        public int AlSpeed;

        public int AlDur;
    }
}
