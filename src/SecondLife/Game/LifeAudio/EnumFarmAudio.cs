namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 农场音效
    /// The sounds of the farm.
    /// AudioManager plays a value from the clip EnumFarmAudio/ followed by the value's name.
    /// </summary>
    public enum EnumFarmAudio
    {
        Curing,
        FarmLvUp,
        FarmMain,
        ManyYearsCropsHarvest,
        Plante,
        RemovePlant,
    }
}
