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

        /// <summary>针锋相对: a chat may turn into an argument.</summary>
        public bool SpecialZhenFengXiangXiang;

        public class JingDaXiSuan
        {
            /// <summary>The percent added to the fee of family training (negative for cheaper).</summary>
            public int FamilyTrainPercent;
        }

        public class TianYanMiYu
        {
            /// <summary>The percent added to the favorability a call wins.</summary>
            public int AddFavorPercent;
        }
    }
}
