namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 抽取天赋结果
    /// How a draw went: a new talent, a level more of one held, one already at its top level (part of the price is
    /// paid back), or refused for want of diamonds.
    /// </summary>
    public enum EnumDrawTalentFeedback
    {
        New,
        LevelUp,
        Repeat,
        NotEnoughDiamond,
    }
}
