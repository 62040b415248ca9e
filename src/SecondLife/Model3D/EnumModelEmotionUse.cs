namespace SecondLife.Model3D
{
    /// <summary>
    /// 表情用途
    /// How a model shows an emotion: Idle keeps it as the standing face, Once plays it and goes back.
    /// </summary>
    public enum EnumModelEmotionUse
    {
        Idle,
        Once,
    }
}
