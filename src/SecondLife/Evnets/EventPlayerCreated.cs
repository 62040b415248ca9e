using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.LifeCity;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 角色加入事件
    /// A person joined the life from a stranger's data (a new friend, an adopted child, a child's match): what they
    /// are to the self player, their gender, the region and city level they live in, their parents and partner.
    /// </summary>
    public class EventPlayerCreated : IEvent
    {
        public int AggregateID { get; set; }

        public EnumAppellation Appellation { get; set; }

        public EnumGender Gender { get; set; }

        public EnumRegion Region { get; set; }

        public EnumCityLevel CityLevel { get; set; }

        public int FatherID { get; set; }

        public int MotherID { get; set; }

        public bool IsNpcInit { get; set; }

        public StrangerData Stranger { get; set; }

        public int LoverID { get; set; }

        public void FillData(int id, EnumAppellation appellation, EnumGender gender, EnumRegion region, EnumCityLevel cityLevel,
            int fatherId, int motherId, bool isNpcInit, StrangerData stranger, int loverId = 0)
        {
            AggregateID = id;
            Appellation = appellation;
            Gender = gender;
            Region = region;
            CityLevel = cityLevel;
            FatherID = fatherId;
            MotherID = motherId;
            IsNpcInit = isNpcInit;
            Stranger = stranger;
            LoverID = loverId;
        }
    }
}
