using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 明星接单提示
    /// The orders offered at a place of the star's schedule board (the data: the orders, the place, then the work
    /// order's kind or the place's name): one button an order, its pay and heat; taking one pays it and closes the
    /// tip, Close passes them all up.
    /// </summary>
    public class LifeStarOrder : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var args = (List<object>)userData;
            var orders = (List<StarOrder>)args[0];
            var place = (EnumSchedulePlace)args[1];
            string title = args.Count > 2 && args[2] is string placeName ? placeName : CustomHelper.GetSchedulePlaceDesc(place);
            AddText("Title", title);
            for (int i = 0; i < orders.Count; i++)
            {
                var order = orders[i];
                AddButton("Order" + i, string.Format("{0}  报酬{1}元  热度+{2}", order.Name, order.Pay.MoneyFormat(), order.Heat), () =>
                {
                    var player = LifePlayer.SelfPlayer;
                    player.StarCore.TakeOrder(player, order);
                    Life.CurrentLife.HistoryRecordAdd(string.Format("你接下了{0}，获得报酬{1}元。", order.Name, order.Pay.MoneyFormat()));
                    Close();
                });
            }
        }
    }
}
