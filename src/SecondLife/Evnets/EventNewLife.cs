using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 新人生事件
    /// A life began, played as the player PlayerID, with this year's deposit rate.
    /// </summary>
    public class EventNewLife : IEvent
    {
        public int AggregateID { get; set; }

        public int PlayerID { get; set; }

        public double DepositRate { get; set; }

        public void FillData(int playerID, double depositRate)
        {
            PlayerID = playerID;
            DepositRate = depositRate;
        }
    }
}
