using System.Collections.Generic;
using SecondLife.Game.LifeFarm;

namespace SecondLife.Game.LifeCropsOrder
{
    /// <summary>
    /// 作物订单
    /// A supply contract of the negotiation hall: for Years years the farm delivers the crops of CropsNeeds (a crop's
    /// name and its amount first) to OrderMasterName and is paid YearProfit each year; the bond is paid at signing and
    /// returned when every year was delivered. AcceptYears counts the years it has been in force (0 in the year it
    /// was signed).
    /// </summary>
    public class CropsOrderData
    {
        public string Name;

        public string OrderMasterName;

        public Dictionary<string, List<int>> CropsNeeds = new Dictionary<string, List<int>>();

        public int Years;

        public int AcceptYears;

        public int YearProfit;

        public int Bond;

        public EnumFameLevel CropsOrderLevel;

        public EnumCropsOrderState CropsOrderState;
    }
}
