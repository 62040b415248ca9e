using System;
using Newtonsoft.Json;
using SecondLife.Game.LifeDatabase;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋数据
    /// A talent the player holds: which one, whether it is a star body, and the level it has been raised to.
    /// </summary>
    public class TalentData
    {
        public string TalentGuid;

        public bool IsBig;

        /// <summary>The level held, from 1.</summary>
        public int FactLv;

        /// <summary>The level whose effect applies (a star body's effects are read at this level).</summary>
        [JsonIgnore]
        public int EffectLv => Math.Min(FactLv, GetBaseTalentConfig().Effects.Count);

        public bool IsBigTalent()
        {
            return IsBig;
        }

        public BaseTalentConfig GetBaseTalentConfig()
        {
            return DatabaseSet.GetDatabase<TalentDatabase>().GetBaseTalentConfig(IsBig, TalentGuid);
        }

        public T GeTalentConfig<T>() where T : BaseTalentConfig
        {
            return GetBaseTalentConfig() as T;
        }

        /// <summary>The text of the effect at the level held.</summary>
        public string GetCurLvDesc()
        {
            return GetBaseTalentConfig().Effects[EffectLv - 1].Desc;
        }

        /// <summary>The text of an omen's effect at the level lv (0 to its top level + 1).</summary>
        public string GetSmallLvDesc(int lv)
        {
            return GetSmallLvEffect(lv).Desc;
        }

        /// <summary>An omen's effect at the level lv, kept within the levels of its table.</summary>
        public TalentEffect GetSmallLvEffect(int lv)
        {
            var effects = GetBaseTalentConfig().Effects;
            return effects[Math.Max(0, Math.Min(lv, effects.Count - 1))];
        }
    }
}
