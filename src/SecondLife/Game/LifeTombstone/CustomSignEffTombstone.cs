namespace SecondLife.Game.LifeTombstone
{
    /// <summary>
    /// 签到墓碑奖励
    /// A sign-in reward that unlocks a tombstone style, by its ID.
    /// </summary>
    public class CustomSignEffTombstone
    {
        public string TombstoneGuid;
    }
}
