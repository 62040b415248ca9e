namespace SecondLife.Game.LifeTombstone
{
    /// <summary>
    /// 墓碑解锁方式
    /// How a tombstone style is unlocked: free from the start, for diamonds (Code), by watching ads, or as a sign-in
    /// reward.
    /// </summary>
    public enum EnumTombstoneTypeUnlock
    {
        Default,
        Code,
        NoWarAd,
        SignIn,
    }
}
