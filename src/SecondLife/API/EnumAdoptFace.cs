namespace SecondLife.API
{
    /// <summary>
    /// 福利院儿童表情
    /// How an orphanage child looks at the player: angry (fondness under 30), normal, happy (over 60).
    /// </summary>
    public enum EnumAdoptFace
    {
        Angry,
        Normal,
        Happy,
    }
}
