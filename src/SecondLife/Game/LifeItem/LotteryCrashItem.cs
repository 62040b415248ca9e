using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 刮彩票块
    /// The scratching of a lottery ticket: what its prize pays.
    /// </summary>
    public class LotteryCrashItem
    {
        /// <summary>What a prize pays, and the words that tell it.</summary>
        public static (long, string) GetPriceInfo(EnumLotteryPrize prize)
        {
            long money = DatabaseSet.GetDatabase<LotteryDatabase>().GetMoney(prize);
            string text = string.Format(CoreMain.Loc.GS("[EnumLotteryPrize." + prize + "]"), money.MoneyFormat());
            return (money, text);
        }
    }
}
