using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋套装
    /// A constellation of talents: equipped together, two or more of them give the effect of that many (the
    /// first of SuitEffects for two, the next for three ...).
    /// </summary>
    public class TalentSuit
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public List<string> TalentGuids = new List<string>();

        public List<TalentEffect> SuitEffects = new List<TalentEffect>();
    }
}
