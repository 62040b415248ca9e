using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeTombstone
{
    /// <summary>
    /// 墓碑样式
    /// A tombstone style: its ID, name, text, picture, how it is unlocked and what that takes (the diamonds, or the
    /// ads to watch).
    /// </summary>
    public class TombstoneTypeItems
    {
        public string GUID;

        public string Name;

        public string Desc;

        public AssetReferenceSprite Icon;

        public EnumTombstoneTypeUnlock TombstoneTypeUnlock;

        public int Count;
    }
}
