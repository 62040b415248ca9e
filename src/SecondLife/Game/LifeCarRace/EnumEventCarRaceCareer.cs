namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车性能变化
    /// What a car upgrade changes: one of its abilities, or the limits of speed and durability (UpgradeCombinedAbility).
    /// </summary>
    public enum EnumEventCarRaceCareer
    {
        ChangeCarSpeed,
        ChangeCarSpeedDur,
        ChangeNavigationCost,
        ChangeNavigationUrray,
        ChangeSprayValue,
        ChangeSprayDur,
        UpgradeCombinedAbility,
    }
}
