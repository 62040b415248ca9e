namespace SecondLife.Model3D
{
    /// <summary>
    /// 模型动作
    /// The motions a person's model plays.
    /// </summary>
    public enum EnumModelMotion
    {
        Idle,
        Anim_Agree,
        Anim_Daze,
        Anim_shine,
    }
}
