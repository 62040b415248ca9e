namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 星体效果类型
    /// How a star body bends the omens: it raises them, balances them, or weighs on them (Malus).
    /// </summary>
    public enum EnumBigTalentEffectType
    {
        Bonus,
        Balance,
        Malus,
    }
}
