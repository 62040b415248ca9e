using Newtonsoft.Json;
using SecondLife.Game.LifePlayerTalent;
using SecondLife.Game.LifeTombstone;

namespace SecondLife.Data.DailySign
{
    /// <summary>
    /// 签到奖励
    /// One reward of a sign-in day: Num diamonds, or the talent or tombstone style of Guid.
    /// </summary>
    public class SignEffectValue
    {
        public EnumSignEffect SignEffect;

        public long Num;

        public string Guid;

        public bool IsBigTalent;

        /// <summary>The reward's details: a CustomSignEffTalent or a CustomSignEffTombstone; null for diamonds.</summary>
        [JsonIgnore]
        public object Para
        {
            get
            {
                switch (SignEffect)
                {
                    case EnumSignEffect.Talent:
                        return new CustomSignEffTalent { IsBigTalent = IsBigTalent, TalentGuid = Guid };
                    case EnumSignEffect.Tombstone:
                        return new CustomSignEffTombstone { TombstoneGuid = Guid };
                    default:
                        return null;
                }
            }
        }
    }
}
