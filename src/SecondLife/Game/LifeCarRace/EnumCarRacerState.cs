namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 车手状态
    /// Where the player stands with the racing team: never a racer, racing under contract, or left the team
    /// (CultivateFollowFleet: no longer a racer, may sign again).
    /// </summary>
    public enum EnumCarRacerState
    {
        None,
        CarRacer,
        CultivateFollowFleet,
    }
}
