using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 银行转账事件
    /// The player's bank balance changed by Money: from or to the cash (a deposit is positive, a withdrawal
    /// negative), or, with UseCard, paid by card or into the account without touching the cash.
    /// </summary>
    public class EventBankTransfer : IEvent
    {
        public int AggregateID { get; set; }

        public long Money { get; set; }

        public bool UseCard { get; set; }

        public void FillData(long money)
        {
            Money = money;
        }

        public void FillDataUseCard(long money)
        {
            Money = money;
            UseCard = true;
        }
    }
}
