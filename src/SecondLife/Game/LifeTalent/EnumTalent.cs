namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋槽
    /// The slots of the star map: the star body, and the three omens (power, wealth, life).
    /// </summary>
    public enum EnumTalent
    {
        StarBody,
        GodlySpeech,
        MidasTouch,
        LifeSavior,
    }
}
