namespace SecondLife.API
{
    /// <summary>
    /// 卡牌类型
    /// What a game card is: a hero, an equipment, a prop, a recruitment or a side quest; its text is "[EnumCardType.Name]".
    /// </summary>
    public enum EnumCardType
    {
        Hero,
        Equip,
        Prop,
        Recruitment,
        SideQuest,
    }
}
