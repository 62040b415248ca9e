using SecondLife.Data.LifeCity;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 迁移事件
    /// The player went to live in the city CityName of Region, paying Fee for the journey, or (IsEmigrate) moved
    /// the registration (户籍) there.
    /// </summary>
    public class EventChangeRegion : IEvent
    {
        public int AggregateID { get; set; }

        public EnumRegion Region { get; set; }

        public string CityName { get; set; }

        public long Fee { get; set; }

        public bool IsEmigrate { get; set; }

        public void FillData(EnumRegion region, string cityName, long fee, bool isEmigrate)
        {
            Region = region;
            CityName = cityName;
            Fee = fee;
            IsEmigrate = isEmigrate;
        }
    }
}
