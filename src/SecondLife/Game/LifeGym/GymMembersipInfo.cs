using SecondLife.API;
using Newtonsoft.Json;

namespace SecondLife.Game.LifeGym
{
    /// <summary>
    /// 会员卡信息
    /// The membership card the player holds: its kind and name, the years left (a lifetime card has no end) and the
    /// free special projects it came with and has left.
    /// </summary>
    public class GymMembersipInfo
    {
        [JsonProperty]
        public EnumGymMembershipCard MembershipCardType { get; internal set; }

        [JsonProperty]
        public string MembershipCardName { get; internal set; }

        [JsonProperty]
        public int YearLeft { get; internal set; }

        [JsonProperty]
        public int ExperienceCardNum { get; internal set; }

        [JsonProperty]
        public int LeftExperienceCardNum { get; set; }
    }
}
