using System.Collections.Generic;
using System.Linq;
using SecondLife.Game.LifeItem;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 彩票奖项表
    /// The prizes of a scratched ticket (Data/LotteryDatabase.json): what each pays and how often it comes, out of
    /// the weights of all prizes; a ticket marked as a lucky number draws by the lucky weights.
    /// </summary>
    public class LotteryDatabase
    {
        public List<PrizeRow> Prizes = new List<PrizeRow>();

        /// <summary>The prize of a ticket being scratched.</summary>
        public EnumLotteryPrize Draw(bool isLucky, IFixedRandom random)
        {
            int total = Prizes.Sum(o => Weight(o, isLucky));
            int roll = random.Range(0, total);
            foreach (var row in Prizes)
            {
                roll -= Weight(row, isLucky);
                if (roll < 0)
                {
                    return row.Prize;
                }
            }
            return EnumLotteryPrize.Miss;
        }

        /// <summary>What the prize pays; 0 for none.</summary>
        public long GetMoney(EnumLotteryPrize prize)
        {
            return Prizes.Find(o => o.Prize == prize)?.Money ?? 0;
        }

        private static int Weight(PrizeRow row, bool isLucky)
        {
            return isLucky ? row.LuckyWeight : row.Weight;
        }

        public class PrizeRow
        {
            public EnumLotteryPrize Prize;

            public long Money;

            public int Weight;

            public int LuckyWeight;
        }
    }
}
