using System;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 公司内部资源
    /// A work order the star's company holds back for one of its stars: striving for it wins it with the chance
    /// WinChance (the order is taken as the schedule board's orders are); the text tells of it.
    /// </summary>
    public class ConfirmJobOrder
    {
        public const double WinChance = 0.5;

        public string Content;

        public StarOrder Order;

        /// <summary>An order of a random kind that the star's heat is enough for; null when there is none.</summary>
        public static ConfirmJobOrder Draw(LifePlayer player)
        {
            var kinds = (EnumJobOrder[])Enum.GetValues(typeof(EnumJobOrder));
            var kind = kinds[App.Make<IFixedRandom>().Range(0, kinds.Length)];
            var orders = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawJobOrder(player, kind, 1);
            if (orders.Count == 0)
            {
                return null;
            }
            return new ConfirmJobOrder
            {
                Order = orders[0],
                Content = string.Format(CoreMain.Loc.GS("[StarCompany.OrderContent]"), player.StarCore.Contract.CompanyName, orders[0].Name),
            };
        }

        /// <summary>The star strives for the order: won or not, the history keeps it and the company's offer is done with.</summary>
        public bool TryGetOrder(LifePlayer player)
        {
            bool won = App.Make<IFixedRandom>().Range(0.0, 1.0) < WinChance;
            if (won)
            {
                player.StarCore.TakeOrder(player, Order);
            }
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(won ? "[StarCompany.OrderWon]" : "[StarCompany.OrderLost]"), Order.Name));
            Life.CurrentLife.ClearTirggerBehavior(Definition.ConstantVariable.Constant.LocStr.BigCompanyOrderContractData);
            return won;
        }
    }
}
