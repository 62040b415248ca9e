namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 手牌状态
    /// Whether a hand card can be played now: yes, no (what it asks does not hold), or only as an answer to the
    /// opponent's card (a counter card).
    /// </summary>
    public enum EnumCardState
    {
        Normal,
        Disable,
        Cancel,
    }
}
