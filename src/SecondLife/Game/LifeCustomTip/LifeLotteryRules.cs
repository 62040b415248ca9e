using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialogDefine;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 彩票规则
    /// The rules of the lottery station: the price of a ticket, when it can be scratched, and what each prize pays
    /// (LotteryDatabase).
    /// </summary>
    public class LifeLotteryRules : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            AddText("Rules", string.Format(CoreMain.Loc.GS("[Lottery.Rules]"), LotteryBuyItem.Price.MoneyFormat()));
            var table = DatabaseSet.GetDatabase<LotteryDatabase>();
            foreach (var row in table.Prizes)
            {
                AddText("Prize" + row.Prize, string.Format(CoreMain.Loc.GS("[EnumLotteryPrize." + row.Prize + "]"), row.Money.MoneyFormat()));
            }
        }
    }
}
