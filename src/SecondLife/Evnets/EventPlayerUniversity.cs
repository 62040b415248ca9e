using SecondLife.API;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 大学志愿事件
    /// A player's university application: the university and major chosen and how the fee (MoneyFee) is paid, or
    /// that the player goes to no university (IsSkipUniversity).
    /// </summary>
    public class EventPlayerUniversity : IEvent
    {
        public int AggregateID { get; set; }

        public string UniversityName { get; set; }

        public int MajorID { get; set; }

        public EnumUniversityFeePayway PayWay { get; set; }

        public bool IsSkipUniversity { get; set; }

        public long MoneyFee { get; set; }

        public void FillData(string universityName, int majorId, EnumUniversityFeePayway payWay, bool isSkipUniversity, long moneyFee)
        {
            UniversityName = universityName;
            MajorID = majorId;
            PayWay = payWay;
            IsSkipUniversity = isSkipUniversity;
            MoneyFee = moneyFee;
        }
    }
}
