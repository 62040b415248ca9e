namespace SecondLife.Model3D
{
    /// <summary>
    /// 动画播放方式
    /// How a model's motion plays: once, over and over, or once backwards.
    /// </summary>
    public enum AnimPlayMode
    {
        Once,
        Loop,
        Reverse,
    }
}
