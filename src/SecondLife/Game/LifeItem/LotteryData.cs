namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 彩票
    /// A lottery ticket the life holds (one entry per ticket): its number, whether it was marked as a lucky number,
    /// what it won once scratched, and the years it keeps: a ticket can be scratched in the year it was bought only.
    /// </summary>
    public class LotteryData : ItemData
    {
        /// <summary>The ticket's number.</summary>
        public string IspNumber;

        public bool IsLuckyNum;

        public EnumLotteryPrize LotteryPrize;

        /// <summary>The years left to scratch it: 1 in the year it was bought.</summary>
        public int ProductTime = 1;

        /// <summary>The years left after this one; negative once the ticket has expired.</summary>
        public int ExpireTime => ProductTime - 1;
    }
}
