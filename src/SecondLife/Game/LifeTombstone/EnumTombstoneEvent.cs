namespace SecondLife.Game.LifeTombstone
{
    /// <summary>
    /// 墓碑事件
    /// What happens to a tombstone style: it is unlocked, or put in use.
    /// </summary>
    public enum EnumTombstoneEvent
    {
        UnlockTombStone,
        ChangeTombStone,

        /// <summary>No tombstone style: the player's commonweal value grows instead.</summary>
        None,
    }
}
