using SecondLife.Data.LifeCity;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 迁移事件
    /// The player went to the city of the region for the fee (Fee), moving the household registration there too
    /// when IsEmigrate.
    /// </summary>
    public class EventPlayerChangeArea : IEvent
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
