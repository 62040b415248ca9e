using SecondLife.API;
namespace SecondLife.Game.LifeGym
{
    /// <summary>
    /// 会员卡种类
    /// A membership card the gym sells: its name, price, the years it lasts (0 for a lifetime) and the free
    /// special projects it comes with.
    /// </summary>
    public class GymMembershipCard
    {
        public EnumGymMembershipCard Type;

        public string Name;

        public long Price;

        public int Years;

        public int ExperienceCardNum;
    }
}
