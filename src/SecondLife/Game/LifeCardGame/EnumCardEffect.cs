namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌效果
    /// What a card does: hurt the opponent, heal its owner, take coins from the bank or the opponent, win prestige,
    /// draw cards, or take back the last card of its owner's discard heap.
    /// </summary>
    public enum EnumCardEffect
    {
        Damage,
        Heal,
        GainCoin,
        StealCoin,
        Prestige,
        DrawCard,
        Recycle,
    }
}
