namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物反馈触发方式
    /// How the player touched the pet: one tap, or a second tap straight after the first.
    /// </summary>
    public enum EnumFeedbackInvoke
    {
        Single,
        Double,
    }
}
