namespace SecondLife.API
{
    /// <summary>
    /// 领养结果
    /// Why an adoption fails: the player is too young, the home too small, the virtue or the money too little, or
    /// the child does not like the player enough.
    /// </summary>
    public enum EnumAdoptResult
    {
        NeedMoreAge,
        SmallHouse,
        VirtueNotEnough,
        NoMoney,
        ChildNotLike,
    }
}
