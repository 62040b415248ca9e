namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 特殊天赋数值
    /// What the life's special talents change in the activities, each under the talent's name; a talent the life
    /// has not got changes nothing (its values stay 0).
    /// </summary>
    public class TalentValue
    {
        /// <summary>精打细算: the price of family training.</summary>
        public JingDaXiSuan SpecialJingDaXiSuan = new JingDaXiSuan();

        /// <summary>天言蜜语: the favorability a call wins.</summary>
        public TianYanMiYu SpecialTianYanMiYu = new TianYanMiYu();

        /// <summary>子弹时间: more time for an exam's paper and a super brain question.</summary>
        public ZiDanShijian SpecialZiDanShijian = new ZiDanShijian();

        /// <summary>针锋相对: a chat may turn into an argument.</summary>
        public bool SpecialZhenFengXiangXiang;

        /// <summary>彩票狂人: the lottery ticket's price.</summary>
        public CaiPiaoKuangRen SpecialCaiPiaoKuangRen = new CaiPiaoKuangRen();

        /// <summary>多愁善感: a chat may move the player's mood.</summary>
        public DouChouShanGan SpecialDouChouShanGan = new DouChouShanGan();

        /// <summary>有效交道: one's kin go along with one more readily.</summary>
        public YouXiaoJiaoDao SpecialYouXiaoJiaoDao = new YouXiaoJiaoDao();

        /// <summary>两手准备: the parents offer the art path more readily.</summary>
        public LiangShouZhunBei SpecialLiangShouZhunBei = new LiangShouZhunBei();

        public class JingDaXiSuan
        {
            /// <summary>The percent added to the fee of family training (negative for cheaper).</summary>
            public int FamilyTrainPercent;
        }

        public class LiangShouZhunBei
        {
            /// <summary>The percent added to the chance that the parents offer the art path (the art exam).</summary>
            public int AddShowArtTestRate;
        }

        public class ZiDanShijian
        {
            /// <summary>The seconds added to each paper of an exam and each question of the super brain.</summary>
            public float AddTime;
        }

        public class TianYanMiYu
        {
            /// <summary>The percent added to the favorability a call wins.</summary>
            public int AddFavorPercent;
        }

        public class CaiPiaoKuangRen
        {
            /// <summary>The percent added to a lottery ticket's price (negative for cheaper).</summary>
            public int LowLotteryPricePercent;
        }

        public class DouChouShanGan
        {
            /// <summary>The chance, in percent, that a chat moves the player.</summary>
            public int Probability;

            /// <summary>How much the player's mood changes then.</summary>
            public int MoodValue;
        }

        public class YouXiaoJiaoDao
        {
            /// <summary>The percent added to the chance that one's kin go along with one.</summary>
            public int AddPercent;
        }
    }
}
