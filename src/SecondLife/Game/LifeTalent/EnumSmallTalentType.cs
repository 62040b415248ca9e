namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 预兆天赋类型
    /// The kinds of omen talents, one for each omen slot.
    /// </summary>
    public enum EnumSmallTalentType
    {
        Power,
        Wealth,
        Life,
    }
}
