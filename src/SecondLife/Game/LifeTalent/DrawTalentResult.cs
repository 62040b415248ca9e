namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 抽取结果
    /// What a draw gave: how it went, the talent drawn, the diamonds paid back and the draws left until a new
    /// talent is sure.
    /// </summary>
    public class DrawTalentResult
    {
        public EnumDrawTalentFeedback Feedback;

        public BaseTalentConfig Config;

        public long PaybackDiamond;

        public int MustTimeLeft;
    }
}
