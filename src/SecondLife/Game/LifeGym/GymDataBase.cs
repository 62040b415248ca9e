using SecondLife.API;
using System.Collections.Generic;

namespace SecondLife.Game.LifeGym
{
    /// <summary>
    /// 健身房表
    /// The gym's membership cards and workouts (Data/GymDataBase.json), and the chance in percent that a city's gym
    /// closes for a year.
    /// </summary>
    public class GymDataBase
    {
        public List<GymMembershipCard> MembershipCards = new List<GymMembershipCard>();

        public List<GymOrdinaryProject> OrdinaryProjects = new List<GymOrdinaryProject>();

        public List<GymSpecialProject> SpecialProjects = new List<GymSpecialProject>();

        public int CloseProbability;

        public GymMembershipCard GetMembershipCard(EnumGymMembershipCard type)
        {
            return MembershipCards.Find(o => o.Type == type);
        }

        public GymOrdinaryProject GetGymOProjectDataByName(string name)
        {
            return OrdinaryProjects.Find(o => o.Name == name);
        }

        public GymSpecialProject GetGymSProjectDataByName(string name)
        {
            return SpecialProjects.Find(o => o.Name == name);
        }
    }
}
