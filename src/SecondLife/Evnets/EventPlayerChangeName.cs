using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 改名事件
    /// The player took the surname (IsLastName) or the given name Name.
    /// </summary>
    public class EventPlayerChangeName : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public bool IsLastName { get; set; }

        public void FillData(string name, bool isLastName)
        {
            Name = name;
            IsLastName = isLastName;
        }
    }
}
