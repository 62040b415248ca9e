using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 属性变化事件
    /// A player's attribute (PropertyName) changed by Value, to Result.
    /// </summary>
    public class EventModifyIntProperty : IEvent
    {
        public int AggregateID { get; set; }

        public string PropertyName { get; set; }

        public int Value { get; set; }

        public int Result { get; set; }

        public void FillData(string propertyName, int value, int result)
        {
            PropertyName = propertyName;
            Value = value;
            Result = result;
        }
    }
}
