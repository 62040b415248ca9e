using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 改名事件
    /// The player took a new last or first name.
    /// </summary>
    public class EventPlayerChangeName : IEvent
    {
        public int AggregateID { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public void FillData(string lastName, string firstName)
        {
            LastName = lastName;
            FirstName = firstName;
        }
    }
}
