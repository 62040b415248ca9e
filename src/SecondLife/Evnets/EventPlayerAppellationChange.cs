using SecondLife.API;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 称谓变化事件
    /// A person became something else to the self player (Appellation), with Value as their favorability from then
    /// on; IsShowDialog when the change is told in a dialog.
    /// </summary>
    public class EventPlayerAppellationChange : IEvent
    {
        public int AggregateID { get; set; }

        public EnumAppellation Appellation { get; set; }

        public int Value { get; set; }

        public bool IsShowDialog { get; set; }

        public bool IsHistory { get; set; }

        public void FillData(EnumAppellation appellation, int value, bool isShowDialog, bool isHistory)
        {
            Appellation = appellation;
            Value = value;
            IsShowDialog = isShowDialog;
            IsHistory = isHistory;
        }
    }
}
