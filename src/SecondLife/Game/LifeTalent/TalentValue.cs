namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 特殊天赋数值
    /// What the life's special talents change in the activities, each under the talent's name; a talent the life
    /// has not got changes nothing (its values stay 0).
    /// </summary>
    public class TalentValue
    {
        /// <summary>彩票狂人: the lottery ticket's price.</summary>
        public CaiPiaoKuangRen SpecialCaiPiaoKuangRen = new CaiPiaoKuangRen();

        /// <summary>子弹时间: the time to answer a question of the super brain.</summary>
        public ZiDanShijian SpecialZiDanShijian = new ZiDanShijian();

        public class CaiPiaoKuangRen
        {
            /// <summary>The percent added to a lottery ticket's price (negative for cheaper).</summary>
            public int LowLotteryPricePercent;
        }

        public class ZiDanShijian
        {
            /// <summary>The seconds added to the time for a question.</summary>
            public int AddTime;
        }
    }
}
