using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Helper;

namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 亲友互动文本
    /// The texts of the interactions with a relative that are not tied to an appellation: the answers to an
    /// invitation, the phone calls and the money given ({0} the other's appellation, {1} the money).
    /// </summary>
    public class RelationshipInteractionDescription
    {
        public Dictionary<EnumInviteAnswer, List<string>> InviteDescs = new Dictionary<EnumInviteAnswer, List<string>>();

        public List<string> CallDescs = new List<string>();

        public List<string> GiveMoneyDescs = new List<string>();

        public string GetInviteDesc(LifePlayer player, EnumInviteAnswer answer)
        {
            return InviteDescs.TryGetValue(answer, out var texts) && texts.Count > 0 ? texts.GetRandomElement() : null;
        }

        public string GetCallDesc(LifePlayer player)
        {
            return CallDescs.Count > 0 ? CallDescs.GetRandomElement() : null;
        }

        public string GetGiveMoneyDesc(LifePlayer player)
        {
            return GiveMoneyDescs.GetRandomElement();
        }
    }
}
