using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDream
{
    /// <summary>
    /// 梦境物品
    /// An item of a dream land: its ID, name, icon, the words it answers with, and what it does to the dreamer
    /// (null for nothing).
    /// </summary>
    public class StrangeDreamLots
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Content;

        public List<DreamResult> Results;
    }
}
