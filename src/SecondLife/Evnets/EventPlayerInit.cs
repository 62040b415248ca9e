using SecondLife.API;
using SecondLife.Data.LifeCity;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 角色创建事件
    /// A player came into the life with these name, appellation, age, attributes, cash and family ties, living in
    /// this city of this region, where they were born and are registered.
    /// </summary>
    public class EventPlayerInit : IEvent
    {
        public int AggregateID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public EnumGender Gender { get; set; }

        public EnumAppellation Appellation { get; set; }

        public int Age { get; set; }

        public int Health { get; set; }

        public int Mood { get; set; }

        public int IQ { get; set; }

        public int EQ { get; set; }

        public int Looks { get; set; }

        public int Virtue { get; set; }

        public int Favorability { get; set; }

        public long Money { get; set; }

        public int FatherID { get; set; }

        public int MotherID { get; set; }

        public int LoverID { get; set; }

        public EnumRegion Region { get; set; }

        public string CityName { get; set; }
    }
}
