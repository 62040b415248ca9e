namespace SecondLife.Game.LifeWeekOrder
{
    /// <summary>
    /// 周目解锁
    /// What a playthrough count (week order) unlocks.
    /// </summary>
    public enum EnumWeekOrderUnlock
    {
        Talent,
        TombStoneChange,
    }
}
