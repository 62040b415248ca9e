using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋配置
    /// A talent of the table: its ID, name, words of praise, text, icon and its effect at each level.
    /// </summary>
    public abstract class BaseTalentConfig
    {
        public string GUID;

        public string Name;

        public string NiceWord;

        public string Desc;

        public AssetReferenceSprite Icon;

        public List<TalentEffect> Effects = new List<TalentEffect>();

        /// <summary>The highest level the talent can be raised to.</summary>
        public abstract int MaxLv { get; }
    }
}
