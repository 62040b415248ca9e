namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 收获选择
    /// What the player takes at the start of a turn: cards from the draw pile or coins from the bank.
    /// </summary>
    public enum EnumHarvestChoice
    {
        DrawCard,
        GetCoin,
    }
}
