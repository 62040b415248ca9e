namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 车队资源效果
    /// What a team resource changes in the racer's career: the points, the salary, the team budget or the car's
    /// durability.
    /// </summary>
    public enum EnumRaceResult
    {
        Integral,
        Salary,
        RaceBudget,
        CarDurability,
    }
}
