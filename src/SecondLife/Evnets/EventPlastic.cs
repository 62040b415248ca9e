using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 整容事件
    /// The player had the plastic surgery Name, with success (IsSucc) or not.
    /// </summary>
    public class EventPlastic : IEvent
    {
        public int AggregateID { get; set; }

        public string Name { get; set; }

        public bool IsSucc { get; set; }

        public void FillData(string name, bool isSucc)
        {
            Name = name;
            IsSucc = isSucc;
        }
    }
}
