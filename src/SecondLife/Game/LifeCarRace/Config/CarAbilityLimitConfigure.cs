namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 上限提升
    /// How much an overall upgrade raises the limits.
    /// </summary>
    public class CarAbilityLimitConfigure
    {
        public int value;
    }
}
