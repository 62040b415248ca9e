namespace SecondLife.API
{
    /// <summary>
    /// 卡牌品质
    /// How rare a game card is, from the common to the limited; its text is "[EnumCardRarity.Name]".
    /// </summary>
    public enum EnumCardRarity
    {
        Normal,
        ColorSide,
        SilverSide,
        SpecialBling,
        Limit,
    }
}
